// Stand-in for Unity UI's drawing side: Font, Canvas, RectTransformUtility, and UnityEngine.UI's Graphic, Image, RawImage and Text.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;

        /// <summary>
        /// The body is empty here, unlike Unity, which rebuilds the layout and graphics of every
        /// canvas at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }

        public Canvas rootCanvas
        {
            get { Canvas top = this; foreach (Canvas c in GetComponentsInParent<Canvas>(true)) top = c; return top; }
        }

        /// <summary>The camera its pointer events come through: none for an overlay, as the engine's raycaster has it.</summary>
        internal Camera EventCamera
            => renderMode == RenderMode.ScreenSpaceOverlay || (renderMode == RenderMode.ScreenSpaceCamera && worldCamera == null) ? null
            : worldCamera != null ? worldCamera : Camera.main;
    }

    /// <summary>Screen and rect conversions: without a camera (an overlay canvas) a screen point is the world point.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (cam == null) world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            else
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out float d)) return false;
                world = ray.GetPoint(d);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour, IConsoleDescribed
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>What the console's screen shows of it (null for nothing); a see-through graphic shows nothing.</summary>
        internal virtual string Describe() => null;
        string IConsoleDescribed.Describe() => color.a < 0.01f ? null : Describe();

        internal static string Format(float f) => f.ToString("0.00", CultureInfo.InvariantCulture);
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;
        public Type type;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        internal override string Describe()
        {
            var parts = new List<string>();
            Sprite s = overrideSprite;
            if (s != null) parts.Add("sprite " + s.name);
            else if (color != Color.white) parts.Add("color " + ColorUtility.ToHtmlStringRGB(color));
            if (type == Type.Filled) parts.Add("fill " + Format(m_FillAmount));
            return parts.Count == 0 ? null : "[" + string.Join(", ", parts) + "]";
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        internal override string Describe() => texture != null ? "[texture " + texture.name + " #" + texture.GetInstanceID() + "]" : null;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public Font font;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        internal override string Describe() => m_Text.Length == 0 ? null : "\"" + m_Text.Replace("\n", "\\n") + "\"";
    }
}
