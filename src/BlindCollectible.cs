/// <summary>
/// A collectible that plays a debuff sound and turns on Blind for the collecting player, looked up
/// by view ID.
/// </summary>
public class BlindCollectible : Collectible
{
    protected override void Payload(int playerViewId)
    {
        Singleton<AudioManager>.Instance.Play("DebuffCollected", 1f);
        PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[playerViewId].powerUpManager.Activate("Blind");
    }
}
