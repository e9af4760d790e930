using EZCameraShake;
using UnityEngine;
using UnityEngine.AI;
using static Build;

public static partial class Scenes
{
    /// <summary>A map: an island of tiles that TerrainManager flies in (and drops in Ram Royale), four spawn points, the camera
    /// rig, a rock and a crate, collectible points, the props and the death trigger below; BlockMap1 adds its river and escape
    /// point, DesertMap its lower level, with the off-mesh link down to it and the elevator floor's steps back up.</summary>
    static void Map(string name)
    {
        TerrainManager terrain = Go("TerrainManager").Add<PhotonView>().gameObject.Add<TerrainManager>(t =>
        {
            t.minRemainingTiles = 1;
            t.playingFieldBounds = new Bounds(Vector3.zero, new Vector3(40, 20, 40));
            t.winnerTransform = Go("WinnerPosition", t.transform, new Vector3(0, 0.55f, 0)).transform;
        });
        GameObject[] tiles = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            // Each tile's pivot is the map's centre; its box sits in the 3×3 grid. The centre tile falls last.
            var spot = new Vector3((i % 3 - 1) * 8, -0.5f, (i / 3 - 1) * 8);
            var box = new Bounds(spot, new Vector3(8, 1, 8));
            GameObject tile = tiles[i] = Go("Tile" + i, terrain.transform, default, "TerrainTile");
            tile.layer = LayerMask.NameToLayer("Terrain");
            tile.Add<MeshFilter>(f => f.sharedMesh = new Mesh { name = "Tile", bounds = box });
            tile.Add<MeshRenderer>(r => r.sharedMaterial = Material("Ground"));
            tile.Add<BoxCollider>(b => { b.center = box.center; b.size = box.size; });
            tile.Add<Rigidbody>(r => r.isKinematic = true);
            tile.Add<PhotonView>();
            tile.Add<DetachedTerrainTileController>(d => d.index = i == 4 ? 0 : i + 1);
        }
        Box("Rock", tiles[5].transform, new Vector3(10, 0.5f, -2), Vector3.one, "NonMovableObject").Add<Rigidbody>(r => r.isKinematic = true);
        GameObject crate = Box("Crate", tiles[3].transform, new Vector3(-10, 0.5f, 2), Vector3.one, "DestroyableObject");
        crate.Add<Rigidbody>(r => r.isKinematic = true);
        crate.Add<PhotonView>();
        crate.Add<CubeExplosion>(x => x.cubesInRow = 2);
        crate.Add<DestroyableObject>();

        for (int i = 0; i < 4; i++)
        {
            var at = new Vector3(i % 2 == 0 ? -8 : 8, 0.55f, i < 2 ? -8 : 8);
            GameObject spawn = Go("SpawnPoint" + i, null, at, "SpawnPoint");
            spawn.transform.rotation = Quaternion.LookRotation(new Vector3(-at.x, 0, -at.z));
            spawn.Add<BoxCollider>(b => { b.size = new Vector3(1.5f, 1, 1.5f); b.isTrigger = true; });
            spawn.Add<SpawnPoint>(s => s.id = i);
        }
        Collectibles();
        foreach (float x in new[] { -4f, 4f })
        {
            GameObject point = Go("CollectibleSpawnPoint", null, new Vector3(x, 1, 0));
            point.Add<Rigidbody>(r => r.isKinematic = true);
            point.Add<SphereCollider>(s => s.isTrigger = true);
            point.Add<CollectibleSpawnPoint>(p => p.AvailableCollectibles = new System.Collections.Generic.List<string>(collectibleKinds));
        }

        GameObject rig = Go("CameraRig");
        rig.transform.rotation = Quaternion.Euler(45, 0, 0);
        GameObject camera = Go("Main Camera", rig.transform, new Vector3(0, 0, -30), "MainCamera");
        camera.Add<Camera>(c => { c.orthographic = true; c.orthographicSize = 8; });
        camera.Add<CameraShaker>();
        camera.Add<PostEffect>(e => { e.shader = Shader.Find("PostFX"); e.EdgeDetectionMaterial = Material("EdgeDetection"); });
        rig.Add<OrthoCamCenterController>(o => o.targets = new System.Collections.Generic.List<Transform>());
        Go("CubeExplosionPool").Add<CubeExplosionPool>(p => p.primitivesCount = 8);
        Go("DeathTrigger", null, new Vector3(0, -8, 0)).Add<BoxCollider>(b => { b.size = new Vector3(200, 2, 200); b.isTrigger = true; })
            .gameObject.Add<DeathTrigger>(d => d.DissolveMat = Material("Dissolve"));

