/*
 * Shows and hides a tutorial overlay whose own Image fades in as a dark backdrop over one second
 * using DOTween, while PopupWindowController shows or hides its windows. The isTweening flag
 * blocks Toggle, Show and Hide until the current fade finishes. While the overlay is shown, the
 * two arrow images pulse between scale 1 and 1.2 in 0.8-second steps.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public Image leftArrow;
    public Image rightArrow;
    public Image middleText;
    public float bounceSpeed;

    Image image;
    bool isTweening;
    PopupWindowController popupWindowController;

    void Awake()
    {
        image = GetComponent<Image>();
        // The image starts fully transparent so that the first Show fades in from nothing.
        image.color = new Color(0, 0, 0, 0);
        popupWindowController = GetComponent<PopupWindowController>();
    }

    public void Toggle()
    {
        if (!isTweening)
        {
            if (gameObject.activeSelf)
                Hide();
            else
                Show();
        }
    }

    public void Show()
    {
        if (!isTweening)
        {
            isTweening = true;
            // The object is activated first so the overlay is visible during the fade and the
            // pulse's activeSelf checks pass.
            gameObject.SetActive(true);

            // The arrows are reset to scale 1 so the pulse starts from its low end, even if an
            // earlier Hide left them partway through a tween.
            leftArrow.transform.localScale = Vector3.one;
            rightArrow.transform.localScale = Vector3.one;

            // Only the fade's completion clears isTweening, and the arrow pulse keeps running
            // without holding that flag.
            image.DOColor(new Color(0, 0, 0, 0.4f), 1.0f).OnComplete(() => {
                isTweening = false;
            });
            popupWindowController.ShowAll();

            ScaleUp();
        }
    }

    public void Hide()
    {

        if (!isTweening)
        {
            isTweening = true;
           

            image.DOColor(new Color(0, 0, 0, 0), 1.0f).OnComplete(() => {
                // Deactivation waits for the fade-out so the backdrop visibly fades. Deactivating
                // also ends the pulse at its next step.
                gameObject.SetActive(false);
                isTweening = false;
            });
            popupWindowController.HideAll();

        }
    }

    void ScaleUp()
    {
        rightArrow.transform.DOScale(1.2f, 0.8f).SetEase(Ease.InOutSine);
        // Only the left arrow's tween chains onward. Both arrows share the same duration and ease,
        // so the right arrow stays in step.
        leftArrow.transform.DOScale(1.2f, 0.8f).OnComplete(()=> {
            // The ping-pong stops once the object is inactive, which Hide sets after its fade.
            if (gameObject.activeSelf)
            {
                ScaleDown();
            }
        }).SetEase(Ease.InOutSine);
       
    }

    void ScaleDown()
    {
        rightArrow.transform.DOScale(1f, 0.8f).SetEase(Ease.InOutSine);
        leftArrow.transform.DOScale(1f, 0.8f).OnComplete(() => {
            if (gameObject.activeSelf)
            {
                ScaleUp();
            }
        }).SetEase(Ease.InOutSine);
    }

    IEnumerator BounceCoroutine()
    {
        float currentScale = 1.0f;
        bool growing = true;
        while (true)
        {
            if (growing)
            {
                if (currentScale < 1.2f)
                    currentScale += bounceSpeed;
                else
                    growing = false;
                
            }
            else
            {
                if (currentScale > 1.0f)
                    currentScale -= bounceSpeed;
                else
                    growing = true;
            }

            leftArrow.transform.localScale = (Vector3.one * currentScale);
            rightArrow.transform.localScale = (Vector3.one * currentScale);
            yield return null;
        }
    }
}
