using DG.Tweening;
using UnityEngine;

/// <summary>
/// The intro: the panel pops in, stays for 1.5 s, then shrinks away and is deactivated.
/// </summary>
public class IntroPanel : MonoBehaviour
{
    public Sequence GetIntroSequence()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        return DOTween.Sequence()
            .Append(transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack))
            .AppendInterval(1.5f)
            .Append(transform.DOScale(0f, 0.4f).SetEase(Ease.InBack))
            .AppendCallback(() => gameObject.SetActive(false));
    }
}
