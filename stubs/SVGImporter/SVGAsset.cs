// Stands in for SVG Importer's SVGAsset (an imported vector graphic): only the shapes' solid fill
// colours and the gradients the game recolours are kept; there is no vector data.

using System;
using SVGImporter.Rendering;
using UnityEngine;

namespace SVGImporter
{
    public class SVGAsset : UnityEngine.Object
    {
        [SerializeField]
        private CCGradient[] m_SharedGradients = new CCGradient[0];
        [SerializeField]
        private Color32[] m_FillColors = new Color32[0];

        /// <summary>
        /// The asset whose gradients m_SharedGradients are. A copy made by Instantiate starts out
        /// with its source's, and takes its own copies on first use, so recolouring a copy leaves
        /// the source alone.
        /// </summary>
        [NonSerialized]
        private SVGAsset m_GradientsOwner;

        public SVGAsset()
        {
            m_GradientsOwner = this;
        }

        /// <summary>
        /// An imported graphic: its shapes' solid fill colours and its gradients.
        /// </summary>
        public SVGAsset(Color32[] fillColors, params CCGradient[] gradients) : this()
        {
            m_FillColors = fillColors;
            m_SharedGradients = gradients;
        }

        internal Color32[] fillColors
        {
            get { return m_FillColors; }
        }

        public CCGradient[] sharedGradients
        {
            get
            {
                if (!ReferenceEquals(m_GradientsOwner, this))
                {
                    m_SharedGradients = Array.ConvertAll(m_SharedGradients, x => x.Copy());
                    m_GradientsOwner = this;
                }
                return m_SharedGradients;
            }
        }
    }
}
