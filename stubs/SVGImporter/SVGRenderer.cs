// Stands in for SVG Importer's SVGRenderer (the component that draws an SVGAsset): it records the
// asset, tint and material it is given, and builds its mesh from the asset's fill colours when it is
// enabled and when it gets a new asset.

using System;
using UnityEngine;

namespace SVGImporter
{
    public class SVGRenderer : MonoBehaviour
    {
        [SerializeField]
        private SVGAsset m_VectorGraphics;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Material m_OpaqueMaterial;

        [NonSerialized]
        private Mesh m_Mesh;

        /// <summary>
        /// Called with the mesh just built, before it is drawn.
        /// </summary>
        public Action<Mesh, bool> OnPrepareForRendering;

        /// <summary>
        /// The mesh built last.
        /// </summary>
        public Mesh sharedMesh
        {
            get { return m_Mesh; }
        }

        /// <summary>
        /// A new asset rebuilds the mesh.
        /// </summary>
        public SVGAsset vectorGraphics
        {
            get { return m_VectorGraphics; }
            set
            {
                m_VectorGraphics = value;
                PrepareMesh();
            }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Material opaqueMaterial
        {
            get { return m_OpaqueMaterial; }
            set { m_OpaqueMaterial = value; }
        }

        private void OnEnable()
        {
            PrepareMesh();
        }

        /// <summary>
        /// One vertex colour per solid fill of the asset (gradients are drawn from the atlas).
        /// </summary>
        private void PrepareMesh()
        {
            m_Mesh = new Mesh();
            if (m_VectorGraphics != null)
            {
                m_Mesh.colors32 = (Color32[])m_VectorGraphics.fillColors.Clone();
            }

            if (OnPrepareForRendering != null)
            {
                OnPrepareForRendering(m_Mesh, true);
            }
        }
    }
}
