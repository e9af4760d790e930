/*
 * Runs the end-of-round popup. Show points the main camera at the round's leader. In deathmatch it
 * then reveals up to three leaderboard rows over time; otherwise it shows the rank-point panel. It
 * also resets the gold panel to zero before applying the round's gain. Visibility goes through the
 * required PopupWindowController: Hide asks it to hide everything, and its AllHidden event,
 * subscribed in Awake, deactivates this object and every leaderboard row so the next Show starts
 * clean.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using TMPro;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(PopupWindowController))]
public class EndRoundUI : MonoBehaviour
{
    public EndRoundLeaderboardEntry[] leaderboardEntries;
    public MoneyPanel moneyPanel;
    public EndroundScorePanel scorePanel;
    public TMP_Text rankChangeText;
    public TMP_Text timerText;

    private PopupWindowController popupWindowController;

    void Awake()
    {
        popupWindowController = GetComponent<PopupWindowController>();
        popupWindowController.AllHidden += OnAllHidden;
        DeactivateAllLeaderboardEntries();
    }

    public void Show(string winnerName, int localPlayerPosition, int gainedGold)
    {
        gameObject.SetActive(true);
        // The rank change stays hidden until a later ShowRankChange call pops it in.
        rankChangeText.gameObject.SetActive(false);

        if (PunBehaviourSingleton<GameplayController>.Instance.isDeathmatch)
        {
            DisplayEndRoundLeader();
            StartCoroutine(DisplayEndRoundLeaderboard());
        }
        else
        {
            DisplayEndRoundLeader();    
            scorePanel.Show(PF_PlayerData.playerStatistics["RankPoints"]);
        }

        DisplayGainedGoldChange(gainedGold);

        popupWindowController.ShowAll();
    }

    public void Hide()
    {
        popupWindowController.HideAll();
    }

    public void OnAllHidden(GameObject source)
    {
        // Deactivating the object also stops the leaderboard coroutine if rows are still being
        // revealed, since Unity halts coroutines on inactive objects.
        gameObject.SetActive(false);
        DeactivateAllLeaderboardEntries();
    }

    private IEnumerator DisplayEndRoundLeaderboard()
    {
        int numPlayers = PunBehaviourSingleton<GameplayController>.Instance.GetSortedPlayers(false).Count;
        // Capped at 3, so leaderboardEntries needs at least three slots; bots are left out, as from
        // sortedPlayers below.
        int numEntries = (numPlayers > 3) ? 3 : numPlayers;

        // Rows start 2 s after Show and then follow every 0.8 s: with five players, three rows
        // appear at 2.0, 2.8 and 3.6 s.
        yield return new WaitForSeconds(2.0f);

        int i = 0;
        List<PlayerManager> sortedPlayers = PunBehaviourSingleton<GameplayController>.Instance.GetSortedPlayers(false);
        while (i < numEntries)
        {
            leaderboardEntries[i].Show();
            leaderboardEntries[i].GetComponentInChildren<TMP_Text>().text = sortedPlayers[i].name;
            if (i == 0)
            {
                // Only the first-place row gets its particle effect.
                leaderboardEntries[i].uiPS.enabled = true;
            }

            ++i;
            yield return new WaitForSeconds(0.8f);
        }
    }

    private void DisplayEndRoundLeader()
    {
        PlayerManager firstPlace;
        if (PunBehaviourSingleton<GameplayController>.Instance.isDeathmatch)
        {
            firstPlace = PunBehaviourSingleton<GameplayController>.Instance.GetPlayerInPosition(0);
        }
        else
        {
            firstPlace = PunBehaviourSingleton<GameplayController>.Instance.GetLastAlivePlayer();
        }

        // Needs an OrthoCamCenterController on the main camera or one of its parents; the leader
        // is position 0 in deathmatch and the last player alive otherwise.
        Camera.main.GetComponentInParent<OrthoCamCenterController>().SetTarget(firstPlace.gameObject, 1f);
    }

    private void DisplayGainedGoldChange(int finalGold)
    {
        // Shown at zero and then changed to the round's gain, so the panel never starts from an
        // earlier amount.
        moneyPanel.Show(0);
        moneyPanel.ChangeMoneyAmount(finalGold);
    }

    public void UpdateRemainingTime(float value)
    {
        timerText.text = value.ToString();
    }

    private void DeactivateAllLeaderboardEntries()
    {
        for (int i = 0; i < leaderboardEntries.Length; ++i)
        {
            leaderboardEntries[i].gameObject.SetActive(false);
        }
    }

    public void ShowRankChange(int rankChange)
    {
        // Scale is reset to zero so each call replays the 1.5 s bounce up to full size.
        rankChangeText.rectTransform.localScale = Vector3.zero;
        if (rankChange > 0)
        {
            rankChangeText.text = "+" + rankChange;
            rankChangeText.color = Color.green;
        }
        else if (rankChange < 0)
        {
            // A negative value already carries its minus sign, e.g. -3 shows as "-3" in red; zero
            // shows as "0" in grey.
            rankChangeText.text = rankChange.ToString();
            rankChangeText.color = Color.red;
        }
        else
        {
            rankChangeText.text = rankChange.ToString();
            rankChangeText.color = Color.grey;
        }

        rankChangeText.gameObject.SetActive(true);
        rankChangeText.rectTransform.DOScale(1f, 1.5f).SetEase(Ease.OutBounce);
    }
}
