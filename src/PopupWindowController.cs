/*
 * HideAll tells each child PopupWindow to slide away, then checks every frame whether each one has
 * gone inactive before raising AllHidden with this object.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows and hides together the popups among this object's children. AllHidden fires once every
/// one of them has finished hiding.
/// </summary>
public class PopupWindowController : MonoBehaviour
{
    public event Action<GameObject> AllHidden;

    PopupWindow[] Parts
    {
        // Inactive children are included so ShowAll can reach hidden popups, and a PopupWindow on
        // this object itself is left out.
        get { return GetComponentsInChildren<PopupWindow>(true).Where(p => p.gameObject != gameObject).ToArray(); }
    }

    public void ShowAll()
    {
        foreach (PopupWindow part in Parts)
        {
            part.Show();
        }
    }

    public void HideAll()
    {
        PopupWindow[] parts = Parts;
        foreach (PopupWindow part in parts)
        {
            part.Hide();
        }
        // An inactive controller cannot start a coroutine, so AllHidden fires at once without
        // waiting.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(WaitUntilHidden(parts));
        }
        else if (AllHidden != null)
        {
            AllHidden(gameObject);
        }
    }

    IEnumerator WaitUntilHidden(PopupWindow[] parts)
    {
        // Destroyed popups count as hidden.
        yield return new WaitWhile(() => parts.Any(p => p != null && p.gameObject.activeSelf));
        if (AllHidden != null)
        {
            AllHidden(gameObject);
        }
    }
}
