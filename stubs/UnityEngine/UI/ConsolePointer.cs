// Stand-in for the engine's pointer input module: the console's click, drag and type reach the UI handlers and OnMouse messages as a touch would.
using System;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineConsole
    {
        /// <summary>Where the object is on the screen: its rect's centre through its canvas, or its position through the main camera.</summary>
        static Vector2 ScreenPoint(GameObject go, out Camera cam)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (canvas != null && go.transform is RectTransform rt)
            {
                cam = canvas.rootCanvas.EventCamera;
                return RectTransformUtility.WorldToScreenPoint(cam, rt.TransformPoint(rt.rect.center));
            }
            cam = Camera.main;
            return RectTransformUtility.WorldToScreenPoint(cam, go.transform.position);
        }

        /// <summary>Touches the object: enter and down (up the hierarchy), OnMouseDown, then a frame with the button held.</summary>
        static PointerEventData Press(GameObject go)
        {
            EventSystem es = EventSystem.current;
            Vector2 pos = ScreenPoint(go, out Camera cam);
            // The target is passed in directly with no raycast, so objects drawn on top do not
            // block it; Unity's input module picks the target by raycasting at the pointer
            // position.
            var data = new PointerEventData(es) { position = pos, pressPosition = pos, pressEventCamera = cam, pointerEnter = go, eligibleForClick = true, clickCount = 1 };
            Input.mousePosition = pos;
            for (Transform t = go.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            Input.Press(KeyCode.Mouse0);
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            // Unlike Unity's input module, this stub sends no initialize-potential-drag event on
            // press.
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            // This is sent even if the object has no collider; Unity sends OnMouseDown only to a
            // collider that a ray under the mouse hits.
            go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
            return data;
        }

        /// <summary>Lifts the touch: up, click (when asked and still on the pressed handler), end of drag, OnMouseUp, exit, then a frame.</summary>
        static void Release(GameObject go, PointerEventData data, bool click)
        {
            Input.mousePosition = data.position;
            Input.Release(KeyCode.Mouse0);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (click && data.eligibleForClick && data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go))
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.pointerPress = data.pointerDrag = null;
            data.dragging = false;
            go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            if (click) go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
            for (Transform t = go.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            data.pointerEnter = null;
            Engine.Frame();
        }

        static partial void ClickObject(GameObject go) => Release(go, Press(go), true);

        static partial void DragObject(GameObject go, Vector2 delta, float seconds)
        {
            PointerEventData data = Press(go);
            int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
            Vector2 step = delta / frames;
            for (int i = 0; i < frames; i++)
            {
                data.position += step;
                data.delta = step;
                Input.mousePosition = data.position;
                // The drag begins on the first step, however small the movement; Unity's module
                // waits until the pointer has moved past its drag threshold.
                if (!data.dragging && data.pointerDrag != null)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                    if (data.pointerPress != data.pointerDrag)
                    {
                        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                        data.eligibleForClick = false;
                        data.pointerPress = null;
                    }
                }
                if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                Engine.Frame();
            }
            data.delta = Vector2.zero;
            Release(go, data, false);
        }

        /// <summary>Types into the input field on the object (an InputField or any field with text, onValueChanged and onEndEdit, found by name):
        /// focus, the new text (value-changed), end of edit.</summary>
        static partial void TypeInto(GameObject go, string text)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                Type t = c.GetType();
                PropertyInfo textProp = t.GetProperty("text", typeof(string));
                if (textProp == null || !textProp.CanWrite || !(Member(c, "onEndEdit") is UnityEvent<string> endEdit)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                if (c is Selectable s && !s.IsInteractable()) { Console.Out.WriteLine("not interactable: " + PathOf(go)); return; }
                var changed = Member(c, "onValueChanged") as UnityEvent<string>;
                bool changeSent = false, endSent = false;
                UnityAction<string> onChange = _ => changeSent = true, onEnd = _ => endSent = true;
                changed?.AddListener(onChange);
                endEdit.AddListener(onEnd);
                try
                {
                    t.GetMethod("ActivateInputField", Type.EmptyTypes)?.Invoke(c, null);
                    string before = (string)textProp.GetValue(c);
                    textProp.SetValue(c, text);
                    string now = (string)textProp.GetValue(c);
                    if (!changeSent && now != before) changed?.Invoke(now);
                    t.GetMethod("DeactivateInputField", Type.EmptyTypes)?.Invoke(c, null);
                    if (!endSent) endEdit.Invoke(now);
                }
                catch (Exception e) { Engine.LogException(e is TargetInvocationException ti ? ti.InnerException : e, c); }
                finally { changed?.RemoveListener(onChange); endEdit.RemoveListener(onEnd); }
                Engine.Frame();
                return;
            }
            Console.Out.WriteLine("no input field: " + PathOf(go));
        }

        static object Member(object o, string name)
        {
            Type t = o.GetType();
            FieldInfo f = t.GetField(name);
            return f != null ? f.GetValue(o) : t.GetProperty(name)?.GetValue(o);
        }
    }
}
