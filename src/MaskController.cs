/*
 * Animates a mask shader's _ScaleX and _ScaleY, growing from 0 toward 3 when enabled and shrinking
 * to 0 before deactivating on Disable. It does this only when the parent's PhotonView is owned by
 * this client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaskController : MonoBehaviour
{
    Material maskMaterial;
    Coroutine maskShapeChange = null;

    private void Awake()
    {
        maskMaterial = transform.GetComponent<Renderer>().material;
    }

    private void OnEnable()
    {
        SetMask(true);
    }

    public void Disable()
    {
        SetMask(false);
    }

    void SetMask(bool enabled)
    {
        if (!transform.parent.GetComponent<PhotonView>().isMine)
        {
            return;
        }

        // While one change runs, a new request is dropped, not queued.
        if (maskShapeChange != null)
        {
            return;
        }
        maskShapeChange = StartCoroutine(SetMaskCR(enabled));
    }

    IEnumerator SetMaskCR(bool enabled)
    {
        float currentScaleValue = 0;
        if (enabled == true)
        {
            // Rises by 0.2 each frame, so growing takes about fifteen frames.
            while (currentScaleValue <= 3)
            {
                SetMaskMaterialScale(currentScaleValue);
                currentScaleValue += 0.2f;
                yield return null;
            }
        }
        else
        {
            // Shrinking starts from the current scale, not from 3.
            currentScaleValue = maskMaterial.GetFloat("_ScaleX");
            while (currentScaleValue >= 0)
            {
                SetMaskMaterialScale(currentScaleValue);
                currentScaleValue -= 0.2f;
                yield return null;
            }
            this.gameObject.SetActive(false);
        }
        maskShapeChange = null;
    }

    void SetMaskMaterialScale(float value)
    {
        maskMaterial.SetFloat("_ScaleX", value);
        maskMaterial.SetFloat("_ScaleY", value);
    }
}
