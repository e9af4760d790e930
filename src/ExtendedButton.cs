/*
 * Gives a Button a pressed look by moving its first child to anchored y 0 while the pointer holds
 * it, then back to its resting y on release. The resting y is read once in Start, so the child
 * must sit at its rest height then. isPointerDown tracks a held press, so dragging off lifts the
 * child and dragging back lowers it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExtendedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Button button;
    private float textStartingYPos;
    /// <summary>
    /// Set only by presses made while the button is interactable, so hovering without a press never
    /// moves the child.
    /// </summary>
    private bool isPointerDown;
    private bool isMovedDown;

    private void Start()
    {
        button = GetComponent<Button>();
        textStartingYPos = transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (button.interactable)
        {
            MoveButtonDown();
            isPointerDown = true;
            isMovedDown = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (button.interactable)
        {
            MoveButtonUp();
            isPointerDown = false;
            isMovedDown = false;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isPointerDown)
        {
            MoveButtonDown();
            isMovedDown = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isPointerDown)
        {
            MoveButtonUp();
            isMovedDown = false;
        }
    }

    private void MoveButtonDown()
    {
        // Skips the write when already down, so repeated enter events do not move it again.
        if (!isMovedDown)
        {
            transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                new Vector2(
                    transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x,
                    0);
        }
    }

    private void MoveButtonUp()
    {
        if (isMovedDown)
        {
            transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                new Vector2(
                    transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x,
                    textStartingYPos);
        }
    }
}
