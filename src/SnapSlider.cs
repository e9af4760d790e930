/*
 * Implements a looping slider that snaps to whole values. OnDrag moves the float value, OnEndDrag
 * picks an integer target, and FixedUpdate eases toward it. Update wraps value past either end,
 * and OnGUI positions the handle from value each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SnapSlider : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public float minValue = 0;
    public float maxValue;
    public float value = 0;
    public float lerpSpeed = 30;
    /// <summary>
    /// Never assigned, so it stays false and every orientation check takes the vertical branch.
    /// </summary>
    private bool horizontal;
    public RectTransform handle;
    public RectTransform handleSlideArea;

    public float fastSwipeThresholdTime;
    public float fastSwipeThresholdDistance;

    public delegate void StartedLerpingToIntegerHandler(float lerpTarget);
    public event StartedLerpingToIntegerHandler StartedLerpingToInteger;


    private bool isLerpingToInteger;
    private float lerpTarget;

    /// <summary>
    /// Setting true raises StartedLerpingToInteger with lerpTarget, so lerpTarget must be set
    /// before it.
    /// </summary>
    private bool IsLerpingToInteger
    {
        get
        {
            return isLerpingToInteger;
        }
        set
        {
            isLerpingToInteger = value;

            if (value && StartedLerpingToInteger != null)
                StartedLerpingToInteger(lerpTarget);
        }
    }

    /// <summary>
    /// Ignored during a snap. Going between the ends passes through the wrap zone: maxValue asking
    /// for minValue targets maxValue + 1, which Update then folds to minValue.
    /// </summary>
    public void LerpToValue(int value)
    {
        if (!IsLerpingToInteger)
        {
            if (this.value == maxValue && value == minValue)
                lerpTarget = maxValue + 1;
            else if (this.value == minValue && value == maxValue)
                lerpTarget = minValue - 1;
            else
                lerpTarget = value;

            IsLerpingToInteger = true;
        }

    }

    void FixedUpdate()
    {
        if (IsLerpingToInteger)
        {
            // Each step covers a fixed share of the remaining gap: with a 0.02 s step, 30 * 0.02
            // closes 60%.
            value = Mathf.Lerp(value, lerpTarget, lerpSpeed * Time.fixedDeltaTime);

            if (Mathf.Abs(value - lerpTarget) < 0.01)
            {
                value = lerpTarget;
                IsLerpingToInteger = false;
            }
        }
    }

    void OnGUI()
    {
        float sliderLength;
        if (horizontal)
            sliderLength = handleSlideArea.rect.width;
        else
            sliderLength = handleSlideArea.rect.height;

        float handleLocalPos;

        // Values near maxValue + 1 are drawn before the start. For example, with maxValue 4 and
        // value 4.8, the position is (4.8 - 5) * length / 4.
        if (value > maxValue + 0.5f)
            //Last transition to loop - between max and first value
            handleLocalPos = (value - maxValue - 1) * sliderLength / maxValue;
        else
            handleLocalPos = (value) * sliderLength / maxValue;

        if (horizontal)
            handle.anchoredPosition = new Vector2(handleLocalPos, handle.anchoredPosition.y);
        else
            handle.anchoredPosition = new Vector2(handle.anchoredPosition.x, -handleLocalPos);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Dragging across the whole slide area changes value by 1.
        value += ((horizontal) ? eventData.delta.x / handleSlideArea.rect.width : -eventData.delta.y / handleSlideArea.rect.height);
    }

    void Update()
    {
        // Resetting lerpTarget makes a running snap stop at minValue.
        if (value >= maxValue + 1)
        {
            value = minValue;
            lerpTarget = minValue;
        }

        // Jumps into the wrap zone and retargets the snap so value eases down onto maxValue.
        if (value < minValue)
        {
            value = maxValue + 0.99f; //forever loop - from left to right
            lerpTarget = maxValue;
        }
    }

    float dragStartedTimestamp;
    Vector2 dragStartedLocation;

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragStartedLocation = eventData.position;
        dragStartedTimestamp = Time.unscaledTime;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsLerpingToInteger)
        {

            float distance;
            if (horizontal)
            {
                distance = eventData.position.x - dragStartedLocation.x;
                distance /= handleSlideArea.rect.width;
            }
            else
            {
                distance = -(eventData.position.y - dragStartedLocation.y);
                distance /= handleSlideArea.rect.height;
            }

            // A quick, long move snaps one step in its direction: 2.3 goes to 3 forward, or to 2
            // backward.
            if (Time.unscaledTime - dragStartedTimestamp < fastSwipeThresholdTime &&
                Mathf.Abs(distance) > fastSwipeThresholdDistance)
            {
                // Swipe
                if (distance > 0)
                    lerpTarget = (int)(value + 1);
                else
                    lerpTarget = (int)(value);
            }
            else
            {
                // Drag with wait
                lerpTarget = (int)(value + 0.5f);
            }

            IsLerpingToInteger = true;
        }

    }

}
