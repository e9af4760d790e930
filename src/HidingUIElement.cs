using DG.Tweening;
using UnityEngine;

/// <summary>
/// A UI element that shrinks away (then is deactivated) on Hide and grows back on Show.
/// </summary>
public class HidingUIElement : MonoBehaviour
{
    private Tween tween;

    /// <summary>
    /// 1 when fully shown, 0 when hidden.
    /// </summary>
    public float Visibility
    {
        get { return gameObject.activeSelf ? transform.localScale.x : 0f; }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        ScaleTo(1f, null);
    }

    public void Hide()
    {
        ScaleTo(0f, () => gameObject.SetActive(false));
    }

    void ScaleTo(float scale, TweenCallback onComplete)
    {
        if (tween != null)
        {
            tween.Kill();
        }
        tween = transform.DOScale(scale, 0.3f).SetEase(Ease.InOutSine).OnComplete(onComplete);
    }
}
