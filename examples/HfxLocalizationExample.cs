/*
 * Feeds one shared string table from two sources, a cookie-jar text and RIFF dictionaries built in
 * memory. It then prints the table, runs placeholder expansion over well-formed and malformed
 * templates, and drives the two UI components. Every load goes to
 * LocalizationSelector.stringTable, so ids from later loads meet those already there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HfxLocalization;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Examples
{
    /// <summary>
    /// 005_HfxLocalization: loads a string table from the cookie-jar text format and from RIFF "SDIC"
    /// data in UTF-8 and UTF-16, expands "$[id]" and "%[n]" placeholders, and lets the two UI
    /// components write into their Text.
    /// </summary>
    public static class HfxLocalizationExample
    {
        /// <summary>
        /// Each entry starts with a "%% ID" line followed by its text lines. Entry 3 ends a line
        /// with a backslash and entry 4 spans two lines, which shows how the loader treats
        /// continuations.
        /// </summary>
        const string k_cookieJar =
            "%% ID1\nTap to play\n" +
            "%% ID2\nStage %[0] of %[1]\n" +
            "%% ID3\nGold: \\\n%[0]\n" +
            "%% ID4\nTwo\nlines\n";

        public static void Run()
        {
            StringTable table = LocalizationSelector.stringTable;

            var items = new List<KeyValuePair<int, string>>();
            // The loader only fills the list; AddItems and FinishAdding then commit it to the
            // table.
            new CookieJarLoader(new StringReader(k_cookieJar), items, "strings.txt").Load();
            table.AddItems(items);
            table.FinishAdding();
            Console.WriteLine("cookie jar: " + items.Count + " items");

            LoadRiff(0, Item(5, "Rewind"), Item(1, "Tap to start"));
            // The second dictionary uses UTF-16 and non-ASCII characters, so both encodings are
            // exercised.
            LoadRiff(1, Item(6, "Grüße ✓"));

            Console.WriteLine("table (the RIFF value for id 1 replaced the cookie jar's):");
            foreach (int id in table)
            {
                Console.WriteLine("  " + id + " = \"" + table.GetItem(id).Replace("\n", "\\n") + "\"");
            }

            // Covers a plain id, a multi-line entry, a doubled dollar, a missing id, a missing id
            // followed by ':' or ';' text, and an unterminated placeholder.
            string[] templates = { "$[1]!", "$[2]", "$$ $[5]", "$[9]", "$[9:Fallback]", "$[9;Fallback]", "$[1" };
            foreach (string template in templates)
            {
                Console.WriteLine("expand \"" + template + "\" -> \"" + TextLocalizationHelper.ExpandLocPlaceholders(template) + "\"");
            }
            string[] arguments = { "3", "10" };
            // The first template is entry 2 already expanded, "Stage %[0] of %[1]", so its
            // argument slots are then filled from the two arguments; "%[2]" names an index past
            // the two given.
            string[] argTemplates = { TextLocalizationHelper.ExpandLocPlaceholders("$[2]"), "%[1]%% done", "%[2:none]", "%[2]" };
            foreach (string template in argTemplates)
            {
                Console.WriteLine("arguments \"" + template + "\" -> \"" + TextLocalizationHelper.ExpandArgumentPlaceholders(template, arguments) + "\"");
            }

            var label = new GameObject("label");
            Text labelText = label.AddComponent<Text>();
            UiTextLocalizer labelLocalizer = label.AddComponent<UiTextLocalizer>();
            // Ids 6 and 5 are the ones loaded from the two RIFF dictionaries.
            labelLocalizer.templateText = "$[6] $[5]";
            labelLocalizer.UpdateTarget();
            Console.WriteLine("UiTextLocalizer -> Text \"" + labelText.text + "\"");

            var gold = new GameObject("gold");
            Text goldText = gold.AddComponent<Text>();
            UiTextArgumentReplacer replacer = gold.AddComponent<UiTextArgumentReplacer>();
            // Both components sit on the object with the Text; the argument is set before
            // UpdateTarget, and entry 3 holds the "%[0]" meant to receive "1.5k".
            UiTextLocalizer goldLocalizer = gold.AddComponent<UiTextLocalizer>();
            replacer.SetArgument(0, "1.5k");
            goldLocalizer.templateText = "$[3]";
            goldLocalizer.UpdateTarget();
            Console.WriteLine("UiTextLocalizer + UiTextArgumentReplacer -> Text \"" + goldText.text + "\"");
        }

        static KeyValuePair<int, string> Item(int id, string s)
        {
            return new KeyValuePair<int, string>(id, s);
        }

        /// <summary>
        /// Writes one RIFF "SDIC" file with one "DICT" chunk (encoding 0 = UTF-8, 1 = UTF-16) and
        /// loads it into the table.
        /// </summary>
        static void LoadRiff(int encodingId, params KeyValuePair<int, string>[] dict)
        {
            var chunk = new MemoryStream();
            // The writer's encoding decides how each Write(string) encodes its value, after a
            // 7-bit-encoded length prefix that counts bytes.
            var cw = new BinaryWriter(chunk, encodingId == 1 ? Encoding.Unicode : Encoding.UTF8);
            cw.Write(encodingId);
            cw.Write(dict.Length);
            foreach (var item in dict)
            {
                cw.Write(item.Key);
                cw.Write(item.Value);
            }
            // Pads with zero bytes to a multiple of 4; a 13-byte chunk, for example, gets 3 more.
            while (chunk.Length % 4 != 0)
            {
                cw.Write((byte)0);
            }
            var file = new MemoryStream();
            var fw = new BinaryWriter(file);
            fw.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: 4 bytes of form type, 4 of chunk
            // id, 4 of chunk size, then the chunk, hence 12 plus the chunk length.
            fw.Write((uint)(12 + chunk.Length));
            // The form type and chunk id go out back to back as eight ASCII bytes.
            fw.Write(Encoding.ASCII.GetBytes("SDICDICT"));
            fw.Write((uint)chunk.Length);
            fw.Write(chunk.ToArray());

            file.Position = 0;
            // The table's AddItems is the loader's sink, and FinishAdding follows, as it does
            // after the cookie jar.
            var loader = new RiffStringDictionaryLoader(new BinaryReader(file), LocalizationSelector.stringTable.AddItems, "strings.sdic");
            loader.Load();
            LocalizationSelector.stringTable.FinishAdding();
            Console.WriteLine("RIFF " + (encodingId == 1 ? "UTF-16" : "UTF-8") + ": " + file.Length + " bytes, " + dict.Length + " items");
        }
    }
}
