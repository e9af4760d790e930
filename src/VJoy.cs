using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VJoy : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {

    // JoyType.Continous -> moving joy that will output constant values until the finger is up
    // JoyTuype.Trigger -> moving joy that will output only if a person drags between clicking and releasing
    public enum JoyType { Trigger, Continous }
    public JoyType type = JoyType.Trigger;
    
    public float LerpSpeed = 15;

    public bool InUse = false;

    // Input
    Vector3 _Input;
    public Vector3 Input
    {
        get
        { 
            return _Input; 
        }
        set 
        {
            _Input = value;
        }
    }

    // Others
    Image VJoyImage;
    Image VJoyContainerImage;

    void Awake()
    {
        VJoyContainerImage = GetComponent<Image>();

        // Initialize the VJoyImage once and just use it afterwards.
        VJoyImage = transform.GetChild(0).GetComponent<Image>();

        // Initialize Input
        Input = Vector3.zero;
    }

    /// <summary>
    /// When released, the knob eases back to centre. Input is not changed here, so a Trigger
    /// joystick keeps its last value.
    /// </summary>
    void Update()
    {
        if (!InUse)
        {
            VJoyImage.rectTransform.anchoredPosition = Vector3.Lerp(VJoyImage.rectTransform.anchoredPosition, Vector3.zero, Time.deltaTime * LerpSpeed);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        InUse = true;
        // Handled as a drag too, so a tap alone already sets Input.
        OnDrag(eventData);

    }

    public void OnDrag(PointerEventData eventData)
    {
        Input = GetVirtualInput(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        InUse = false;
        // Only Continous resets on release; Trigger keeps the last dragged direction.
        if (type == JoyType.Continous)
        {
            Input = Vector3.zero;
        }
    }

    Vector3 GetVirtualInput(PointerEventData eventData)
    {
        Vector2 virtualInput = Vector2.zero;

        // Get Point Position
        RectTransformUtility.ScreenPointToLocalPointInRectangle(VJoyContainerImage.rectTransform, eventData.position, eventData.pressEventCamera, out virtualInput);

        // Normalize input
        virtualInput.x = virtualInput.x / VJoyContainerImage.rectTransform.sizeDelta.x;
        virtualInput.y = virtualInput.y / VJoyContainerImage.rectTransform.sizeDelta.y;

        // Edit normalized input to prevent making the virtual joystick dragging from outside of the container
        float horizontalExtra = VJoyContainerImage.rectTransform.pivot.x == 1 ? virtualInput.x * 2 + 1 : virtualInput.x * 2 - 1;
        float verticalExtra = VJoyContainerImage.rectTransform.pivot.y == 1 ? virtualInput.y * 2 + 1 : virtualInput.y * 2 - 1;

         // The knob drawn below moves at most a third of the container size from centre.
         Vector3  v3VirtualInput = new Vector3(horizontalExtra, verticalExtra, 0);

        // Clamp the virtual input to bounds of the vJoy container image rect
        v3VirtualInput = (v3VirtualInput.magnitude > 1) ? v3VirtualInput.normalized : v3VirtualInput;
        // Set new input to the VJoyImage
        VJoyImage.rectTransform.anchoredPosition = new Vector3(v3VirtualInput.x * (VJoyContainerImage.rectTransform.sizeDelta.x / 3), v3VirtualInput.y * VJoyContainerImage.rectTransform.sizeDelta.y / 3);

        // Screen y becomes z, so callers get a direction on the XZ ground plane.
        return new Vector3(v3VirtualInput.x, 0, v3VirtualInput.y);


    }
}
