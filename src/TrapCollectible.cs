/*
 * Trap collectible that, when picked up, activates TrapDebuff, stops the player and snaps it onto
 * the trap. Its collected animation flaps two wings while the trap shrinks. Each trap spawns with
 * a random yaw.
 */
using DG.Tweening;
using UnityEngine;

public class TrapCollectible : Collectible
{
    public GameObject LeftWing, RightWing;

    protected override void Payload(int playerViewId)
    {
        Singleton<AudioManager>.Instance.Play("Trapped");
        PlayerManager player = PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[playerViewId];
        player.powerUpManager.Activate("TrapDebuff");

        player.m_Rigidbody.velocity = Vector3.zero;
        player.m_Rigidbody.angularVelocity = Vector3.zero;
        // Stopping both velocities before the snap keeps the player from drifting off the trap.
        player.transform.position = transform.position;
    }

    protected override Tweener CollectedAnimation()
    {
        var leftWingSequence = DOTween.Sequence();

        // The wing sequences run on their own, 3.5 seconds each. Only the five-second scale tween
        // is returned, so Clean waits until the wings have finished too.
        leftWingSequence.Append(LeftWing.transform.DOLocalRotate(new Vector3(-60, LeftWing.transform.localRotation.y, LeftWing.transform.localRotation.z), 2.0f)
            .SetEase(Ease.OutElastic));

        leftWingSequence.Append(LeftWing.transform.DOLocalRotate(new Vector3(0, LeftWing.transform.localRotation.y, LeftWing.transform.localRotation.z), 1.5f)
            .SetEase(Ease.InElastic));

        var rightWingSequence = DOTween.Sequence();

        rightWingSequence.Append(RightWing.transform.DOLocalRotate(new Vector3(60, RightWing.transform.localRotation.y, RightWing.transform.localRotation.z), 2.0f)
            .SetEase(Ease.OutElastic));

        rightWingSequence.Append(RightWing.transform.DOLocalRotate(new Vector3(0, RightWing.transform.localRotation.y, RightWing.transform.localRotation.z), 1.5f)
            .SetEase(Ease.InElastic));

        return transform.DOScale(0, 5.0f).SetEase(Ease.InExpo);
    }

    protected override void Awake()
    {
        base.Awake();
        // Applied after the base spawn setup: a random yaw between 0 and 179 degrees.
        transform.eulerAngles = new Vector3(0, Random.Range(0f, 179f), 0);
    }
}