        Props(name, tiles, terrain.winnerTransform);
        if (name == "BlockMap1")
        {
            Go("River", null, new Vector3(0, 0.5f, -10), "Water").Add<BoxCollider>(b => { b.size = new Vector3(24, 1, 2); b.isTrigger = true; });
            Go("WaterfallEscapeTransform", null, new Vector3(0, 0.5f, 4));
        }
        if (name == "DesertMap")
        {
            // The elevator floor's steps rise within the physics' step height, from the lower level to the island's edge.
            Box("SM_en_desertIsland_part14", null, new Vector3(18, -5, -4), new Vector3(12, 1, 16), "Terrain").layer = LayerMask.NameToLayer("Terrain");
            GameObject lift = Go("ElevatorFloor", null, new Vector3(12, 0, -4));
            for (int i = 0; i < 50; i++) lift.Add<BoxCollider>(b => { b.center = new Vector3(0.04f + i * 0.08f, -2.25f - i * 0.045f, 0); b.size = new Vector3(0.08f, 4.5f - i * 0.09f, 16); });
            GameObject jump = Go("OffMeshLink", null, new Vector3(11, 0.5f, -4));
            jump.Add<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(1, 1, 16); });
            jump.Add<OffMeshLink>(l => l.endTransform = Go("LowerLevel", null, new Vector3(16, -4, -4)).transform);
            jump.Add<OffMeshLinkTrigger>();
        }
    }

    /// <summary>The hazards and props. Every map: a bush, a tree, a fallen trunk and leaf lying across two tiles (they burst
    /// when their tile falls away), and at the centre the lever, wired to send the cart out of the tunnel and open its door;
    /// the desert adds its bird, the winter map its lamp and Santa (on the lever too), the block map its mud and rock cannon.</summary>
    static void Props(string name, GameObject[] tiles, Transform winner)
    {
        Resource("Cart", Cart);
        Resource("BirdPoo", () => Go("BirdPoo").Add<PhotonView>().gameObject.Add<Rigidbody>().gameObject.Add<SphereCollider>(s => s.radius = 0.3f).gameObject.Add<BirdPoo>().gameObject);
        Resource("Rock", () => Go("Rock").Add<PhotonView>().gameObject.Add<Rigidbody>().gameObject.Add<SphereCollider>(s => s.radius = 0.4f).gameObject.Add<RockController>().gameObject);
        foreach (string fx in new[] { "SmallExplosion", "RockExplosion" }) Resource(fx, () => Go(fx).Add<PhotonView>().gameObject.Add<ParticleSystem>().gameObject);

        Plant<Bush>(Box("Bush", tiles[1].transform, new Vector3(-3, 0.5f, -9), new Vector3(2, 1, 2), null, true));
        GameObject tree = Box("Tree", tiles[3].transform, new Vector3(-9, 1, -2), new Vector3(1, 2, 1), "Tree");
        tree.Add<Rigidbody>(r => r.isKinematic = true);
        tree.Add<PhotonView>();
        Plant<TreeController>(tree);
        Piece("Trunk", tiles[8].transform, new Vector3(4, 0.05f, 10), new Vector3(2, 0.1f, 0.4f));
        Piece("Leaf", tiles[8].transform, new Vector3(8, 0.05f, 4), new Vector3(0.6f, 0.1f, 2));

        GameObject leverBox = Box("Lever", tiles[4].transform, new Vector3(0, 0.5f, 0), Vector3.one, "NonMovableObject");
        leverBox.Add<Rigidbody>(r => r.isKinematic = true);
        leverBox.Add<PhotonView>();
        LeverController lever = leverBox.Add<LeverController>(l => l.activatedXRotation = 60);
        lever.onActivated.AddListener(Go("CartSpawner", tiles[7].transform, new Vector3(2, 0.05f, 11)).Add<CartSpawner>().SpawnCart);
        Transform tunnel = Go("Tunnel", tiles[7].transform, new Vector3(2, 0, 10)).transform;
        tunnel.localScale = Vector3.one * 0.01f;
        lever.onActivated.AddListener(Go("Door", tunnel, new Vector3(0, 200, 0)).Add<BoxCollider>(b => { b.size = new Vector3(200, 1000, 50); b.isTrigger = true; }).gameObject.Add<TunnelDoor>().Open);

        if (name == "DesertMap")
            Go("Bird", null, new Vector3(0, 12, -4)).Add<PhotonView>().gameObject.Add<BirdController>(b => { b.WinnerPosition = winner; b.birdAnimator = b.gameObject.Add<Animator>(); });
        if (name == "WinterMap")
        {
            GameObject lamp = Go("Lamp", tiles[6].transform, new Vector3(-10, 3, 10));
            Lamp l = lamp.Add<Lamp>(x =>
            {
                x.leftDeviation = -15; x.rightDeviation = 15;
                x.lightOffMaterial = Material("LampOff"); x.lightOnMaterial = Material("LampOn");
                x.lightSource = Go("Bulb", lamp.transform).Add<MeshRenderer>(r => r.sharedMaterial = x.lightOffMaterial).gameObject;
                x.lightObject = Go("Light", lamp.transform).Add<Light>().gameObject.Inactive();
            });
            lever.onActivated.AddListener(l.LightOn);
            lever.onReady.AddListener(l.LightOff);
            Transform place = Go("SantaPlace", tiles[6].transform, new Vector3(-9, 0.5f, 7)).transform;
            lever.onActivated.AddListener(Go("Santa", null, new Vector3(-40, 10, 40)).Add<SantaIncoming>(s => s.SantaPlace = place).SantaIsComing);
            GameObject log = Go("RotatingLog", tiles[2].transform, new Vector3(9, 0.5f, -9));
            log.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ);
            log.Add<Rotator>();
            Box("LogPart", log.transform, default, new Vector3(4, 0.5f, 0.5f), "NonMovableObject").Add<rotatingLogPart>();
        }
        if (name == "BlockMap1")
        {
            Box("Mud", tiles[1].transform, new Vector3(2, 0.05f, -7), new Vector3(3, 0.1f, 3), null, true).Add<Mud>();
            GameObject cannon = Box("RockCannon", tiles[0].transform, new Vector3(-10, 0.5f, -10), new Vector3(2, 1, 2), null, true);
            cannon.Add<PhotonView>();
            cannon.Add<RockCannon>(c => c.SpawnPoint = Go("RockSpawnPoint", cannon.transform, new Vector3(0, 1.5f, 0)));
        }
    }

    static void Plant<T>(GameObject plant) where T : PlantController => plant.Add<T>(p =>
    {
        p.Leaves = new[] { Go("Leaves0", plant.transform, new Vector3(0.3f, 1, 0)), Go("Leaves1", plant.transform, new Vector3(-0.3f, 1, 0.2f)) };
        p.shakeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 0.25f), new Keyframe(1, 0));
    });

    /// <summary>A piece that bursts into particles of its own mesh when it meets a tile other than its own.</summary>
    static void Piece(string name, Transform tile, Vector3 position, Vector3 size)
    {
        GameObject piece = Box(name, tile, position, size);
        Go("Burst", piece.transform).Inactive().Add<ParticleSystem>(p => p.main.startLifetime = 1f).gameObject.Add<ParticleSystemRenderer>();
        piece.Add<LeafController>();
    }

    /// <summary>The cart the lever sends: a body, four wheel colliders and the wheel models that fly off when it explodes
    /// (and shatter into cubes where they land).</summary>
    static GameObject Cart()
    {
        GameObject cart = Go("Cart", null, default, "Cart");
        cart.Add<PhotonView>();
        cart.Add<Rigidbody>(r => { r.mass = 200; r.drag = 4; r.constraints = RigidbodyConstraints.FreezeRotation; });
        cart.Add<BoxCollider>(b => { b.center = new Vector3(0, 0.8f, 0); b.size = new Vector3(1.4f, 0.6f, 1.8f); });
        GameObject body = Go("Body", cart.transform, new Vector3(0, 0.8f, 0)).Add<MeshRenderer>(r => r.sharedMaterial = Material("Cart")).gameObject;
        var wheels = new WheelCollider[4];
        var models = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            var at = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, 0.3f, i < 2 ? -0.6f : 0.6f);
            wheels[i] = Go("WheelCollider" + i, cart.transform, at).Add<WheelCollider>(w => w.radius = 0.3f);
            GameObject model = Box("Wheel" + i, cart.transform, at, new Vector3(0.2f, 0.6f, 0.6f));
            model.GetComponent<BoxCollider>().enabled = false;
            model.Add<Rigidbody>(r => { r.isKinematic = true; r.mass = 200; });
            model.Add<CubeExplosion>(x => x.cubesInRow = 2);
            models[i] = model.transform;
        }
        cart.Add<CartController>(c =>
        {
            c.wheelColliders = wheels; c.wheelModels = models; c.body = body; c.explosionForce = 1000;
            c.explosionParticle = Go("Explosion", cart.transform).Add<ParticleSystem>();
        });
        return cart;
    }
}
