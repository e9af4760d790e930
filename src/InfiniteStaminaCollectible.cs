/// <summary>
/// Collectible whose payload plays a power-up sound and activates the InfiniteStamina power-up on
/// the collecting player.
/// </summary>
public class InfiniteStaminaCollectible : Collectible
{
    protected override void Payload(int playerViewId)
    {
        Singleton<AudioManager>.Instance.Play("PowerUpCollected");
        PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[playerViewId].powerUpManager.Activate("InfiniteStamina");
    }
}
