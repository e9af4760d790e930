/// <summary>
/// One PlayFab request waiting for its answer, with the game time it was sent at.
/// </summary>
public class OutgoingAPICounter
{
    public PlayFabAPIMethods method;
    public float outgoingGameTime;
}
