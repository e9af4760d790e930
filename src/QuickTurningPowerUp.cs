/*
 * Speeds up the owner's turning while active by saving its two turning values on enable, replacing
 * them with fixed higher ones, and writing the saved values back on disable.
 */
using UnityEngine;

public class QuickTurningPowerUp : PowerUp
{
    private float standardVectorRotationFactor;
    private float standardRotationSpeed;

    public override string GetName()
    {
        return "QuickTurning";
    }

    protected override void OnPowerUpEnable()
    {
        // Saved before being overwritten, so disable can restore them; enable must run before
        // disable, since disable writes back whatever these fields hold.
        standardVectorRotationFactor = ownerPlayerController.movementVectorRotationFactor;
        standardRotationSpeed = ownerPlayerController.rotationSpeed;
        ownerPlayerController.movementVectorRotationFactor = 7.5f;
        ownerPlayerController.rotationSpeed = 200;

    }

    protected override void OnPowerUpDisable()
    {
        ownerPlayerController.movementVectorRotationFactor = standardVectorRotationFactor;
        ownerPlayerController.rotationSpeed = standardRotationSpeed;
    }
}
