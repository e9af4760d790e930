/*
 * Makes dashing free while active by zeroing the dash receiver's mana cost per second and
 * restoring the saved cost on disable. It also stretches the owner along Z and narrows it along X
 * as a visual cue.
 */
using DG.Tweening;

public class InfiniteStaminaPowerUp : PowerUp
{
    float standardManaCostPerSec;

    public override string GetName()
    {
        return "InfiniteStamina";
    }

    protected override void OnPowerUpEnable()
    {
        standardManaCostPerSec = ownerPlayerController.dashCommandReceiver.manaCostPerSec;
        ownerPlayerController.dashCommandReceiver.manaCostPerSec = 0f;

        // Activate rebuilt ActiveSequence just before this runs, so these tweens queue after the
        // 0.25 s return to standard scale.
        ActiveSequence.Append(Owner.transform.DOScaleZ(1.3f, 0.5f));
        ActiveSequence.Append(Owner.transform.DOScaleX(0.85f, 0.5f));
    }

    protected override void OnPowerUpDisable()
    {
        ownerPlayerController.dashCommandReceiver.manaCostPerSec = standardManaCostPerSec;

        ActiveSequence.Append(Owner.transform.DOScaleZ(1, 0.5f));
        ActiveSequence.Append(Owner.transform.DOScaleX(1, 0.5f));
    }
}
