using System.Collections.Generic;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>The collectibles' Resources prefabs, by the names the spawn points instantiate.</summary>
    static readonly List<string> collectibleKinds = new List<string>
    {
        "Coin", "Food", "InvulnerableCollectible", "InfiniteStaminaCollectible", "BlindCollectible",
        "QuickTurningCollectible", "ControlSwapCollectible", "TrapCollectible",
    };

    static void Collectibles()
    {
        Collectible<Coin>("Coin");
        Collectible<Food>("Food");
        Collectible<Invulnerable>("InvulnerableCollectible");
        Collectible<InfiniteStaminaCollectible>("InfiniteStaminaCollectible");
        Collectible<BlindCollectible>("BlindCollectible");
        Collectible<QuickTurningCollectible>("QuickTurningCollectible");
        Collectible<ControlSwapCollectible>("ControlSwapCollectible");
        Collectible<TrapCollectible>("TrapCollectible");
    }

    /// <summary>A pickup: its look, a trigger and its Collectible (the PhotonView comes with it); the trap gets its wings.</summary>
    static GameObject Collectible<T>(string name) where T : Collectible => Resource(name, () =>
    {
        GameObject go = Go(name);
        go.Add<MeshRenderer>(r => r.sharedMaterial = Material(name));
        go.Add<SphereCollider>(s => s.isTrigger = true);
        go.Add<T>(c =>
        {
            if (c is TrapCollectible trap) { trap.LeftWing = Go("LeftWing", go.transform); trap.RightWing = Go("RightWing", go.transform); }
        });
        return go;
    });

    /// <summary>The ram's PowerUpManager and its power-ups: inactive children keyed by the names the collectibles activate
    /// (the trap's as "TrapDebuff"). A bot has no controls to swap.</summary>
    static void PowerUps(GameObject ram, bool bot)
    {
        PowerUpManager manager = ram.Add<PowerUpManager>();
        PowerUp<InvulnerablePowerUp>(manager, "Invulnerable", 8);
        PowerUp<InfiniteStaminaPowerUp>(manager, "InfiniteStamina", 8);
        PowerUp<QuickTurningPowerUp>(manager, "QuickTurning", 8);
        PowerUp<BlindDebuff>(manager, "Blind", 5);
        PowerUp<TrapDebuff>(manager, "TrapDebuff", 3);
        if (!bot) PowerUp<ControlSwapDebuff>(manager, "ControlSwap", 5);
    }

    static void PowerUp<T>(PowerUpManager manager, string key, float duration) where T : PowerUp
        => manager.PowerUps[key] = Go(key, manager.transform).Inactive().Add<T>(p => { p.Owner = manager.gameObject; p.Duration = duration; });
}
