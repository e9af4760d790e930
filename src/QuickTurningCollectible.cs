/// <summary>
/// Collectible whose payload plays a power-up sound and activates QuickTurning on the collecting
/// player.
/// </summary>
public class QuickTurningCollectible : Collectible
{
    protected override void Payload(int playerViewId)
    {
        Singleton<AudioManager>.Instance.Play("PowerUpCollected");
        PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[playerViewId].powerUpManager.Activate("QuickTurning");
    }
}
