// Stand-in for the Unity engine's renderers (UnityEngine): Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer,
// TrailRenderer, ParticleSystemRenderer, MeshFilter and GameObject.CreatePrimitive. They keep their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        Material[] m_Materials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
        /// <summary>The first material as this renderer's own copy, made on first use as the engine does.</summary>
        public Material material
        {
            get => m_Materials.Length > 0 ? m_Materials[0] = Own(m_Materials[0]) : null;
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Own(m_Materials[i]); return (Material[])m_Materials.Clone(); }
            set => sharedMaterials = value;
        }
        Material Own(Material m)
        {
            if (m == null || ReferenceEquals(m.owner, this)) return m;
            return new Material(m) { name = m.name + " (Instance)", owner = this };
        }

        internal virtual Bounds? LocalBounds() => null;
        /// <summary>The world box around the mesh bounds; a point at the position when there is no mesh.</summary>
        public Bounds bounds { get { Bounds? b = LocalBounds(); return b.HasValue ? WorldBox(transform, b.Value) : new Bounds(transform.position, Vector3.zero); } }

        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            var box = new Bounds(t.TransformPoint(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                box.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? local.max.x : local.min.x, (i & 2) != 0 ? local.max.y : local.min.y, (i & 4) != 0 ? local.max.z : local.min.z)));
            return box;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds() { Mesh m = GetComponent<MeshFilter>()?.sharedMesh; return m != null ? m.bounds : (Bounds?)null; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform rootBone;
        internal override Bounds? LocalBounds() => sharedMesh != null ? sharedMesh.bounds : (Bounds?)null;
    }

    /// <summary>
    /// Empty in this stub; Unity's ParticleSystemRenderer has render mode, mesh and sorting
    /// settings.
    /// </summary>
    public class ParticleSystemRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        /// <summary>
        /// Does nothing here; Unity removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.forward };
        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get => positions.Count;
            set { while (positions.Count < value) positions.Add(Vector3.zero); if (value >= 0 && positions.Count > value) positions.RemoveRange(value, positions.Count - value); }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        public Vector3 GetPosition(int index) => positions[index];
        /// <summary>
        /// In Unity, SetPositions fills only the first positionCount points and leaves
        /// positionCount as it is. This stub replaces the list, so positionCount becomes
        /// points.Length.
        /// </summary>
        public void SetPositions(Vector3[] points) { positions = new List<Vector3>(points); }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool instanced;
        /// <summary>This filter's own copy of the shared mesh, made on first use as the engine does.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh();
                else if (!instanced)
                {
                    string n = sharedMesh.name;
                    sharedMesh = Object.Instantiate(sharedMesh);
                    sharedMesh.name = n + " Instance";
                }
                instanced = true;
                return sharedMesh;
            }
            set { sharedMesh = value; instanced = true; }
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed partial class GameObject
    {
        static readonly Dictionary<PrimitiveType, Mesh> primitiveMeshes = new Dictionary<PrimitiveType, Mesh>();
        static Material defaultMaterial;

        /// <summary>An object with the primitive's mesh (its bounds), a renderer with the shared default material and the fitting collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            if (!primitiveMeshes.TryGetValue(type, out Mesh mesh) || mesh == null)
            {
                Vector3 size = type == PrimitiveType.Plane ? new Vector3(10, 0, 10) : type == PrimitiveType.Quad ? new Vector3(1, 1, 0)
                    : type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? new Vector3(1, 2, 1) : Vector3.one;
                // The mesh holds only bounds here, with no vertices or triangles, unlike Unity's
                // built-in primitive meshes. Each type's mesh is made once and shared by later
                // calls.
                primitiveMeshes[type] = mesh = new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, size) };
            }
            if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = defaultMaterial;
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>().sharedMesh = mesh; break;
            }
            return go;
        }
    }
}
