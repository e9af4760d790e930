/*
 * Drives the main menu canvas. It hands the chest count and opening callback to the rewards panel,
 * toggles the play button and shows gold from the "GO" virtual currency. It shows or hides the
 * menu by tweening the horizontal scale of every direct child of the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class MainMenuCanvasController : MonoBehaviour
{
    public TMP_Text goldText;

    public Button playButton;

    public RewardsPanelController rewardsPanel;

    public Canvas mainCanvas;

    public void InitializeRewardsPanel(int ownedChestsCount, UnityAction chestOpeningCallback)
    {
        rewardsPanel.Initialize(ownedChestsCount, chestOpeningCallback);
    }

    public void ShowMainCanvas()
    {
        StartCoroutine(ScaleMainMenu(1));
    }

    public void HideMainCanvas()
    {
        StartCoroutine(ScaleMainMenu(0));
    }

    public void SetPlayButtonInteractible()
    {
        playButton.interactable = true;
    }

    public void SetPlayButtonUninteractible()
    {
        playButton.interactable = false;
    }

    public void UpdateGoldDisplay()
    {
        goldText.text = PF_PlayerData.virtualCurrency["GO"].ToString();
    }

    IEnumerator ScaleMainMenu(float targetScale, float lerpTime = 1)
    {
        float startTime = Time.time;
        // All children start from the first child's x scale.
        float startScale = mainCanvas.transform.GetChild(0).localScale.x;

        while (Time.time < startTime + lerpTime)
        {
            float lerpRatio = (Time.time - startTime) / lerpTime;
            // Squares the 0 to 1 time ratio so the change starts slowly, e.g. halfway in time
            // gives a quarter of the change.
            lerpRatio = MovementHelper.InEase(lerpRatio, 2);
            foreach(Transform t in mainCanvas.transform)
            {
                t.transform.localScale = new Vector3(Mathf.Lerp(startScale, targetScale, lerpRatio), 1, 1);
            }
            yield return new WaitForEndOfFrame();
        }
        // Sets the exact target afterwards, since the last frame in the loop has a ratio below 1.
        foreach (Transform t in mainCanvas.transform)
        {
            t.transform.localScale = new Vector3(targetScale, 1, 1);
        }
    }
}
