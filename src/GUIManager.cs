/*
 * Drives the match HUD: a two-button tap challenge for climbing, a scoreboard refreshed on a
 * timer, a power-up countdown and a fading blind overlay. A caller starts a climb with
 * StartClimbingDisplay, which runs ClimbDisplay as a coroutine. That coroutine and the two
 * SideButton press handlers share isClimbing, the stored fail callback and the buttons' fill
 * state. A climb ends in exactly one of two ways: ClimbDisplay invokes the success callback, or
 * HandleClimbFail, which the buttons receive as their fill callback, stops the coroutine and
 * invokes the fail callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour
{
    public GameObject DashButton;
    public GameObject ClimbButton;
    public GameObject PowerUpTimer;
    public GameObject BlindMask;
    public GameObject ManaBar;

    public KillsPanelControler KillsPanel;

    public SideButton[] sideButtons;

    public TMP_Text playerNameList;
    public TMP_Text playerKillsList;
    public TMP_Text playerDeathsList;

    public Image InvulnerableMask;

    public float buttonFillInitialSpeed;
    public float buttonFillErrorSpeedIncrement;
    public float buttonValidClickSpeedReduction;

    public float TapButtonIdleTime;
    public float ClimbStartDelayTime;
    public float GuiUpdateInterval = 1;

    public bool isClimbing = false;
    /// <summary>
    /// Set by ClimbDisplay before its first yield. StartCoroutine runs a coroutine up to its first
    /// yield at once, so this is stored before StartClimbingDisplay returns.
    /// </summary>
    private UnityAction onClimbFail;
    private Coroutine climbCoroutine;

    /// <summary>
    /// Holds the current fade so that a new fade can kill it first.
    /// </summary>
    private Sequence BlindMaskSequence;


    void Start()
    {
        // Index 0 and 1 are the only buttons these handlers use, so sideButtons needs at least two
        // entries.
        sideButtons[0].OnButtonPressed.AddListener(HandleFirstButtonPress);
        sideButtons[1].OnButtonPressed.AddListener(HandleSecondButtonPress);
        StartCoroutine(UpdateStatsCR());
    }

    public void ResetButtons()
    {
        foreach (SideButton button in sideButtons)
        {
            button.Reset();
        }
    }

    /// <summary>
    /// While climbing, tapping the button that is filling slows its fill by
    /// buttonValidClickSpeedReduction. Tapping this button while the other one is filling restarts
    /// the other one's fill at the initial speed.
    /// </summary>
    private void HandleFirstButtonPress()
    {
        if (isClimbing)
        {
            if (sideButtons[0].isFilling)
            {
                sideButtons[0].currentScaleSpeed -= buttonValidClickSpeedReduction;
            }
            else if (sideButtons[1].isFilling)
            {
                sideButtons[1].StartFilling(buttonFillInitialSpeed, HandleClimbFail);
            }
            else
            {
                sideButtons[1].currentScaleSpeed += buttonFillErrorSpeedIncrement;
            }
        }
    }

    /// <summary>
    /// Mirror of HandleFirstButtonPress with the two indices swapped.
    /// </summary>
    private void HandleSecondButtonPress()
    {
        if (isClimbing)
        {
            if (sideButtons[1].isFilling)
            {
                sideButtons[1].currentScaleSpeed -= buttonValidClickSpeedReduction;
            }
            else if (sideButtons[0].isFilling)
            {
                sideButtons[0].StartFilling(buttonFillInitialSpeed, HandleClimbFail);
            }
            else
            {
                sideButtons[0].currentScaleSpeed += buttonFillErrorSpeedIncrement;
            }
        }
    }

    public void StartClimbingDisplay(UnityAction onClimbSuccess, UnityAction onClimbFail, int numberOfTapsToClimb)
    {
        climbCoroutine = StartCoroutine(ClimbDisplay(onClimbSuccess, onClimbFail, numberOfTapsToClimb));
    }

    /// <summary>
    /// Waits ClimbStartDelayTime, then starts one fill per required tap, spaced TapButtonIdleTime
    /// apart. When no button is filling any more, the climb succeeds. With 3 taps, a 0.5 s delay
    /// and a 1 s idle time, the last fill starts 2.5 s after the call.
    /// </summary>
    private IEnumerator ClimbDisplay(UnityAction onClimbSuccess, UnityAction onClimbFail, int numberOfTapsToClimb)
    {
        this.onClimbFail = onClimbFail;
        yield return new WaitForSeconds(ClimbStartDelayTime);

        isClimbing = true;

        for (int i = 0; i < numberOfTapsToClimb; i++)
        {
            // Random.value lies in [0, 1], so rounding picks button 0 or 1.
            int nextButtonId = (int)Mathf.Round(UnityEngine.Random.value);
            sideButtons[nextButtonId].GetComponent<SideButton>()
                .StartFilling(buttonFillInitialSpeed, HandleClimbFail);
            yield return new WaitForSeconds(TapButtonIdleTime);
        }

        // Polled every frame after the last fill starts, so success waits until both fills are
        // done.
        while (sideButtons[0].isFilling || sideButtons[1].isFilling)
        {
            yield return null;
        }

        isClimbing = false;
        onClimbSuccess.Invoke();
    }

    private void HandleClimbFail()
    {
        if (climbCoroutine != null)
        {
            // The null check covers a fail that arrives before climbCoroutine has been assigned.
            StopCoroutine(climbCoroutine);
        }
        isClimbing = false;
        foreach (SideButton button in sideButtons)
        {
            // A null callback means these fills cannot trigger the fail handler a second time.
            button.StartFilling(buttonFillInitialSpeed, null);
        }
        onClimbFail.Invoke();
    }

    public void UpdateStats()
    {
        // Builds three newline-separated columns in the same sorted order, so row n of each text
        // belongs to the same player.
        var namesText = String.Empty;
        var killsText = String.Empty;
        var deathsText = String.Empty;
        var sortedPlayers = PunBehaviourSingleton<GameplayController>.Instance.GetSortedPlayers();
        for (int i = 0; i < sortedPlayers.Count; i++)
        {
            var playerData = sortedPlayers[i].GetComponent<PlayerManager>();
            namesText += sortedPlayers[i].name + "\n";
            killsText += playerData.kills + "\n";
            deathsText += playerData.deaths + "\n";
        }
        
        playerNameList.text = namesText;
        playerKillsList.text = killsText;
        playerDeathsList.text = deathsText;
    }

    /// <summary>
    /// Runs for the life of this component and refreshes the scoreboard every GuiUpdateInterval
    /// seconds.
    /// </summary>
    private IEnumerator UpdateStatsCR()
    {
        while (true)
        {
            UpdateStats();
            yield return new WaitForSeconds(GuiUpdateInterval);
        }
    }

    public void SetPowerUpTimer(float timeToEvaluate, string powerUpName)
    {
        PowerUpTimer.SetActive(true);
        PowerUpTimer.GetComponent<PowerUpTimer>().ResetTimer(timeToEvaluate);
        PowerUpTimer.GetComponentInChildren<TMP_Text>().text = powerUpName;
    }

    public void HideTimer()
    {
        PowerUpTimer.GetComponent<PowerUpTimer>().StopTimer();
    }

    public void EnableBlindMask()
    {
        BlindMask.SetActive(true);

        // Killing the running fade keeps fade-in and fade-out from fighting each other. Kill does
        // not complete the tween, so a pending fade-out's OnComplete never hides the mask after a
        // fade-in.
        BlindMaskSequence.Kill();
        BlindMaskSequence = DOTween.Sequence();
        BlindMaskSequence.Append(BlindMask.GetComponent<Image>().DOFade(1.0f, 0.35f));
    }

    public void DisableBlindMask()
    {
        BlindMaskSequence.Kill();
        BlindMaskSequence = DOTween.Sequence();
        // Fades out over 0.5 s and deactivates the mask only once it is fully transparent.
        BlindMaskSequence.Append(
            BlindMask.GetComponent<Image>().DOFade(0.0f, 0.5f).OnComplete(() =>
            {
                BlindMask.SetActive(false);
            })
        );
    }
}
