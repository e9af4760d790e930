/// <summary>
/// Collectible whose payload plays a debuff sound and activates the ControlSwap power-up on the
/// collecting player.
/// </summary>
public class ControlSwapCollectible : Collectible
{
    protected override void Payload(int playerViewId)
    {
        Singleton<AudioManager>.Instance.Play("DebuffCollected");
        PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[playerViewId].powerUpManager.Activate("ControlSwap");
    }
}
