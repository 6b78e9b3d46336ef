/*
 * Asset naming a font description and its atlas texture; while enabled it holds a load demand with
 * FontLoadManager, so GetFontInfo can load the font on first use.
 */
using System;
using UnityEngine;

namespace PrivoDex.Font
{
    [Serializable]
    public class PrivoDexSpec : ScriptableObject
    {
        public PrivoDexSpec()
        {
        }

        void OnEnable()
        {
            FontLoadManager.AddLoadDemand(this, textAssetName, ignoreKerning);
        }

        void OnDisable()
        {
            FontLoadManager.ReleaseLoadDemand(this, textAssetName, ignoreKerning);
        }

        public FontInfo GetFontInfo()
        {
            return FontLoadManager.GetFontInfo(textAssetName, ignoreKerning);
        }

        public void OnInspectorChange(string newTextAssetName, bool newIgnoreKerning)
        {
            // The fields are not changed here, so GetFontInfo keeps using the old pair until they
            // are updated.
            FontLoadManager.ReleaseLoadDemand(this, textAssetName, ignoreKerning);
            FontLoadManager.AddLoadDemand(this, newTextAssetName, newIgnoreKerning);
        }

        public string textAssetName;
        public Texture texture;
        public bool ignoreKerning;
    };
}
