// Stands in for SVG Importer's SVGRenderer (the component that draws an SVGAsset): it records the
// asset, tint and material it is given, and builds its mesh from the asset's gradient colours.

using System;
using System.Linq;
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

        /// <summary>
        /// One vertex colour per gradient key of the asset.
        /// </summary>
        private void PrepareMesh()
        {
            m_Mesh = new Mesh();
            if (m_VectorGraphics != null)
            {
                m_Mesh.colors32 = m_VectorGraphics.sharedGradients.SelectMany(x => x.colorKeys).Select(x => x.color).ToArray();
            }

            if (OnPrepareForRendering != null)
            {
                OnPrepareForRendering(m_Mesh, true);
            }
        }
    }
}
