// Stand-in for the Unity engine (UnityEngine): the base Object with the engine's "fake null", destroying and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        [NonSerialized] readonly int instanceId = nextId++;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        string objectName = "";
        public HideFlags hideFlags;

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public int GetInstanceID() => instanceId;

        internal bool IsAlive => !destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (t <= 0f) Engine.QueueDestroy(obj);
            else Engine.DestroyLater(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, which destroys any live
        /// object straight away. Unity refuses to destroy an asset unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj is null || obj.destroyed) return;
            Engine.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            go.transform.root.gameObject.SetScene(Engine.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type).ToArray();

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
    }

    /// <summary>Copies objects as Instantiate does: a whole hierarchy, with references into it pointing at the copies.</summary>
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo is null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { { original, copy } };
                CopyFields(original, copy, map0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            Engine.BeginLoading();
            GameObject clone;
            try
            {
                clone = CloneHierarchy(sourceGo, map, pairs);
                foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
                foreach (var (_, dst) in pairs) Engine.ComponentAdded(dst);
                clone.name = sourceGo.name + "(Clone)";
                Transform t = clone.transform;
                if (position.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    t.SetParent(parent, worldPositionStays);
                }
            }
            finally { Engine.EndLoading(); }
            return original is Component c ? (Object)map[c] : clone;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, true, src.transform is RectTransform);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfRaw = src.activeSelf;
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component copy = c is Transform ? go.transform : go.AddComponentInternal(c.GetType(), false);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneHierarchy(child.gameObject, map, pairs);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engineType && (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsPointer)) continue;
                    if (f.Name.Contains("k__BackingField") && !engineType && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(src);
                    f.SetValue(dst, CopyValue(value, map, engineType));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool engineType)
        {
            if (value == null) return null;
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object) return value;
            if (value is Delegate d) return RemapDelegate(d, map);
            // Boxed structs are returned as they are, so any reference fields inside them still
            // point at the originals. Unity's serializer instead remaps references held in
            // serializable structs to the cloned hierarchy.
            if (vt.IsValueType) return value;
            if (value is Array arr)
            {
                Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                map[value] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, engineType), i);
                return copy;
            }
            if (value is IList list && vt.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(vt);
                map[value] = copy;
                foreach (object o in list) copy.Add(CopyValue(o, map, engineType));
                return copy;
            }
            // This stub copies dictionary entries. Unity's serializer does not serialize
            // dictionaries, so Instantiate leaves such fields as the new object's constructor and
            // initializers set them.
            if (value is IDictionary dict && vt.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(vt, true);
                map[value] = copy;
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map, engineType)] = CopyValue(e.Value, map, engineType);
                return copy;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(vt, true);
                // Registering the copy in the map means two fields that share one plain
                // serializable object still share a single copy. Unity, without
                // SerializeReference, gives each field its own separate copy. Also, a null field
                // stays null here, whereas Unity fills it with a new empty instance.
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target != null && map.TryGetValue(part.Target, out object target))
                    p = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
