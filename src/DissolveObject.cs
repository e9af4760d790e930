using DG.Tweening;
using UnityEngine;

/// <summary>
/// Swaps in the dissolve material, runs its "_DissolveAmount" from 0 to 1, then removes the object.
/// </summary>
public class DissolveObject : MonoBehaviour
{
    public Material MaterialToSwitch;
    public MeshRenderer meshRenderer;
    public float duration = 1.5f;

    float amount;

    void Start()
    {
        meshRenderer.material = MaterialToSwitch;
        var material = meshRenderer.material;
        DOTween.To(() => amount, x => { amount = x; material.SetFloat("_DissolveAmount", x); }, 1f, duration)
            .OnComplete(() => Destroy(gameObject));
    }
}
