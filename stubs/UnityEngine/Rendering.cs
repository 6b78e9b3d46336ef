// Stand-in for the Unity engine: Material, Shader, Mesh, renderers, CanvasRenderer, Camera, UIVertex (values recorded, meshes kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public enum HorizontalWrapMode
    {
        Wrap, Overflow
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();

        /// <summary>The queue the shader asks for (2000 = Geometry); the host may set it.</summary>
        public int renderQueue { get; set; } = 2000;

        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it cannot find; this stub never does, and each
            // call gives a new Shader object.
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        internal static string NameOf(int id)
        {
            foreach (var pair in s_Ids)
            {
                if (pair.Value == id)
                {
                    return pair.Key;
                }
            }
            return "#" + id;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_GlobalFloats[name] = value;
        }

        public static float GetGlobalFloat(string name)
        {
            return s_GlobalFloats.TryGetValue(name, out float v) ? v : 0;
        }
    }

    public class Material : Object
    {
        int m_RenderQueue = -1;
        Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_RenderQueue = source.m_RenderQueue;
            m_Values = new Dictionary<string, object>(source.m_Values);
        }

        public Shader shader { get; set; }

        /// <summary>-1 (unset) reads as the shader's queue.</summary>
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 || shader == null ? m_RenderQueue : shader.renderQueue; }
            set { m_RenderQueue = value; }
        }

        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
        public float GetFloat(string name) { return m_Values.TryGetValue(name, out object v) ? (float)v : 0; }
        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }

        internal override Object CloneObject()
        {
            return new Material(this) { name = name + "(Clone)" };
        }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These getters hand back the stored array itself and the setters keep the array they are
        /// given, so editing it changes the mesh; Unity's getters return copies.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];

        public int vertexCount
        {
            get { return vertices.Length; }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            colors32 = new Color32[0];
            triangles = new int[0];
        }
    }

    public class Renderer : Component
    {
        Material[] m_SharedMaterials = new Material[0];
        bool m_Instanced;

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set { m_SharedMaterials = (Material[])value.Clone(); m_Instanced = false; }
        }

        /// <summary>The first read makes per-renderer copies of the shared materials, as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_SharedMaterials = Array.ConvertAll(m_SharedMaterials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    m_Instanced = true;
                }
                return (Material[])m_SharedMaterials.Clone();
            }
            set { m_SharedMaterials = (Material[])value.Clone(); m_Instanced = true; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Keeps the mesh and material the UI last gave it.</summary>
    public sealed class CanvasRenderer : Component
    {
        Mesh m_Mesh;
        Material m_Material;
        Texture m_Texture;

        /// <summary>
        /// The Mesh object itself is kept, so refilling it later changes what GetMesh returns;
        /// Unity copies the mesh data when SetMesh is called.
        /// </summary>
        public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
        public Mesh GetMesh() { return m_Mesh; }
        public void SetMaterial(Material material, Texture texture) { m_Material = material; m_Texture = texture; }
    }

    /// <summary>An orthographic camera looking down +z; screen = Screen.width x Screen.height.</summary>
    public sealed class Camera : Behaviour
    {
        float m_Aspect = -1;
        Matrix4x4? m_Projection;

        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;

        public float aspect
        {
            get { return m_Aspect > 0 ? m_Aspect : Screen.width / (float)Screen.height; }
            set { m_Aspect = value; }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue)
                {
                    return m_Projection.Value;
                }
                return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
            }
            set { m_Projection = value; }
        }

        public void ResetProjectionMatrix()
        {
            m_Projection = null;
        }

        /// <summary>Viewport (0..1, z = distance from the camera) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // Only the camera's position is used: its rotation, and any projectionMatrix set by
            // hand, do not affect these mappings here, unlike Unity.
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x * 2 - 1) * orthographicSize * aspect, p.y + (position.y * 2 - 1) * orthographicSize, p.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(((position.x - p.x) / (orthographicSize * aspect) + 1) / 2, ((position.y - p.y) / orthographicSize + 1) / 2, position.z - p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;

        public static UIVertex simpleVert
        {
            get { return new UIVertex { normal = Vector3.back, color = Color.white }; }
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>An empty namespace leaves no trace in the assembly; this engine enum keeps it there.</summary>
    public enum ShadowCastingMode
    {
        /// <summary>
        /// Unity's ShadowCastingMode also has TwoSided and ShadowsOnly, which this stub lacks.
        /// </summary>
        Off, On
    }
}
