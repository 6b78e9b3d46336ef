// Stand-in for the Unity engine: Graphic (OnPopulateMesh into a VertexHelper, rebuilt into the CanvasRenderer's mesh), VertexHelper, Image, Text.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [NonSerialized] internal bool m_VerticesDirty = true;
        [NonSerialized] Mesh m_Mesh;
        Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            // Unity's setter dirties the vertices only when the colour actually changes; here
            // every assignment does.
            set { m_Color = value; SetVerticesDirty(); }
        }

        protected bool useLegacyMeshGeneration { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        public virtual void SetVerticesDirty()
        {
            // Unity also registers the graphic with the canvas update registry so it is rebuilt
            // before rendering; here only the flag is set, and nothing is rebuilt until Rebuild is
            // called.
            m_VerticesDirty = true;
        }

        /// <summary>The default graphic is one quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>What the engine does before a canvas renders a dirty graphic.</summary>
        public virtual void Rebuild()
        {
            m_VerticesDirty = false;
            if (m_Mesh == null)
            {
                m_Mesh = new Mesh { name = "Graphic Mesh" };
            }
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                vh.FillMesh(m_Mesh);
            }
            canvasRenderer?.SetMesh(m_Mesh);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// Image keeps Graphic's single quad, so sprite, overrideSprite and fillAmount never shape the
    /// mesh, unlike Unity's sprite-based and filled meshes.
    /// </summary>
    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        Sprite m_OverrideSprite;
        float m_FillAmount = 1;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; SetVerticesDirty(); }
        }

        /// <summary>Shown instead of sprite while set; reading it gives sprite when none is set.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; SetVerticesDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }

    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text != value)
                {
                    m_Text = value ?? "";
                    SetVerticesDirty();
                }
            }
        }
    }

    /// <summary>Vertex and index lists that FillMesh copies into a Mesh.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            m_Verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            m_Verts.AddRange(verts);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            // Only positions, colours and triangles reach the mesh, so the uv0 given to AddVert is
            // dropped; Unity's FillMesh also copies UV channels, normals and tangents.
            mesh.vertices = m_Verts.ConvertAll(v => v.position).ToArray();
            mesh.colors32 = m_Verts.ConvertAll(v => v.color).ToArray();
            mesh.triangles = m_Indices.ToArray();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
