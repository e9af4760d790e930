/*
 * A coin pickup that plays its sound for everyone but counts only for the local player, raising
 * both static totals and firing onCoinCollected.
 */
using UnityEngine.Events;

public class Coin : Collectible
{
    public static int timesCollected = 0;
    public static int notSynchronizedAmount = 0;
    public static UnityEvent onCoinCollected = new UnityEvent();

    protected override void Payload(int playerViewId)
    {
        Singleton<AudioManager>.Instance.Play("GoldPick", 1f);
        if (playerViewId == PlayerManager.LocalPlayerManagerInstance.photonView.viewID)
        {
            ++timesCollected;
            ++notSynchronizedAmount;
            if (onCoinCollected != null)
                onCoinCollected.Invoke();
        }
    }
}
