/*
 * Freezes the owner while active. Enable locks input for human players, ends any slide, stops
 * lerped movement, zeroes forward speed and plays the idle animation. Disable restores input,
 * forward speed, dashing and the running animation. While trapped, Update keeps speed at zero and
 * dashing off every frame, overriding anything else that sets them.
 */
using CommandPattern;
using UnityEngine;

public class TrapDebuff : PowerUp
{
    private bool IsTrapped;

    public override string GetName()
    {
        return "Trapped";
    }

    protected override void OnPowerUpDisable()
    {
        UnlockPlayerMovement();
    }

    protected override void OnPowerUpEnable()
    {
        LockPlayerMovement();
    }

    private void LockPlayerMovement()
    {
        IsTrapped = true;
        
        // Bots have no InputHandler input to lock.
        if (!ownerPlayerController.isBot)
        {
            ownerPlayerController.GetComponent<InputHandler>().isUnlocked = false;
        }

        ownerPlayerController.EndSlide();
        ownerPlayerController.StopLerpingMovement();
        ownerPlayerController.currentForwardMovementFactor = 0f;
        ownerPlayerController.animator.ResetTrigger("running");
        ownerPlayerController.animator.SetTrigger("idle");
    }

    private void UnlockPlayerMovement()
    {
        IsTrapped = false;
        // Dashing is turned back on even if it was off before the trap.
        ownerPlayerController.dashCommandReceiver.CanDash = true;
        
        if (!ownerPlayerController.isBot)
        {
            ownerPlayerController.GetComponent<InputHandler>().isUnlocked = true;
        }

        // Restores the base ForwardMovementFactor, not whatever current speed was in use before
        // the trap.
        ownerPlayerController.currentForwardMovementFactor = ownerPlayerController.ForwardMovementFactor;
        ownerPlayerController.animator.ResetTrigger("idle");
        ownerPlayerController.animator.SetTrigger("running");
    }

    /// <summary>
    /// Update runs only while this object is active, so the lock lasts only as long as the debuff
    /// does.
    /// </summary>
    private void Update()
    {
        if (IsTrapped)
        {
            ownerPlayerController.currentForwardMovementFactor = 0f;
            ownerPlayerController.dashCommandReceiver.CanDash = false;
        }
    }
}
