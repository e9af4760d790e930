/// <summary>
/// A power-up named "Ghost" whose enable and disable hooks do nothing.
/// </summary>
public class GhostPowerUp : PowerUp
{
    public override string GetName()
    {
        return "Ghost";
    }

    protected override void OnPowerUpEnable() { }

    protected override void OnPowerUpDisable() { }
}
