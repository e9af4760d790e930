/*
 * Tracks the pointer hovering over a side button and drives a vertical fill bar on its first
 * child. Pointer enter and exit set isPressed and fire OnButtonPressed or OnButtonReleased, and
 * disabling counts as an exit. StartFilling runs a single coroutine that grows or drains the bar
 * at a speed callers can raise while it runs. The coroutine calls back once the bar is full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SideButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public bool isPressed { get; private set; }
    public bool WasClickedMoreThanOnce {
        get { return _WasClickedMoreThanOnce; }
        private set { _WasClickedMoreThanOnce = value; }
    }
    private bool _WasClickedMoreThanOnce = false;

    public bool isNextTargetButton;

    private GUIManager GUIMngr;


    public UnityEngine.Events.UnityEvent OnButtonPressed;
    public UnityEngine.Events.UnityEvent OnButtonReleased;

    private RectTransform filler; // fillerPhase rect

    public float currentScaleSpeed = 0.0f;
    public bool isFilling = false;

    // Use this for initialization
    void Awake() {
        GUIMngr = FindObjectOfType<GUIManager>();

        // get fillerPhase child RectTransform
        filler = transform.GetChild(0).GetComponent<RectTransform>();
        currentScaleSpeed = 0.0f;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        isPressed = true;
        OnButtonPressed.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData) {
        isPressed = false;
        OnButtonReleased.Invoke();
    }

    public void Reset() {
        if (filler != null) {
            // A y scale of 0 empties the bar, while x and z stay at 1.
            filler.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        }
    }

    private void OnDisable() {
        isPressed = false;
        OnButtonReleased.Invoke();
        // Disabling stops the fill coroutine, so the next StartFilling starts a fresh one.
        isFilling = false;
        currentScaleSpeed = 0.0f;
    }

    public void StartFilling(float initialSpeed, UnityEngine.Events.UnityAction onFullyFilled) {
        if (!isFilling) {
            isFilling = true;
            currentScaleSpeed = initialSpeed;
            StartCoroutine(ScaleFiller(onFullyFilled));
        } else {
            // While a fill is running, later calls only add to its speed and their callbacks are
            // dropped, so the first call's callback is the one used.
            currentScaleSpeed += initialSpeed;
        }
    }

    // fillerin yukseligini o an ki hizi kadar artiriyor
    private IEnumerator ScaleFiller(UnityEngine.Events.UnityAction onFullyFilled) {
        // The do-while always takes at least one step, so a bar resting at 0 can start. The loop
        // stops once the clamped scale reaches 0 or 1. For example, a speed of 0.5 starting from 0
        // reaches 1 after about two seconds.
        do {
            float newScale = filler.localScale.y + currentScaleSpeed * Time.deltaTime;
            newScale = Mathf.Clamp01(newScale);
            filler.localScale = new Vector3(1.0f, newScale, 1.0f);
            yield return null;
        } while (filler.localScale.y > 0.0f && filler.localScale.y < 1.0f);

        // A bar that drains to 0 ends without invoking the callback.
        if (filler.localScale.y >= 1.0f && onFullyFilled != null) {
            onFullyFilled();
        }

        // Clearing these flags lets the next StartFilling start a new coroutine.
        isFilling = false;
        currentScaleSpeed = 0.0f;
    }
}
