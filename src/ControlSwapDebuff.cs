/*
 * Swaps the owner's input buttons while the debuff runs and swaps them back when it ends.
 * isSwapped pairs the two calls, so a repeated enable or disable does nothing.
 */
using UnityEngine;

public class ControlSwapDebuff : PowerUp
{
    bool isSwapped;

    public override string GetName()
    {
        return "ControlSwap";
    }

    protected override void OnPowerUpEnable()
    {
        if (isSwapped == false)
        {
            Owner.GetComponent<CommandPattern.InputHandler>().SwapButtons();
            isSwapped = true;
        }
    }

    protected override void OnPowerUpDisable()
    {
        if (isSwapped == true)
        {
            Owner.GetComponent<CommandPattern.InputHandler>().SwapButtons();
            isSwapped = false;
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        // Each new game forgets any swap marked from the previous round, so the next enable swaps
        // again.
        GameplayController.Instance.gameStartEvent.AddListener(() => { isSwapped = false; });
    }
}
