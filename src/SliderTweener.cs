/*
 * Animates the Slider on the same GameObject to a requested value with DOTween, using the
 * configured duration and ease.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SliderTweener : MonoBehaviour
{
    public float tweenDuration;
    public DG.Tweening.Ease ease;


    private Slider slider;

    void Start()
    {
        slider = GetComponent<Slider>();
    }

    public void TweenToValue(float value)
    {
        DG.Tweening.DOTween.To(() => slider.value, x => slider.value = x, value, tweenDuration).SetEase(ease);
    }

}
