// Stands in for SVG Importer's CCGradient and CCGradientColorKey (a gradient of an SVG asset and
// its colour keys); the hash is what the atlas would look the gradient up by.

using System;
using UnityEngine;

namespace SVGImporter.Rendering
{
    [Serializable]
    public struct CCGradientColorKey
    {
        public Color32 color;
    }

    [Serializable]
    public class CCGradient
    {
        [SerializeField]
        private CCGradientColorKey[] m_ColorKeys = new CCGradientColorKey[0];

        [NonSerialized]
        private int m_Hash;

        public CCGradient()
        {
        }

        /// <summary>
        /// A gradient through the given colours.
        /// </summary>
        public CCGradient(params Color32[] colors)
        {
            m_ColorKeys = Array.ConvertAll(colors, x => new CCGradientColorKey { color = x });
            UpdateHash();
        }

        /// <summary>
        /// The keys themselves: edit them, then call UpdateHash.
        /// </summary>
        public CCGradientColorKey[] colorKeys
        {
            get { return m_ColorKeys; }
        }

        public void UpdateHash()
        {
            int hash = 17;
            for (int i = 0; i < m_ColorKeys.Length; i++)
            {
                Color32 c = m_ColorKeys[i].color;
                hash = hash * 31 + ((c.r << 24) | (c.g << 16) | (c.b << 8) | c.a);
            }
            m_Hash = hash;
        }

        internal CCGradient Copy()
        {
            CCGradient copy = new CCGradient();
            copy.m_ColorKeys = (CCGradientColorKey[])m_ColorKeys.Clone();
            copy.m_Hash = m_Hash;
            return copy;
        }
    }
}
