/*
 * Flies a networked bird around the scene and drops BirdPoo objects; it runs only on the master
 * client and starts again when the master changes. SwitchTarget picks a random point every
 * SwitchTargetPeriod and fills BirdSequence with a turn and then a move. DropPayload spawns
 * droppings at intervals, but only while the game is running. EasterEggDraw may hook MoveToAndCrap
 * to the game-ended event. That method stops both coroutines and replaces BirdSequence with a
 * flight to WinnerPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class BirdController : Photon.PunBehaviour
{
    public Transform WinnerPosition;

    public float SwitchTargetPeriod = 5f;
    public float PayloadDropPeriod = 21f;
    public float RotationTime = 0.75f;
    public float BirdCrapChance = 50f;
    private Vector3 Target;
    public Animator birdAnimator;
    private Sequence BirdSequence;

    void Start()
    {
        ActivateBird();
    }

    IEnumerator SwitchTarget()
    {
        while (true)
        {
            // Random.Range with int arguments leaves out the upper bound, so x runs from -8 to 15
            // and z from -8 to 0, at a fixed height of 12.
            Target = new Vector3(Random.Range(-8, 16), 12, Random.Range(-8, 1));
            // Killing the old sequence keeps two tweens from driving the transform at the same
            // time.
            if (BirdSequence != null)
                BirdSequence.Kill();
            BirdSequence = DOTween.Sequence();
            // The move lasts SwitchTargetPeriod minus RotationTime, so with 5 and 0.75 the turn
            // and the flight take 0.75 + 4.25 = 5 seconds, matching the wait below.
            BirdSequence.Append(transform.DOLookAt(Target, RotationTime, AxisConstraint.None, null).SetEase(Ease.OutBack)).Append(transform.DOMove(Target, SwitchTargetPeriod - RotationTime, false).SetEase(Ease.InOutCubic));
            yield return new WaitForSeconds(SwitchTargetPeriod);
        }
    }

    IEnumerator DropPayload()
    {
        while (true)
        {
            if (PunBehaviourSingleton<GameplayController>.Instance.gameState != GameplayController.GameState.GameRunning)
                yield return null;
            else
            {
                yield return new WaitForSeconds(PayloadDropPeriod);
                PhotonNetwork.Instantiate("BirdPoo", transform.position, Quaternion.identity, 0);
            }
        }
    }

    private void ActivateBird()
    {
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(SwitchTarget());
            StartCoroutine(DropPayload());
            EasterEggDraw();
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        ActivateBird();
    }

    private void EasterEggDraw()
    {
        // With BirdCrapChance at 50, about half of the draws on the desert map subscribe the
        // finale to the game-ended event.
        if(PunBehaviourSingleton<SceneController>.Instance.activeScene == SceneController.GameScenes.DesertMap && Random.Range(0f, 100f) <= BirdCrapChance)
            PunBehaviourSingleton<GameplayController>.Instance.gameEndedEvent.AddListener(MoveToAndCrap);
    }

    public void MoveToAndCrap()
    {
        float flightTime = 5f;
        StopAllCoroutines();
        if (BirdSequence != null)
            BirdSequence.Kill();
        Target = WinnerPosition.position + Vector3.up * 2.2f;
        BirdSequence = DOTween.Sequence();
        BirdSequence.PrependInterval(1f).Append(transform.DOLookAt(Target, RotationTime, AxisConstraint.None, null).SetEase(Ease.OutBack))
            .Append(transform.DOScale(0.35f, 0.3f))
            .Append(transform.DOMove(Target, flightTime - RotationTime, false).SetEase(Ease.InOutQuint))
            .Append(transform.DOLookAt(Camera.main.transform.position, 1.5f, AxisConstraint.None, null).SetEase(Ease.InOutBack))
            .AppendCallback(() => 
            {
                Singleton<AudioManager>.Instance.Play("BirdCrapping", 1f);
                PhotonNetwork.Instantiate("BirdPoo", transform.position, Quaternion.identity, 0);
                birdAnimator.speed = 2;
            })
            .Append(transform.DOMove(Camera.main.transform.position, 10.5f, false));
    }
}
