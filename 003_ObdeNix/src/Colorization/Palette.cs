using UnityEngine;

namespace ObdeNix.Colorization
{
    /// <summary>
    /// Simple data structure to hold a palette definition.
    /// </summary>
    public class Palette : ScriptableObject
    {
        public string m_PaletteName;
        public Color32[] m_Colors;

        /// <summary>
        /// Indexing goes straight to the array, so an index outside 0 to Length minus 1 throws.
        /// </summary>
        public Color32 this[int index]
        {
            get { return m_Colors[index]; }
        }
    }
}
