using System.Linq;
using UnityEngine;

/// <summary>
/// Tells how visible the HidingUIElements under this object are, from 0 (all hidden) to 1.
/// </summary>
public class HidingElementsController : MonoBehaviour
{
    public float visibilityRatio
    {
        get
        {
            HidingUIElement[] elements = GetComponentsInChildren<HidingUIElement>(true);
            return elements.Length == 0 ? 1f : elements.Average(e => e.Visibility);
        }
    }
}
