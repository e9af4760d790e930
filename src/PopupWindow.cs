using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the popups. Show activates the panel and slides it up from hiddenOffsetY below its
/// place; Hide slides it back down, then deactivates it and runs currentOnHideAction once.
/// </summary>
public class PopupWindow : MonoBehaviour
{
    public UnityEvent onHidingStarted = new UnityEvent();
    public UnityAction currentOnHideAction;
    public float hiddenOffsetY = -1500f;
    public float tweenDuration = 0.3f;

    protected bool isTweening;

    private float activeY;
    private bool shown;
    private bool hiding;
    private Tween tween;

    protected virtual void Awake()
    {
        activeY = transform.localPosition.y;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        if (!shown)
        {
            MovePanelToInactivePosition();
        }
        shown = true;
        hiding = false;
        Slide(activeY, Ease.OutBack, () => isTweening = false);
    }

    /// <summary>
    /// isTweening is set at once; a popup that is hidden or already hiding is left as it is.
    /// </summary>
    public virtual void Hide()
    {
        if (!gameObject.activeSelf || hiding)
        {
            return;
        }
        hiding = true;
        Slide(activeY + hiddenOffsetY, Ease.InBack, () =>
        {
            isTweening = false;
            hiding = false;
            shown = false;
            gameObject.SetActive(false);
            UnityAction onHidden = currentOnHideAction;
            currentOnHideAction = null;
            if (onHidden != null)
            {
                onHidden();
            }
        });
        onHidingStarted.Invoke();
    }

    protected void MovePanelToInactivePosition()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(p.x, activeY + hiddenOffsetY, p.z);
    }

    void Slide(float y, Ease ease, TweenCallback onComplete)
    {
        isTweening = true;
        if (tween != null)
        {
            tween.Kill();
        }
        tween = transform.DOLocalMoveY(y, tweenDuration).SetEase(ease).OnComplete(onComplete);
    }
}
