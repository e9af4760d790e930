using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is responsible for hiding UI elements.
/// It's used to hide all UI children of a particular element.
/// </summary>
public class ElementHider : MonoBehaviour
{
    public bool startHidden;

    private List<HidingUIElement> hidingElements;
    private bool allHidden;

    private void Start()
    {
        // Collected once; children added later, or inactive at Start, are never managed. HideAll,
        // ShowAll and the toggle must not run before Start.
        hidingElements = new List<HidingUIElement>(GetComponentsInChildren<HidingUIElement>());
        if (startHidden)
        {
            HideAll();
        }
    }

    /// <summary>
    /// Toggles the visibility of all children of this element.
    /// </summary>
    public void ToggleVisibilityAll()
    {
        // Goes by the last call made here, not by the children's actual state.
        if (allHidden)
        {
            ShowAll();
        }
        else
        {
            HideAll();
        }
    }

    /// <summary>
    /// Hides all children of this element.
    /// </summary>
    public void HideAll()
    {
        foreach (HidingUIElement child in hidingElements)
        {
            child.Hide();
        }
        allHidden = true;
    }

    /// <summary>
    /// Shows all children of this element.
    /// </summary>
    public void ShowAll()
    {
        foreach (HidingUIElement child in hidingElements)
        {
            child.Show();
        }
        allHidden = false;
    }
}
