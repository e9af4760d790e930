/*
 * Shows a cooldown: Begin activates the object and drains the image fill from 1 to 0 over
 * cooldownTime in unscaled time, then fires the end callback and hides the object. Interrupt stops
 * it with neither.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CooldownIndicator : MonoBehaviour
{
    public float cooldownTime = 0f;

    private Image cooldownImage;

    private float startTime;

    public UnityAction onCooldownStarted = null;
    public UnityAction onCooldownEnded = null;

    public void Begin()
    {
        gameObject.SetActive(true);
        StartCoroutine(ProcessCooldown());
    }

    public void Interrupt()
    {
        StopAllCoroutines();
    }

    private void Awake()
    {
        cooldownImage = GetComponent<Image>();
    }

    private IEnumerator ProcessCooldown()
    {
        startTime = Time.unscaledTime;

        onCooldownStarted?.Invoke();
        while (startTime + cooldownTime > Time.unscaledTime)
        {
            // With cooldownTime 4 and one second elapsed, fill is 0.75; a cooldownTime of 0 skips
            // the loop.
            cooldownImage.fillAmount = 1 - ((Time.unscaledTime - startTime) / cooldownTime);
            yield return null;
        }

        cooldownImage.fillAmount = 0f;
        onCooldownEnded?.Invoke();

        gameObject.SetActive(false);
    }
}
