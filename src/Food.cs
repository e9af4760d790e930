/*
 * Collectible that plays a sound and adds 50 stamina to the collecting player. The static
 * OnFoodCollected fires only when that player is the local one.
 */
using Photon;
using UnityEngine;
using UnityEngine.Events;

public class Food : Collectible
{
    public static float ManaRestoredValue = 50f;
    public static UnityEvent OnFoodCollected = new UnityEvent();

    static ManaBar manaBar;

    protected override void Payload(int playerViewId)
    {
        Singleton<AudioManager>.Instance.Play("StaminaCollected");
        PunBehaviourSingleton<GameplayController>.Instance.gameModel
            .players[playerViewId].dashCommandReceiver.currentStamina += ManaRestoredValue;

        if(OnFoodCollected != null && PunBehaviourSingleton<GameplayController>.Instance.gameModel
            .players[playerViewId] == PlayerManager.LocalPlayerManagerInstance)
            OnFoodCollected.Invoke();
    }
}
