/*
 * Drives a computer-controlled player on the master client: each frame it ticks a behaviour tree
 * that decides when to start or finish dashing and when to pick a new target, then steers along a
 * path to that target and probes the navmesh ahead. The tree's conditions read state kept here
 * (target, targetAcquisitionTime, hasSpaceAhead) and the dash receiver's stamina and water flags.
 * Targets come from scoring each other player and each collectible, a higher score meaning nearer
 * and more attractive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using BTAI;
using CommandPattern;
using System;

public class BotManager : MonoBehaviour
{
    public Transform elevatorTransform;
    public Transform waterfallEscapeTransform;
    /// <summary>
    /// Seconds a chosen target counts as fresh; once it expires the retarget branch calls
    /// FindTarget again.
    /// </summary>
    public float targetRefreshPeriod = 0.5f;
    /// <summary>
    /// Path length, in world units, under which IsCloseToTarget is true.
    /// </summary>
    public float distanceToTargetToStartDashing = 5f;
    /// <summary>
    /// Stamina ratio thresholds: HasEnoughStamina needs more than the lower one, HasALotOfStamina
    /// more than the higher one.
    /// </summary>
    public float smallerStaminaLimit = 0.2f;
    public float higherStaminaLimit = 0.7f;
    /// <summary>
    /// Maximum angle in degrees between forward and the direction to the target for IsFacingTarget.
    /// </summary>
    public float forwardFacingAngle = 10f;
    public float enemyTargetingWeight = 2f;
    public float buffTargetingWeight = 1f;
    public float differentTerrainLevelTargetingWeight = 3f;
    /// <summary>
    /// Length of the navmesh ray cast forward each frame to set hasSpaceAhead.
    /// </summary>
    public float edgeTestRaycastLength = 4f;
    private BTAI.Root botAI = BT.Root();
    private BTAI.Sequence botSeq = BT.Sequence();
    private MoveTo botMoveTo;
    private PlayerManager botPlayerManager;
    private DashCommandReceiver botDashReceiver;
    private PowerUpManager powerUpManager;
    [SerializeField]
    private Transform target;
    /// <summary>
    /// Unscaled time of the last FindTarget that found a candidate; HasFreshCalculatedPath measures
    /// from it.
    /// </summary>
    private float targetAcquisitionTime;
    private bool turnedInUpdate;
    /// <summary>
    /// Rebuilt by every FindTarget and ordered by WeightComparer, so index 0 holds the highest
    /// weight.
    /// </summary>
    private SortedList<float, Transform> weightedTargets;
    NavMeshHit hit;
    /// <summary>
    /// Written in Update after the tree ticks, so conditions see the previous frame's probe, and
    /// false before the first one.
    /// </summary>
    private bool hasSpaceAhead;

    /// <summary>
    /// Caches sibling components; Unity runs Awake before OnEnable, which needs botPlayerManager
    /// already set.
    /// </summary>
    void Awake()
    {
        powerUpManager = GetComponent<PowerUpManager>();
        botPlayerManager = GetComponent<PlayerManager>();
        botMoveTo = GetComponent<MoveTo>();
        botDashReceiver = transform.GetComponent<DashCommandReceiver>();
    }

    void OnEnable()
    {
        GameObject temporaryDestination = new GameObject();
        temporaryDestination.name = "BotRandomDestination";

        // GameObject.Find returns null when no active object has this name, so the following
        // .transform needs that object in the scene.
        if (SceneController.Instance.activeScene == SceneController.GameScenes.BlockMap1)
        {
            waterfallEscapeTransform = GameObject.Find("WaterfallEscapeTransform").transform;
        }

        if (SceneController.Instance.activeScene == SceneController.GameScenes.DesertMap)
        {
            elevatorTransform = GameObject.Find("ElevatorFloor").transform;
        }

        botPlayerManager.animator.SetTrigger("running");
        InitializeBT();
    }

    /// <summary>
    /// The first group reacts to IsInRiver: steer to the river exit, dash if stamina allows, wait
    /// while still in the river, then finish the dash. The second holds the dash rules: finish on a
    /// recent collision, finish when stamina or space ahead fall short and the bot is not close and
    /// lined up, start when close, facing and with enough stamina, or start on full stamina with
    /// space ahead. The last calls FindTarget when the target is no longer fresh.
    /// </summary>
    void InitializeBT()
    {
        botAI.OpenBranch
        (
            BT.If(IsInRiver).OpenBranch
            (
                BT.Sequence().OpenBranch
                (
                    BT.Condition(HasStamina),
                    BT.Call(SetTargetAndCalculatePathToRiverExit),
                    BT.Invert().Do(BT.Condition(IsDashing)),
                    BT.Call(StartDash)
                ),

                BT.While(IsInRiver).OpenBranch
                (
                    BT.Wait(0)
                ),

                BT.Call(FinishDash)
            ),

            BT.Selector().OpenBranch
            (

                BT.If(HasRecentlyCollided).OpenBranch
                (
                    BT.Call(FinishDash)
                ),

                BT.Sequence().OpenBranch
                (
                    BT.Invert().Do
                    (
                        BT.Sequence().OpenBranch
                        (
                            BT.Condition(HasALotOfStamina),
                            BT.Condition(HasSpaceAhead)
                        )
                    ),
                    BT.Invert().Do
                    (
                        BT.Sequence().OpenBranch
                        (
                            BT.Condition(IsCloseToTarget),
                            BT.Condition(IsFacingTarget)
                        )
                    ),
                    BT.Call(FinishDash)
                ),

                BT.Sequence().OpenBranch
                (
                    BT.Condition(IsCloseToTarget),
                    BT.Invert().Do(BT.Condition(IsDashing)),
                    BT.Condition(HasEnoughStamina),
                    BT.Condition(IsFacingTarget),
                    BT.Invert().Do(BT.Condition(HasRecentlyCollided)),
                    BT.Call(StartDash)
                ),

                BT.Sequence().OpenBranch
                (
                    BT.Condition(HasSpaceAhead),
                    BT.Condition(HasFullStamina),
                    BT.Invert().Do(BT.Condition(IsDashing)),
                    BT.Call(StartDash)
                )

            ),

            BT.Sequence().OpenBranch
            (
                BT.Invert().Do(BT.Condition(HasFreshCalculatedPath)),
                BT.Call(FindTarget)
            )

        );
    }

    /// <summary>
    /// Only the master client runs bot logic, and only while the game runs; the tree is skipped
    /// while the bot is not over terrain, but steering and the space probe still run.
    /// </summary>
    void Update()
    {
        if (PhotonNetwork.isMasterClient && GameplayController.Instance.gameState == GameplayController.GameState.GameRunning)
        {
            if (botPlayerManager.IsOverTerrain)
                botAI.Tick();

            // The path is recomputed and turned toward every frame while a target exists, whatever
            // the refresh period.
            if (target != null)
            {
                CalculatePathToTarget();
                TurnTowardsPath();
            }

            CheckIfHasSpaceAhead();
        }
    }

    private void SetInitialState()
    {
        FindTarget();
        CalculatePathToTarget();
    }

    /// <summary>
    /// On the desert map a bot below y = -2 with a target above y = -2 has its target field
    /// replaced by the elevator, e.g. bot at y = -5, target at y = 1 gives elevatorTransform; the
    /// next FindTarget sets a real target again. Requires target to be non-null.
    /// </summary>
    private void CalculatePathToTarget()
    {

        if (SceneController.Instance.activeScene == SceneController.GameScenes.DesertMap)
        {
            if (IsOnLowerLevel(transform.position) && IsOnHigherLevel(target.position))
            {
                target = elevatorTransform;
            }
        }

        // Passes whether the target, after any redirect, lies below y = -2.
        botMoveTo.CalculatePath(target.transform, IsOnLowerLevel(target.position));
    }

    #region BEHAVIOUR TREE CONDITIONAL FUNCTIONS

    private bool IsInRiver()
    {
        return botDashReceiver.IsInWater;
    }

    private bool HasStamina()
    {
        return botDashReceiver.currentStamina > 0;
    }

    private bool IsDashing()
    {
        return botDashReceiver.isDashing;
    }

    private bool HasRecentlyCollided()
    {
        return botPlayerManager.playerCollisionHandler.HasRecentlyCollided();
    }

    /// <summary>
    /// True for targetRefreshPeriod seconds after a successful FindTarget, on unscaled time so time
    /// scale does not stretch it; e.g. picked at 10.0 s with a 0.5 s period, at 10.6 s it is false
    /// and retargeting runs.
    /// </summary>
    private bool HasFreshCalculatedPath()
    {
        return Time.unscaledTime - targetAcquisitionTime < targetRefreshPeriod && target != null;
    }

    private bool IsCloseToTarget()
    {
        // Uses MoveTo's path length, not straight-line distance.
        return botMoveTo.PathLength() < distanceToTargetToStartDashing;
    }

    private bool IsFacingTarget()
    {
        return target != null && Vector3.Angle(target.position - transform.position, transform.forward) < forwardFacingAngle;
    }

    private bool HasEnoughStamina()
    {
        return botDashReceiver.GetCurrentStaminaRatio() > smallerStaminaLimit;
    }

    private bool HasFullStamina()
    {
        // Exact equality, so true only when the ratio is exactly 1.
        return botDashReceiver.GetCurrentStaminaRatio() == 1f;
    }

    private bool HasALotOfStamina()
    {
        return botDashReceiver.GetCurrentStaminaRatio() > higherStaminaLimit;
    }

    private bool HasSpaceAhead()
    {
        return hasSpaceAhead;
    }

    #endregion

    /// <summary>
    /// Falls back to FindTarget on maps with no waterfall escape; the path itself is computed in
    /// Update after the tick.
    /// </summary>
    private void SetTargetAndCalculatePathToRiverExit()
    {
        if (waterfallEscapeTransform != null)
        {
            target = waterfallEscapeTransform;
        }
        else
        {
            FindTarget();
        }
    }

    private void StartDash()
    {
        // Does nothing when the receiver reports it cannot dash.
        if (botDashReceiver.CanDash)
            botDashReceiver.StartDash();
    }

    private void FinishDash()
    {
        botDashReceiver.FinishDash(false);
    }

    private void TurnTowardsPath()
    {
        turnedInUpdate = true;

        botMoveTo.TurnTowardsPath();
    }

    #region TARGET FINDING LOGIC

    /// <summary>
    /// Scores every player except this bot and every collectible, then takes the top score. With no
    /// candidates the old target and acquisition time stay, so freshness stays expired and the
    /// search repeats on later ticks.
    /// </summary>
    private void FindTarget()
    {
        // WeightComparer keeps this list in descending order and lets equal weights sit side by
        // side.
        weightedTargets = new SortedList<float, Transform>(new WeightComparer());
        float startingWeightMultiplier;

        for (int i = 0; i < GameplayController.Instance.gameModel.playersList.Count; i++)
        {
            if (GameplayController.Instance.gameModel.playersList[i] != botPlayerManager)
            {
                startingWeightMultiplier = CalculateStartingWeight(GameplayController.Instance.gameModel.playersList[i].transform);
                weightedTargets.Add(WeightPlayerTarget(GameplayController.Instance.gameModel.playersList[i], startingWeightMultiplier), GameplayController.Instance.gameModel.playersList[i].transform);
            }
        }

        for (int i = 0; i < Collectible.Collectibles.Count; i++)
        {
            startingWeightMultiplier = CalculateStartingWeight(Collectible.Collectibles[i].transform);
            weightedTargets.Add(WeightBuffTarget(Collectible.Collectibles[i], startingWeightMultiplier), Collectible.Collectibles[i].transform);
        }

        if (weightedTargets.Count > 0)
        {
            target = weightedTargets.Values[0];
            targetAcquisitionTime = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Quarter weight across levels: bot at y = -5 and candidate at y = 3 gives 0.25; a point at
    /// exactly y = -2 is on neither level, giving 1.
    /// </summary>
    private float CalculateStartingWeight(Transform target)
    {
        float startingWeightMultiplier = 1;

        if (AreOnDifferentLevels(transform.position, target.position))
            startingWeightMultiplier *= 0.25f;

        return startingWeightMultiplier;
    }

    /// <summary>
    /// Score is multiplier times enemyTargetingWeight divided by distance; e.g. same level,
    /// BlindDebuff, 10 units away, weight 2: 1 × 2 × 2 / 10 = 0.4.
    /// </summary>
    private float WeightPlayerTarget(PlayerManager target, float startingWeightMultiplier)
    {
        PowerUp enemyPowerUp = target.GetComponent<PowerUpManager>().ActivePowerUp;

        // A player not over terrain scores zero but is still added to the list.
        if (!target.IsOverTerrain)
            return 0f;

        if (enemyPowerUp != null)
        {
            // GetType().ToString() gives the full type name, so these cases match only types
            // declared outside any namespace.
            switch (enemyPowerUp.GetType().ToString())
            {
                case "BlindDebuff":
                    startingWeightMultiplier *= 2f;
                    break;
                case "InvulnerablePowerUp":
                    startingWeightMultiplier *= 0f;
                    break;
                case "TrapDebuff":
                    startingWeightMultiplier *= 2f;
                    break;
                case "InfiniteStaminaPowerUp":
                    startingWeightMultiplier *= 0.5f;
                    break;
            }
        }

        if (target.name.Contains("Jordan"))
            startingWeightMultiplier *= 1000;

        float distance = Vector3.Distance(transform.position, target.transform.position);

        return startingWeightMultiplier * enemyTargetingWeight / distance;
    }

    /// <summary>
    /// While the bot itself holds infinite stamina or invulnerability every collectible scores
    /// zero. Otherwise score is multiplier times buffTargetingWeight divided by distance; e.g. a
    /// Coin 4 units away on the same level: 1 × 0.5 × 1 / 4 = 0.125, below the 0.4 player example.
    /// </summary>
    private float WeightBuffTarget(Collectible collectible, float startingWeightMultiplier)
    {
        if (powerUpManager.ActivePowerUp != null)
        {
            if (powerUpManager.ActivePowerUp.GetType().ToString() == "InfiniteStaminaPowerUp" || powerUpManager.ActivePowerUp.GetType().ToString() == "InvulnerablePowerUp")
            {
                return 0f;
            }
        }

        switch (collectible.GetType().ToString())
        {
            case "BlindCollectible":
                return 0f;
            case "TrapCollectible":
                return 0f;
            case "Coin":
                startingWeightMultiplier *= 0.5f;
                break;
            case "Food":
                // Food grows more attractive as stamina drops: ratio 0.3 gives 0.7, full stamina
                // gives 0.
                startingWeightMultiplier *= 1f - botDashReceiver.GetCurrentStaminaRatio();
                break;
            case "InfiniteStaminaCollectible":
                startingWeightMultiplier *= 1.5f;
                break;
            case "Invulnerable":
                startingWeightMultiplier *= 4f;
                break;
            default:
                startingWeightMultiplier *= 1f;
                break;
        }

        float distance = Vector3.Distance(transform.position, collectible.transform.position);

        return startingWeightMultiplier * buffTargetingWeight / distance;
    }

    private void CheckIfHasSpaceAhead()
    {
        // NavMesh.Raycast returns true when the line meets a navmesh edge before its end, so space
        // ahead means the next edgeTestRaycastLength units forward stay on the navmesh.
        hasSpaceAhead = !NavMesh.Raycast(transform.position, transform.position + transform.forward * edgeTestRaycastLength, out hit, NavMesh.AllAreas);
    }

    /// <summary>
    /// Reverses the float order so the largest weight sorts first; never returning zero keeps
    /// SortedList.Add from rejecting equal weights as duplicate keys.
    /// </summary>
    private class WeightComparer : IComparer<float>
    {
        public int Compare(float x, float y)
        {
            var result = y.CompareTo(x);

            if (result == 0)
                return 1;   // Handle equality as beeing greater
            else
                return result;
        }
    }

    /// <summary>
    /// Both level tests are strict around y = -2, so a point at exactly -2 counts as neither.
    /// </summary>
    private bool IsOnLowerLevel(Vector3 position)
    {
        return position.y < -2f;
    }

    private bool IsOnHigherLevel(Vector3 position)
    {
        return position.y > -2f;
    }

    private bool AreOnDifferentLevels(Vector3 position1, Vector3 position2)
    {
        if (IsOnLowerLevel(position1) && IsOnHigherLevel(position2) || (IsOnHigherLevel(position1) && IsOnLowerLevel(position2)))
        { return true; }
        else
            return false;
    }

    #endregion TARGET FINDING LOGIC

    #region MISCELLANEOUS HELPER FUNCTIONS
    /// <summary>
    /// Picks a random point within radius of the bot, including vertical offset, and snaps it to
    /// the navmesh within radius using area mask 1; returns Vector3.zero when sampling finds
    /// nothing.
    /// </summary>
    private Vector3 RandomNavmeshLocation(float radius)
    {
        Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * radius;
        randomDirection += transform.position;
        NavMeshHit hit;
        Vector3 finalPosition = Vector3.zero;
        if (NavMesh.SamplePosition(randomDirection, out hit, radius, 1))
        {
            finalPosition = hit.position;
        }
        return finalPosition;
    }

    #endregion
}
