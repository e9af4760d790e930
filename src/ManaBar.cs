/*
 * Shows the mana fraction on a Slider every frame and plays a brief grow-and-settle pulse when
 * food is collected. Other code changes currentMana; this component only reads it, or fills it
 * with SetManaToMax.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ManaBar : MonoBehaviour
{
    public float maxMana = 100f;
    public float currentMana;
    public float manaRegenPerSec = 5f;
    private Slider displaySlider;

    // Use this for initialization
    void Start()
    {
        displaySlider = GetComponent<Slider>();
        Food.OnFoodCollected.AddListener(OnStaminaCollectedTween);
    }

    void OnDestroy()
    {
        // The event is static, so a bar gone with its match leaves it.
        Food.OnFoodCollected.RemoveListener(OnStaminaCollectedTween);
    }

    void Update()
    {
        // Equals GetManaRatio: 40 of 100 mana shows as 0.4.
        displaySlider.value = (currentMana / maxMana);
    }

    private void OnStaminaCollectedTween()
    {
        // Grows to 1.12 over 0.25 s, then returns to 1 over 0.125 s.
        GetComponent<RectTransform>().DOScale(1.12f, 0.25f).SetEase(Ease.InOutBack).
        OnComplete(() => transform.DOScale(1.0f, 0.125f).SetEase(Ease.OutCirc));
    }

    public void SetManaToMax()
    {
        currentMana = maxMana;
    }

    public float GetManaRatio()
    {
        return currentMana / maxMana;
    }
}
