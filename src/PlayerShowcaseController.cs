using UnityEngine;

/// <summary>
/// Sits on a lobby slot; owner is the player the slot shows.
/// </summary>
public class PlayerShowcaseController : MonoBehaviour
{
    public PlayerManager owner { get; set; }
}
