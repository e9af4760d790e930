using UnityEngine;

public class BlindDebuff : PowerUp
{
    private OrthoCamCenterController cameraController;

    public override string GetName()
    {
        return "Blind";
    }

    protected override void OnPowerUpEnable()
    {
        // Only the local human player gets the mask and camera hook. Bots and remote copies of
        // this player are left untouched.
        if (ownerPlayerController.photonView.isMine && !ownerPlayerController.isBot)
        {
            PowerUp.GuiMNGR.EnableBlindMask();
            cameraController = Camera.main.transform.parent.transform.GetComponent<OrthoCamCenterController>();
            cameraController.CameraPowerUpAction += CenterCameraAtPlayerPos;
        }
    }

    protected override void OnPowerUpDisable()
    {
        // Undoes what the enable did. A leave drops the player's ID before it destroys the ram, so
        // isMine no longer tells, and a hook left behind keeps the camera snapping to a gone ram.
        if (cameraController != null)
        {
            PowerUp.GuiMNGR.DisableBlindMask();
            cameraController.CameraPowerUpAction -= CenterCameraAtPlayerPos;
            cameraController = null;
        }
    }
    private void CenterCameraAtPlayerPos()
    {
        UnityEngine.Camera.main.orthographicSize = 6f;
        UnityEngine.Camera.main.transform.parent.transform.position = PlayerManager.LocalPlayerInstance.transform.position;
    }
}
