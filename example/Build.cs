/*
 * Builds scene objects in code the way the Inspector would, from plain GameObjects and boxes to UI
 * controls, and supplies blank placeholder art. Go and Ui create and parent objects, the Add
 * extension adds a component and configures it inline, and the UI builders stack those into
 * buttons, toggles and inputs. Sprites, materials, meshes, fonts and clips all go through Art,
 * whose static dictionary makes each type-and-name pair one shared object for the life of the
 * domain.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers for laying out scenes as an Inspector would: objects, UI shapes and blank placeholder art.
/// </summary>
public static class Build
{
    /// <summary>
    /// Cache for Art, keyed "TypeName/name", so Sprite("Arrow") and Material("Arrow") are separate
    /// entries under "Sprite/Arrow" and "Material/Arrow".
    /// </summary>
    static readonly Dictionary<string, UnityEngine.Object> art = new Dictionary<string, UnityEngine.Object>();

    public static GameObject Go(string name, Transform parent = null, Vector3 position = default, string tag = null)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the localPosition set next is relative to the parent; a
        // null parent puts the object at the scene root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        if (tag != null) go.tag = tag;
        return go;
    }

    public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
    {
        // On an active GameObject, Unity runs the new component's Awake inside AddComponent, so
        // values assigned by set arrive after Awake. On an inactive object they arrive before it.
        T c = go.AddComponent<T>();
        // The callback gets the new component before it is returned, which lets callers wire
        // fields inline; a null callback simply skips this step.
        set?.Invoke(c);
        return c;
    }

    public static GameObject Inactive(this GameObject go) { go.SetActive(false); return go; }

    /// <summary>A solid box: collider and renderer, sized and placed.</summary>
    public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string tag = null, bool trigger = false)
    {
        GameObject go = Go(name, parent, position, tag);
        // Every box shares the one cached "Cube" mesh and "Default" material; only the collider
        // carries the per-box size.
        go.Add<MeshFilter>(f => f.sharedMesh = Mesh("Cube"));
        go.Add<MeshRenderer>(r => r.sharedMaterial = Material("Default"));
        go.Add<BoxCollider>(c => { c.size = size; c.isTrigger = trigger; });
        return go;
    }

    // ---------- UI ----------
    public static GameObject Ui(string name, Transform parent, Vector2 position = default, Vector2 size = default)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = position;
        // A zero size means "not given" and leaves the RectTransform's own default sizeDelta in
        // place.
        if (size != default) rt.sizeDelta = size;
        return go;
    }

    public static Canvas Canvas(string name, Transform parent = null)
    {
        // The canvas object gets a 1920 by 1080 rect before the Canvas component is added to it.
        GameObject go = Ui(name, parent, default, new Vector2(1920, 1080));
        return go.Add<Canvas>();
    }

    public static TMP_Text Label(Transform parent, string name, string text = "", Vector2 position = default)
        => Ui(name, parent, position, new Vector2(300, 40)).Add<TextMeshProUGUI>(t => t.text = text);

    public static Text UiText(Transform parent, string name, string text = "")
        => Ui(name, parent, default, new Vector2(300, 20)).Add<Text>(t => t.text = text);

    public static Image Image(Transform parent, string name, string sprite = null, Vector2 position = default)
        => Ui(name, parent, position, new Vector2(100, 100)).Add<Image>(i => { if (sprite != null) i.sprite = Sprite(sprite); });

    /// <summary>A button with an image and, when given, a label child "Label"; onClick is the listener a scene would wire.</summary>
    public static Button Button(Transform parent, string name, string label = null, UnityAction onClick = null, Vector2 position = default)
        => Button<Button>(parent, name, label, onClick, position);

    public static T Button<T>(Transform parent, string name, string label = null, UnityAction onClick = null, Vector2 position = default) where T : Button
    {
        // The Image is added before the Button so it can become targetGraphic; the optional label
        // becomes a child named "Label".
        GameObject go = Ui(name, parent, position, new Vector2(200, 60));
        Image image = go.Add<Image>();
        if (label != null) Label(go.transform, "Label", label);
        T b = go.Add<T>(x => x.targetGraphic = image);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static T Toggle<T>(Transform parent, string name, string label = null, UnityAction<bool> onChanged = null, bool isOn = false) where T : Toggle
    {
        GameObject go = Ui(name, parent, default, new Vector2(200, 60));
        Image image = go.Add<Image>();
        if (label != null) Label(go.transform, "Label", label);
        // isOn is set before the listener is attached, so the starting value never reaches
        // onChanged; only later changes do.
        T t = go.Add<T>(x => { x.targetGraphic = image; x.isOn = isOn; });
        if (onChanged != null) t.onValueChanged.AddListener(onChanged);
        return t;
    }

    public static TMP_InputField Input(Transform parent, string name, Vector2 position = default)
    {
        GameObject go = Ui(name, parent, position, new Vector2(400, 60));
        go.Add<Image>();
        // The input's visible text is a child TMP label named "Text", wired in as textComponent.
        TMP_Text text = Label(go.transform, "Text");
        return go.Add<TMP_InputField>(f => f.textComponent = text);
    }

    // ---------- blank placeholder art ----------
    static T Art<T>(string name, Func<T> make) where T : UnityEngine.Object
    {
        string key = typeof(T).Name + "/" + name;
        // The first request creates the object, names it and stores it; later requests with the
        // same type and name return that stored object, and make is never called again.
        if (!art.TryGetValue(key, out UnityEngine.Object o)) { o = make(); o.name = name; art[key] = o; }
        return (T)o;
    }

    public static Sprite Sprite(string name) => Art(name, () => UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)));
    public static Material Material(string name) => Art(name, () => new Material(Shader.Find("Standard")));
    public static Mesh Mesh(string name) => Art(name, () => new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) });
    public static TMP_FontAsset Font(string name) => Art(name, () => ScriptableObject.CreateInstance<TMP_FontAsset>());

    /// <summary>A blank clip, registered where AudioManager loads it ("Audio/name").</summary>
    public static AudioClip Clip(string name, float seconds = 1f)
    {
        // The length is 44100 samples per second in mono, so 1 second gives 44100 samples and 0.5
        // gives 22050. Because Art caches by name, a second call with a different length still
        // returns the first clip.
        AudioClip clip = Art(name, () => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false));
        // This registration runs on every call, even when the clip itself came from the cache.
        Resources.Register("Audio/" + name, clip);
        return clip;
    }
}
