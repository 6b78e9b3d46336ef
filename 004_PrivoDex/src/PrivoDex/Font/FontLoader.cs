/*
 * Reads a font description from a TextAsset in Resources and converts it into a FontInfo. The
 * asset's bytes are parsed into a RawFontInfo by RawFontInfoReader. A stream that ends early is
 * logged and yields null instead of an exception.
 */
using System.IO;
using PrivoDex.Font;
using UnityEngine;

namespace PrivoDex.Font
{
    // A static class that handles font resource loading.
    static class FontLoader
    {
        #region Public Methods
        ////////////////////////////////////////////////////////////////
        // Public Methods
        public static FontInfo LoadBinary(string resourceName, bool ignoreKerning = false)
        {
            TextAsset fontAsset = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
            if (fontAsset == null)
            {
                // A missing resource yields null, which FontLoadManager stores as that font's
                // result.
                return null;
            }

            var fontInfo = LoadBinary(fontAsset, ignoreKerning);
            // FontInfo keeps its own tables, so the text asset can be unloaded right after
            // parsing.
            Resources.UnloadAsset(fontAsset);

            return fontInfo;
        }

        public static FontInfo LoadBinary(TextAsset asset, bool ignoreKerning = false)
        {
            RawFontInfo rawFontInfo = null;

            var memoryStream = new MemoryStream(asset.bytes, false);
            // Disposing the reader also closes the read-only memory stream.
            using (var reader = new BinaryReader(memoryStream))
            {
                rawFontInfo = LoadFromContentsBinary(reader, ignoreKerning);
            }

            FontInfo fontInfo = null;
            if (rawFontInfo != null)
            {
                fontInfo = new FontInfo(rawFontInfo);
            }
            return fontInfo;
        }
        #endregion

        #region Private Methods
        private static RawFontInfo LoadFromContentsBinary(System.IO.BinaryReader reader, bool ignoreKerning)
        {
            RawFontInfo rawFontInfo = new RawFontInfo();
            var rawFontInfoReader = new RawFontInfoReader(ignoreKerning);

            try
            {
                rawFontInfoReader.Read(rawFontInfo, reader);
            }
            catch (EndOfStreamException exception)
            {
                // Only end-of-stream errors are caught here; any other exception from the reader
                // reaches the caller.
                Debug.LogException(exception);
                rawFontInfo = null;
            }

            return rawFontInfo;
        }
        #endregion
    }
}
