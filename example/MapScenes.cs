using EZCameraShake;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>A map: an island of tiles that TerrainManager flies in (and drops in Ram Royale), four spawn points, the camera
    /// rig, a rock and a crate, collectible points and the death trigger below; BlockMap1 adds its river and escape point,
    /// DesertMap its elevator floor.</summary>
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
        // The collectibles' prefabs come with their own job; until they are registered the points stay asleep.
        foreach (float x in new[] { -4f, 4f })
        {
            GameObject point = Go("CollectibleSpawnPoint", null, new Vector3(x, 1, 0));
            point.SetActive(Resources.Load<GameObject>("Coin") != null);
            point.Add<Rigidbody>(r => r.isKinematic = true);
            point.Add<SphereCollider>(s => s.isTrigger = true);
            point.Add<CollectibleSpawnPoint>();
        }

        GameObject rig = Go("CameraRig");
        rig.transform.rotation = Quaternion.Euler(45, 0, 0);
        GameObject camera = Go("Main Camera", rig.transform, new Vector3(0, 0, -30), "MainCamera");
        camera.Add<Camera>(c => { c.orthographic = true; c.orthographicSize = 8; });
        camera.Add<CameraShaker>();
        rig.Add<OrthoCamCenterController>(o => o.targets = new System.Collections.Generic.List<Transform>());
        Go("CubeExplosionPool").Add<CubeExplosionPool>(p => p.primitivesCount = 8);
        Go("DeathTrigger", null, new Vector3(0, -8, 0)).Add<BoxCollider>(b => { b.size = new Vector3(200, 2, 200); b.isTrigger = true; })
            .gameObject.Add<DeathTrigger>(d => d.DissolveMat = Material("Dissolve"));

        if (name == "BlockMap1")
        {
            Go("River", null, new Vector3(0, 0.5f, -10), "Water").Add<BoxCollider>(b => { b.size = new Vector3(24, 1, 2); b.isTrigger = true; });
            Go("WaterfallEscapeTransform", null, new Vector3(0, 0.5f, 4));
        }
        if (name == "DesertMap") Go("ElevatorFloor", null, new Vector3(0, 0, -8));
    }
}
