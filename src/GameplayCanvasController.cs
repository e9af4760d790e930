/*
 * Drives the in-match HUD from a single scene-wide instance: other code calls its paired Show/Hide
 * methods to toggle the lobby, controls, timer, experience bar, money panel, stats, tutorial and
 * end-of-round screen. Start fixes the opening layout with only the lobby visible and routes coin
 * pickups into the money panel. Each frame while the game runs, the timer text is rebuilt from
 * GameplayController state. The end-of-round screen runs a one-second countdown coroutine that
 * calls back when it reaches zero.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class GameplayCanvasController : Singleton<GameplayCanvasController>
{
    [SerializeField]
    public EndRoundUI endRoundUI;
    [SerializeField]
    public LobbyManager lobby;
    [SerializeField]
    public GameObject controlPanel;
    [SerializeField]
    public ExperienceBarController experienceBar;
    [SerializeField]
    public MoneyPanel moneyPanel;
    [SerializeField]
    public GameObject timer;
    [SerializeField]
    public TMP_Text timerText;
    [SerializeField]
    public ManaBar manaBar;
    [SerializeField]
    public PopupWindow stats;
    [SerializeField]
    public GameObject playerCanvasPrefab;
    [SerializeField]
    public GameObject playerCanvasContainer;
    [SerializeField]
    public Tutorial tutorial;
    /// <summary>
    /// Sets the pre-match layout explicitly, so the scene's saved active flags don't decide what
    /// shows first.
    /// </summary>
    private void Start()
    {
        endRoundUI.gameObject.SetActive(false);
        lobby.gameObject.SetActive(true);
        controlPanel.SetActive(false);
        experienceBar.gameObject.SetActive(false);
        moneyPanel.gameObject.SetActive(false);
        timer.SetActive(false);

        // Every coin collected anywhere adds one to the money panel for as long as this canvas
        // exists.
        Coin.onCoinCollected.AddListener(moneyPanel.IncrementByOne);
    }

    private void OnDestroy()
    {
        // The event is static, so a canvas gone with its match leaves it.
        Coin.onCoinCollected.RemoveListener(moneyPanel.IncrementByOne);
    }

    private void Update()
    {
        // Outside the running state the timer text keeps its last value.
        if (GameplayController.Instance.gameState == GameplayController.GameState.GameRunning)
        {
            timerText.text = GetTimerString();
        }
    }

    public void ShowControls()
    {
        controlPanel.SetActive(true);
    }

    public void HideControls()
    {
        controlPanel.SetActive(false);
    }

    public void ShowEndRoundUI(string winnerName, int localPlayerPosition, float time, UnityAction onContinue)
    {
        // Passes the money panel's value at this moment, so coins gained after the call don't
        // change the end screen.
        endRoundUI.Show(winnerName, localPlayerPosition, moneyPanel.moneyValue);

        StartCoroutine(UpdateEndRoundTime(time, onContinue));
    }

    /// <summary>
    /// Shows the remaining time, then subtracts one per second; from 5 it shows 5, 4, 3, 2, 1,
    /// ticking at 3, 2 and 1, then plays TickGo and continues. A time of zero or less skips
    /// straight to TickGo and onContinue. Runs on this component, so destroying or disabling it
    /// stops the countdown before onContinue.
    /// </summary>
    System.Collections.IEnumerator UpdateEndRoundTime(float time, UnityAction onContinue)
    {
        while(time > 0)
        {
            if (time <= 3f)
            {
                AudioManager.Instance.Play("Tick", 1);
            }

            endRoundUI.UpdateRemainingTime(time);

            time--;
            yield return new WaitForSeconds(1);
        }

        AudioManager.Instance.Play("TickGo", 1);

        onContinue();
    }

    public void HideEndRoundUI()
    {
        endRoundUI.Hide();
    }

    public void ShowTimer()
    {
        timer.SetActive(true);
    }

    public void HideTimer()
    {
        timer.SetActive(false);
    }

    /// <summary>
    /// Deathmatch shows the time left in the match; other modes show whole seconds since the game
    /// started.
    /// </summary>
    private string GetTimerString()
    {
        string str;
        float time = 0;

        if (GameplayController.Instance.isDeathmatch)
        {
            time = GameplayController.Instance.matchTimeRemaining;
        }
        else if (GameplayController.Instance.gameState != GameplayController.GameState.GameRunning)
        {
            time = 0;
        }
        else
        {
            // Time.time is cut to whole seconds before the start stamp is subtracted.
            time = (int)Time.time - GameplayController.Instance.gameStartedTimeStamp;
        }

        // For example, 125 seconds gives minute 2 and second 5, so the zero-padding branch returns
        // "2:05".
        int minute = (int)time / 60;
        int second = (int)time % 60;

        if (second < 10)
        {
            str = minute.ToString() + ":0" + second.ToString();
        }
        else
        {
            str = minute.ToString() + ":" + second.ToString();
        }

        return str;
    }

    public void ShowLobby(UnityEvent refreshEvent)
    {
        lobby.Activate(refreshEvent);
    }

    public void HideLobby()
    {
        lobby.gameObject.SetActive(false);
    }

    public void ShowExperienceBar(int amountToFill, UnityAction onSliderEndReachedCallback = null, UnityAction onFinalDestinationReachedCallback = null)
    {
        experienceBar.Activate(amountToFill, onSliderEndReachedCallback, onFinalDestinationReachedCallback);
    }

    public void HideExperienceBar()
    {
        experienceBar.gameObject.SetActive(false);
    }

    public void ShowMoneyPanel()
    {
        moneyPanel.Show(0);
    }

    public void HideMoneyPanel()
    {
        moneyPanel.gameObject.SetActive(false);
    }

    public void ShowStats()
    {
        stats.Show();
    }

    public void HideStats()
    {
        stats.Hide();
    }

    public void ShowTutorial()
    {
        tutorial.Show();
    }

    public void HideTutorial()
    {
        tutorial.Hide();
    }

    /// <summary>
    /// The prefab must carry a PlayerCanvas and Target a PlayerManager; the new canvas is linked
    /// both ways and placed under the container.
    /// </summary>
    public void SetPlayerCanvas(GameObject Target)
    {
        var go = Instantiate(playerCanvasPrefab);
        var playerCanvas = go.GetComponent<PlayerCanvas>();
        playerCanvas.Target = Target;
        go.transform.SetParent(playerCanvasContainer.transform);
        Target.GetComponent<PlayerManager>().PlayerCanvas = playerCanvas;
    }
}
