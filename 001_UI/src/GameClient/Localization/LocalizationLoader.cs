using System.Collections.Generic;
using System.IO;
using System.Text;
using HfxLocalization;
using UnityEngine;

namespace GameClient.Localization
{
    /// <summary>
    /// Picks the language for the device and loads its string table into
    /// HfxLocalization.LocalizationSelector.stringTable, where every "$[id]" text is looked up.
    /// Each table is a resource named after its language (ELocalization), either a RIFF string
    /// dictionary or a cookie-jar text file.
    /// </summary>
    public static class LocalizationLoader
    {
        private const string k_RiffMagic = "RIFF";

        private static ELocalization s_CurrentLocalization = ELocalization.english;

        /// <summary>
        /// The language whose table was loaded last.
        /// </summary>
        public static ELocalization currentLocalization { get { return s_CurrentLocalization; } }

        /// <summary>
        /// Languages the game has no table for get English.
        /// </summary>
        public static ELocalization ChooseBestLocalization(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.French:
                    return ELocalization.french;
                case SystemLanguage.German:
                    return ELocalization.german;
                case SystemLanguage.Italian:
                    return ELocalization.italian;
                case SystemLanguage.Spanish:
                    return ELocalization.spanish;
                case SystemLanguage.Portuguese:
                    return ELocalization.portuguese;
                case SystemLanguage.Russian:
                    return ELocalization.russian;
                case SystemLanguage.Japanese:
                    return ELocalization.japanese;
                case SystemLanguage.Korean:
                    return ELocalization.korean;
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return ELocalization.chinese;
                case SystemLanguage.ChineseTraditional:
                    return ELocalization.chineseTraditional;
                default:
                    return ELocalization.english;
            }
        }

        /// <summary>
        /// Loads the table of the device's language.
        /// </summary>
        public static bool LoadBestLocalization()
        {
            return Load(ChooseBestLocalization(Application.systemLanguage));
        }

        /// <summary>
        /// Replaces the table's strings with the language's. A language whose resource does not
        /// ship loads English instead; false when no table was found at all.
        /// </summary>
        public static bool Load(ELocalization localization)
        {
            TextAsset asset = Resources.Load<TextAsset>(localization.ToString());
            if (asset == null && localization != ELocalization.english)
            {
                localization = ELocalization.english;
                asset = Resources.Load<TextAsset>(localization.ToString());
            }

            if (asset == null)
            {
                Debug.LogError("No string table for " + localization);
                return false;
            }

            StringTable table = LocalizationSelector.stringTable;
            table.Clear();

            byte[] bytes = asset.bytes;
            if (bytes.Length >= k_RiffMagic.Length && Encoding.ASCII.GetString(bytes, 0, k_RiffMagic.Length) == k_RiffMagic)
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    new RiffStringDictionaryLoader(reader, table.AddItems, localization.ToString()).Load();
                }
            }
            else
            {
                List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();
                new CookieJarLoader(new StringReader(asset.text), items, localization.ToString()).Load();
                table.AddItems(items);
            }

            table.FinishAdding();
            s_CurrentLocalization = localization;
            return true;
        }
    }
}
