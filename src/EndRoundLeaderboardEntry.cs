using DG.Tweening;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// One place on the end-of-round podium; Show activates it at once and pops it in.
/// </summary>
public class EndRoundLeaderboardEntry : MonoBehaviour
{
    public UIParticleSystem uiPS;

    public void Show()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
    }
}
