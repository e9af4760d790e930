using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows an amount of Ram Gold; ChangeMoneyAmount counts to the new amount over a second.
/// </summary>
public class MoneyPanel : MonoBehaviour
{
    public TMP_Text moneyText;

    private Tween change;

    public int moneyValue { get; private set; }

    public void Show(int startValue)
    {
        gameObject.SetActive(true);
        if (change != null)
        {
            change.Kill();
        }
        SetValue(startValue);
    }

    public void IncrementByOne()
    {
        SetValue(moneyValue + 1);
    }

    public void ChangeMoneyAmount(int target)
    {
        change = DOTween.To(x => SetValue(Mathf.RoundToInt(x)), moneyValue, target, 1f);
    }

    void SetValue(int value)
    {
        moneyValue = value;
        moneyText.text = value.ToString();
    }
}
