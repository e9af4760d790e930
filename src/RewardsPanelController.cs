/*
 * Shows owned chests as filled slot images and enables the open button when at least one is owned.
 * Initialize stores the count and the opening callback, then fills the first slots.
 * InitiateChestOpening runs the callback, decrements the count, disables the button at zero and
 * empties the last filled slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardsPanelController : MonoBehaviour
{
    public Sprite filledChestSlot;
    public Sprite emptyChestSlot;
    public List<Image> chestSlots;
    public Button openChestButton;
    public UnityEngine.Events.UnityAction chestOpeningInitiated;

    private int ownedChestCount;

    private void Start()
    {
        if (chestSlots.Count == 0)
        {
            Debug.LogWarning("No chest slots displays set");
        }
    }

    public void Initialize(int ownedChestCount, UnityEngine.Events.UnityAction chestOpeningCallback)
    {
        this.ownedChestCount = ownedChestCount;

        // The button is only enabled here. A count of zero leaves it in its current state.
        if (ownedChestCount > 0)
        {
            openChestButton.interactable = true;
        }

        // The callback replaces the previous one, so repeated Initialize calls keep one invocation.
        chestOpeningInitiated = chestOpeningCallback;

        SetChestSlots();
    }

    private void SetChestSlots()
    {
        // Example: a count of 2 with four slots fills slots 0 and 1. Slots past the count are not
        // reset to empty.
        for (int i = 0; i < chestSlots.Count; i++)
        {
            if (ownedChestCount <= i)
            {
                break;
            }
            chestSlots[i].sprite = filledChestSlot;
        }
    }

    public void InitiateChestOpening()
    {
        if (chestOpeningInitiated != null)
        {
            chestOpeningInitiated();
        }
        ownedChestCount--;
        if (ownedChestCount == 0)
        {
            openChestButton.interactable = false;
        }
        // Searches from the end, so the highest filled slot is emptied first.
        for (int i = chestSlots.Count - 1; i >= 0; i--)
        {
            if (chestSlots[i].sprite == filledChestSlot)
            {
                chestSlots[i].sprite = emptyChestSlot;
                break;
            }
        }
    }
}
