// Stand-in for Unity UI's controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup, Slider, InputField, ScrollRect, LayoutElement.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Holds only the pressed and disabled sprites; Unity's SpriteState also has highlighted and
    /// selected sprites.
    /// </summary>
    [Serializable]
    public struct SpriteState
    {
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler, IConsoleDescribed
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] SpriteState m_SpriteState;
        public Transition transition = Transition.ColorTint;
        [NonSerialized] bool pointerDown, pointerInside, hasSelection;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && hasSelection) EventSystem.current.SetSelectedGameObject(null);
                UpdateState();
            }
        }
        public Graphic targetGraphic { get => m_TargetGraphic; set { m_TargetGraphic = value; UpdateState(); } }
        public Image image { get => m_TargetGraphic as Image; set => targetGraphic = value; }
        public SpriteState spriteState { get => m_SpriteState; set { m_SpriteState = value; UpdateState(); } }

        /// <summary>
        /// Reads the flag alone, unlike Unity, whose IsInteractable also gives false when a parent
        /// CanvasGroup turns interaction off.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        protected override void OnEnable() => UpdateState();
        protected override void OnDisable() { pointerDown = pointerInside = false; UpdateState(); }

        /// <summary>A sprite-swap control shows its pressed or disabled sprite, as the engine's state transition does.</summary>
        void UpdateState()
        {
            // Only a sprite swap shows here: a color tint or animation transition changes nothing,
            // unlike Unity, which cross-fades the target graphic's color or sets animator
            // triggers, and no highlighted or selected sprite is ever shown.
            if (transition != Transition.SpriteSwap || image == null) return;
            image.overrideSprite = !isActiveAndEnabled ? null : !IsInteractable() ? m_SpriteState.disabledSprite
                : pointerDown && pointerInside ? m_SpriteState.pressedSprite : null;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (!es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            pointerDown = true;
            UpdateState();
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            pointerDown = false;
            UpdateState();
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; UpdateState(); }
        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; UpdateState(); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }

        internal virtual string Describe() => null;
        string IConsoleDescribed.Describe() => Describe();
        internal string Interactable => IsInteractable() ? "" : ", not interactable";
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        internal override string Describe() => "[button" + Interactable + "]";
    }

    /// <summary>
    /// Has no check graphic, unlike Unity's Toggle, which fades its graphic in and out with isOn.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value); }
        public ToggleGroup group { get => m_Group; set => SetGroup(value, true); }

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }

        void SetGroup(ToggleGroup newGroup, bool setMember)
        {
            ToggleGroup old = m_Group;
            if (m_Group != null) m_Group.toggles.Remove(this);
            if (setMember) m_Group = newGroup;
            if (newGroup != null && IsActive() && !newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
            if (newGroup != null && newGroup != old && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        protected override void OnEnable() { base.OnEnable(); SetGroup(m_Group, false); }
        protected override void OnDisable() { SetGroup(null, false); base.OnDisable(); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        internal override string Describe() => "[toggle " + (m_IsOn ? "on" : "off") + Interactable + "]";
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();

        /// <summary>
        /// There is no check that the toggle is in the group, unlike Unity, whose NotifyToggleOn
        /// throws an ArgumentException for a toggle that is not.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
        public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
    }

    /// <summary>
    /// Takes no pointer drags and has no fill or handle rects, unlike Unity's Slider, which moves
    /// its handle with the pointer and redraws its fill and handle to match the value.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        internal override string Describe() => "[slider " + Graphic.Format(value) + "]";
    }

    /// <summary>A text field (the UI's and TextMeshPro's): setting text (cut to characterLimit, 0 for none) raises
    /// onValueChanged; ending the edit raises onEndEdit.</summary>
    public abstract class InputFieldBase<TText> : Selectable, IPointerClickHandler where TText : Graphic
    {
        [SerializeField] string m_Text = "";
        public int characterLimit;
        public TText textComponent;
        public Graphic placeholder;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        [NonSerialized] bool focused;

        public bool isFocused => focused;
        public string text
        {
            get => m_Text;
            set
            {
                string v = (value ?? "").Replace("\0", "");
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                UpdateLabel();
                onValueChanged.Invoke(v);
            }
        }

        protected abstract void ShowText(string value);

        void UpdateLabel()
        {
            if (textComponent != null) ShowText(m_Text);
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { focused = false; base.OnDisable(); }

        /// <summary>Focuses the field for typing (and selects it), when it is active and interactable.</summary>
        public void ActivateInputField()
        {
            // Focuses at once and needs no text component, unlike Unity's InputField, which
            // returns when its text component or font is missing and focuses only at its next
            // LateUpdate.
            if (focused || !IsActive() || !IsInteractable()) return;
            focused = true;
            EventSystem es = EventSystem.current;
            if (es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
        }

        /// <summary>Ends the edit: the field loses focus and onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            UpdateLabel();
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        internal override string Describe() => "[input \"" + m_Text + "\"" + Interactable + "]";
    }

    public class InputField : InputFieldBase<Text>
    {
        protected override void ShowText(string value) => textComponent.text = value;
    }

    /// <summary>
    /// Has no inertia, elasticity, scroll wheel or scrollbars, unlike Unity's ScrollRect, which
    /// takes wheel input, keeps moving after a drag and drives linked scrollbars.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [NonSerialized] Vector2 startCursor, startContent, prevNormalized = new Vector2(-1, -1);
        [NonSerialized] bool dragging;

        RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        /// <summary>The content's extent in the view's space, grown around its pivot to at least the view's size.</summary>
        void ContentBounds(out Vector2 min, out Vector2 max)
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            Rect view = viewRect.rect;
            for (int axis = 0; axis < 2; axis++)
            {
                foreach (Vector3 c in corners)
                {
                    float p = viewRect.InverseTransformPoint(c)[axis];
                    min[axis] = Math.Min(min[axis], p);
                    max[axis] = Math.Max(max[axis], p);
                }
                float grow = view.size[axis] - (max[axis] - min[axis]);
                if (grow > 0) { min[axis] -= grow * content.pivot[axis]; max[axis] += grow * (1 - content.pivot[axis]); }
            }
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            ContentBounds(out Vector2 min, out Vector2 max);
            Rect view = viewRect.rect;
            float hidden = max[axis] - min[axis] - view.size[axis];
            if (hidden <= 1e-3f) return view.min[axis] > min[axis] + 1e-3f ? 1f : 0f;
            return (view.min[axis] - min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            ContentBounds(out Vector2 min, out Vector2 max);
            Rect view = viewRect.rect;
            float offset = view.min[axis] - value * (max[axis] - min[axis] - view.size[axis]) - min[axis];
            Vector3 p = content.localPosition;
            p[axis] += offset;
            content.localPosition = p;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out startCursor);
            startContent = content.anchoredPosition;
            dragging = true;
        }

        /// <summary>Moves the content with the pointer, kept within the view (where the engine's elastic scroll comes to rest).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 cursor)) return;
            Vector2 pos = startContent + cursor - startCursor, old = content.anchoredPosition;
            if (!horizontal) pos.x = old.x;
            if (!vertical) pos.y = old.y;
            content.anchoredPosition = pos;
            ContentBounds(out Vector2 min, out Vector2 max);
            Rect view = viewRect.rect;
            for (int axis = 0; axis < 2; axis++)
            {
                if (min[axis] > view.min[axis]) pos[axis] += view.min[axis] - min[axis];
                else if (max[axis] < view.max[axis]) pos[axis] += view.max[axis] - max[axis];
            }
            content.anchoredPosition = pos;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            Vector2 n = normalizedPosition;
            if (n == prevNormalized) return;
            prevNormalized = n;
            onValueChanged.Invoke(n);
        }
    }

    /// <summary>
    /// Keeps only the preferred sizes; Unity's LayoutElement also has min and flexible sizes,
    /// layoutPriority and ignoreLayout.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1f, preferredHeight = -1f;
    }
}
