/*
 * Animates a LayoutElement's preferred width between a small and a big value over timeToGrow
 * seconds. Growing or shrinking stops any running change first, and SetSizeToBig jumps straight to
 * the big width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NavigationButton : MonoBehaviour
{
    [HideInInspector]
    LayoutElement layoutElement;

    public float timeToGrow = 0.2f;
    public float preferredBigWidth = 150;
    public float preferredSmallWidth = 50;

    // Start is called before the first frame update
    void Start()
    {
        InitializeComponentVariables();
    }

    void InitializeComponentVariables()
    {
        layoutElement = GetComponent<LayoutElement>();
    }

    public void StartGrowing()
    {
        // One size change runs at a time; a new one takes over from where the last stopped.
        StopAllCoroutines();
        StartCoroutine(ChangeSize(preferredBigWidth));
    }

    public void StartShrinking()
    {
        StopAllCoroutines();
        StartCoroutine(ChangeSize(preferredSmallWidth));
    }

    public void SetSizeToBig()
    {
        if (layoutElement == null)
        {
            InitializeComponentVariables();
        }
        layoutElement.preferredWidth = preferredBigWidth;
    }

    IEnumerator ChangeSize(float targetSize)
    {
        // Fetched here too, because a change may start before Start has run.
        if (layoutElement == null)
        {
            InitializeComponentVariables();
        }

        float startTime = Time.time;
        float startWidth = layoutElement.preferredWidth;

        // Mathf.Lerp clamps its ratio to 1, so after timeToGrow the width equals the target
        // exactly and the loop ends; with 0.2 and 0.1 s elapsed it is halfway.
        while (layoutElement.preferredWidth != targetSize)
        {
            float step = (Time.time - startTime) / timeToGrow;
            layoutElement.preferredWidth = Mathf.Lerp(startWidth, targetSize, step);
            yield return new WaitForEndOfFrame();
        }
    }

}
