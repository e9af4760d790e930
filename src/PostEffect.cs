/*
 * Image effect on the camera output. When edge detection is on, the frame goes through
 * EdgeDetectionMaterial only. Otherwise a nonzero intensity is passed as _Amount to a material
 * built from shader, and zero copies the frame unchanged. Begin sets an intensity that decays each
 * frame back to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the effect also run outside Play mode, including Awake and OnRenderImage.
/// </summary>
[ExecuteInEditMode]
public class PostEffect : MonoBehaviour
{
    [Range(-1f, 1f)]
    public float intensity;
    public Shader shader;
    public Shader EdgeDetectionShader;
    private Material material;
    public Material EdgeDetectionMaterial;

    public bool EdgeDetectionActive = true;

    void Awake()
    {
        material = new Material(shader);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {

        if (EdgeDetectionActive)
        {
            Graphics.Blit(source, destination, EdgeDetectionMaterial);

            return;
        }

        if (intensity == 0)
        {
            Graphics.Blit(source, destination);

            return;
        }

        material.SetFloat("_Amount", intensity);

        Graphics.Blit(source, destination, material);
    }

    IEnumerator PostEffectCR(float value)
    {
        intensity = value;
        // Once the value drops below zero, it is forced to exactly 0 so that OnRenderImage takes
        // the plain-copy path.
        while (intensity >= 0)
        {
            yield return null;
            intensity -= 0.0002f;
        }
        intensity = 0;
    }

    public void Begin(float value)
    {
        // Example: Begin(900) starts at 0.5 and loses 0.0002 per frame, so it reaches zero after
        // about 2500 frames.
        StartCoroutine(PostEffectCR(value / 1800));
    }
}
