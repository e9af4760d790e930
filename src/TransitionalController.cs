/*
 * Fades an image in to opaque and out to transparent over fadeTime seconds, running a caller's
 * action when each fade ends. Only one fade runs at a time: Show and Hide stop the coroutine kept
 * in fading before starting another, and each fade continues from the current alpha. OnEnable
 * resets alpha to 0, so fading in after deactivation starts from transparent. FadeOut deactivates
 * the object before running its action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This class manages the transitional. 
/// </summary>
public class TransitionalController : MonoBehaviour
{
    public Image fadeImage;
    public float fadeTime;

    private UnityAction onFadeInFinish;
    private UnityAction onFadeOutFinish;

    private IEnumerator fading;

    void OnEnable()
    {
        Color c = fadeImage.color;
        c.a = 0;
        fadeImage.color = c;
    }

    public void Show(UnityAction onFadeInFinish)
    {
        gameObject.SetActive(true);
        this.onFadeInFinish = onFadeInFinish;
        if (fading != null)
        {
            StopCoroutine(fading);
        }
        fading = FadeIn(fadeTime);
        StartCoroutine(fading);
    }

    public void Hide(UnityAction onFadeOutFinish)
    {
        // When inactive nothing happens, so onFadeOutFinish is not called.
        if (gameObject.activeInHierarchy)
        {
            if (fading != null)
            {
                StopCoroutine(fading);
            }
            this.onFadeOutFinish = onFadeOutFinish;
            fading = FadeOut(fadeTime);
            StartCoroutine(fading);
        }
    }
    
    private IEnumerator FadeIn(float fadeTime)
    {
        AudioManager.Instance.Play("Transition", 1);
        float startTime = Time.time;
        float startAlpha = fadeImage.color.a;
        // Duration scales with the distance left: with fadeTime 1 and alpha 0.4 after an
        // interrupted fade-out, this fade takes 0.6 seconds.
        float scaledFadeTime = fadeTime * (1 - startAlpha);
        do
        {
            yield return null;
            float step = ((Time.time - startTime) / scaledFadeTime);
            Color fadeColor = fadeImage.color;
            // Mathf.Lerp clamps step to 0..1, so a late final frame lands exactly on 1.
            fadeColor.a = Mathf.Lerp(startAlpha, 1, step);
            fadeImage.color = fadeColor;
        }
        while (startTime + scaledFadeTime > Time.time);

        if (onFadeInFinish != null)
        {
            onFadeInFinish();
        }
    }

    private IEnumerator FadeOut(float fadeTime)
    {
        float startTime = Time.time;
        float startAlpha = fadeImage.color.a;
        float scaledFadeTime = fadeTime * startAlpha;
        do
        {
            yield return null;
            float step = ((Time.time - startTime) / scaledFadeTime);
            Color fadeColor = fadeImage.color;
            fadeColor.a = Mathf.Lerp(startAlpha, 0, step);
            fadeImage.color = fadeColor;
        }
        while (startTime + scaledFadeTime > Time.time);

        gameObject.SetActive(false);

        if (onFadeOutFinish != null)
        {
            onFadeOutFinish();
        }
    }
}
