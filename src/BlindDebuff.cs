using UnityEngine;

public class BlindDebuff : PowerUp
{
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
            var cameraController = Camera.main.transform.parent.transform.GetComponent<OrthoCamCenterController>();
            cameraController.CameraPowerUpAction += CenterCameraAtPlayerPos;
        }
    }

    protected override void OnPowerUpDisable()
    {
        if (ownerPlayerController.photonView.isMine && !ownerPlayerController.isBot)
        {
            PowerUp.GuiMNGR.DisableBlindMask();
            var cameraController = Camera.main.transform.parent.transform.GetComponent<OrthoCamCenterController>();
            // The unsubscribe must match the subscription above, or the camera keeps snapping to
            // the player after the debuff ends.
            cameraController.CameraPowerUpAction -= CenterCameraAtPlayerPos;
        }
    }
    private void CenterCameraAtPlayerPos()
    {
        UnityEngine.Camera.main.orthographicSize = 6f;
        UnityEngine.Camera.main.transform.parent.transform.position = PlayerManager.LocalPlayerInstance.transform.position;
    }
}
