/*
 * Ties the achievement assets to one round's counters. Awake subscribes to each asset's achieved
 * event and binds fresh counters through ResetValues. Start hooks GameplayController's stats
 * updates, which then set kills, deaths, the win and each DynamicIntAchievement's comparison
 * value. Lever hits arrive separately through the IncrementLeverHitCount RPC. OnDestroy removes
 * both subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Feeds the local player's round values to the achievement assets, matched by the name of each
/// asset's property: ints "LeverHits", "Kills", "Deaths" and bool "Won". An IntIntAchievement's
/// conditions take Kills, Deaths and LeverHits in that order; a DynamicIntAchievement is compared
/// with the number of opponents. A granted achievement is shown and saved to the account.
/// </summary>
public class PlayerAchievementListener : PunBehaviourSingleton<PlayerAchievementListener>
{
    public List<Achievement> achievements = new List<Achievement>();
    public float achievementViewTime = 3f;

    AchievementProperty<int> leverHits, kills, deaths;
    AchievementProperty<bool> won;

    public override void Awake()
    {
        base.Awake();
        // When another instance already holds the singleton, this one subscribes to nothing and
        // binds no counters.
        if (Instance != this)
            return;
        foreach (var achievement in achievements)
            achievement.OnAchievementAchieved += OnAchievementAchieved;
        ResetValues();
    }

    void Start()
    {
        GameplayController.Instance.OnStatsUpdated += OnStatsUpdated;
    }

    void OnDestroy()
    {
        foreach (var achievement in achievements)
            achievement.OnAchievementAchieved -= OnAchievementAchieved;
        // The controller may already be gone when this object is destroyed, so its unsubscription
        // is guarded.
        if (GameplayController.Instance != null)
            GameplayController.Instance.OnStatsUpdated -= OnStatsUpdated;
    }

    /// <summary>
    /// Starts a round's values afresh and binds them to every achievement not yet owned.
    /// </summary>
    public void ResetValues()
    {
        // Each reset makes new counter objects, so only achievements rebound below follow the new
        // round.
        leverHits = new AchievementProperty<int>(0) { name = "LeverHits" };
        kills = new AchievementProperty<int>(0) { name = "Kills" };
        deaths = new AchievementProperty<int>(0) { name = "Deaths" };
        won = new AchievementProperty<bool>(false) { name = "Won" };

        foreach (var achievement in achievements)
        {
            // An owned achievement is skipped, so it is never rebound to the new counters.
            if (PF_PlayerData.ownedAchievements.Contains(achievement.name))
                continue;

            // The type checks run in order. An IntAchievement whose placeholder names no int
            // counter (for example "Won") gets null from IntProperty and falls through to the
            // later branches.
            if (achievement is IntAchievement intAchievement && IntProperty(intAchievement.property) != null)
                intAchievement.SetProperty(IntProperty(intAchievement.property));
            else if (achievement is DynamicIntAchievement dynamicAchievement && IntProperty(dynamicAchievement.property) != null)
                dynamicAchievement.SetProperty(IntProperty(dynamicAchievement.property));
            else if (achievement is BoolAchievement boolAchievement && boolAchievement.property != null && boolAchievement.property.name == won.name)
                boolAchievement.SetProperty(won);
            else if (achievement is IntIntAchievement intIntAchievement)
                intIntAchievement.SetProperties(new List<AchievementProperty<int>> { kills, deaths, leverHits });
        }
    }

    AchievementProperty<int> IntProperty(AchievementProperty<int> placeholder)
    {
        if (placeholder == null)
            return null;
        // A placeholder's name picks the counter. "Kills" returns the kills object, and an unknown
        // name returns null.
        return new[] { leverHits, kills, deaths }.FirstOrDefault(p => p.name == placeholder.name);
    }

    [PunRPC]
    public void IncrementLeverHitCount()
    {
        leverHits.SetValue(leverHits.value + 1);
    }

    void OnStatsUpdated(int matchKills, int matchDeaths)
    {
        var gameplay = GameplayController.Instance;
        // This is the opponent count. With 4 players in the list it is 3, and it is set before the
        // counters below change.
        foreach (var achievement in achievements.OfType<DynamicIntAchievement>())
            achievement.SetComparisonValue(gameplay.gameModel.playersList.Count - 1);

        kills.SetValue(matchKills);
        deaths.SetValue(matchDeaths);
        // In deathmatch the winner is whoever is in position 0, otherwise the last player alive.
        // The local player wins only if that is their own manager.
        var winner = gameplay.isDeathmatch ? gameplay.GetPlayerInPosition(0) : gameplay.GetLastAlivePlayer();
        won.SetValue(winner == PlayerManager.LocalPlayerManagerInstance);
    }

    void OnAchievementAchieved(string achievementName, Sprite image, string description)
    {
        Singleton<DialogCanvasController>.Instance.RequestSmallAchievementView(achievementName, image, description, achievementViewTime);
        PF_PlayerData.GrantAchievement(achievementName);
    }
}
