// Stands in for SVG Importer's SVGAtlas (the shared atlas of gradient textures and materials the
// vector renderers draw with): it only holds the opaque gradient material.

using UnityEngine;

namespace SVGImporter
{
    public class SVGAtlas
    {
        private static SVGAtlas s_Instance;

        private Material m_OpaqueGradient;

        /// <summary>
        /// Made on first use, and again after ClearAll.
        /// </summary>
        public static SVGAtlas Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new SVGAtlas();
                }
                return s_Instance;
            }
        }

        public Material opaqueGradient
        {
            get
            {
                if (m_OpaqueGradient == null)
                {
                    m_OpaqueGradient = new Material(new Shader { name = "SVG Importer/GradientColor/GradientColorOpaque" });
                    m_OpaqueGradient.name = "SVG Opaque Gradient";
                }
                return m_OpaqueGradient;
            }
        }

        /// <summary>
        /// Drops the atlas and its materials.
        /// </summary>
        public static void ClearAll()
        {
            s_Instance = null;
        }
    }
}
