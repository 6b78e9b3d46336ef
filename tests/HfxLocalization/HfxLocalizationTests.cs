/*
 * Loads localised strings into the single static string table from two source formats, a text
 * format with "%%" id headers and a RIFF file built here in memory, then checks the placeholder
 * expanders and the UI components that use that table. MakeRiff writes each entry list as a padded
 * DICT chunk inside a RIFF SDIC file, and LoadRiff reads it back, handing each batch to
 * AddToTable. Because the table is shared across tests, a later load overrides earlier values for
 * the same id, and every test uses ids of its own. BrokenRiffFiles corrupts copies of one valid
 * file at known byte offsets to reach each BadDataException message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HfxLocalization;
using HfxLocalization.Support;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.HfxLocalization
{
    /// <summary>
    /// LocalizationSelector.stringTable is one static table, so these tests use ids of their own (91xxxx).
    /// </summary>
    public class HfxLocalizationTests
    {
        public HfxLocalizationTests()
        {
            // Each test starts from a reset host, with its output turned off.
            UnityHost.Reset();
            UnityHost.silent = true;
        }

        /// <summary>
        /// Every batch is closed with FinishAdding right after it is added, so each load is
        /// complete before any lookup.
        /// </summary>
        static void AddToTable(ICollection<KeyValuePair<int, string>> items)
        {
            LocalizationSelector.stringTable.AddItems(items);
            LocalizationSelector.stringTable.FinishAdding();
        }

        static void LoadCookieJar(string text)
        {
            var items = new List<KeyValuePair<int, string>>();
            new CookieJarLoader(new StringReader(text), items).Load();
            AddToTable(items);
        }

        /// <summary>A RIFF "SDIC" file with one "DICT" chunk per entry list, padded as the loader reads it.</summary>
        static byte[] MakeRiff(int encodingId, params KeyValuePair<int, string>[][] dicts)
        {
            // The body starts with the SDIC type, then holds one DICT chunk per list; the RIFF
            // header and body length are written last, once that length is known.
            var body = new MemoryStream();
            var bw = new BinaryWriter(body);
            bw.Write(Encoding.ASCII.GetBytes("SDIC"));
            foreach (var dict in dicts)
            {
                var chunk = new MemoryStream();
                // The encoding id picks the string encoding: 1 writes UTF-16, any other value
                // writes UTF-8. BinaryWriter writes each string with a length prefix of its byte
                // count.
                var cw = new BinaryWriter(chunk, encodingId == 1 ? Encoding.Unicode : Encoding.UTF8);
                cw.Write(encodingId);
                cw.Write(dict.Length);
                foreach (var item in dict)
                {
                    cw.Write(item.Key);
                    cw.Write(item.Value);
                }
                // The chunk body is padded with zero bytes to a multiple of 4, and the declared
                // chunk length includes the padding.
                while (chunk.Length % 4 != 0)
                {
                    cw.Write((byte)0);
                }
                bw.Write(Encoding.ASCII.GetBytes("DICT"));
                bw.Write((uint)chunk.Length);
                bw.Write(chunk.ToArray());
            }
            var file = new MemoryStream();
            var fw = new BinaryWriter(file);
            fw.Write(Encoding.ASCII.GetBytes("RIFF"));
            fw.Write((uint)body.Length);
            fw.Write(body.ToArray());
            return file.ToArray();
        }

        static void LoadRiff(byte[] bytes)
        {
            new RiffStringDictionaryLoader(new BinaryReader(new MemoryStream(bytes)), AddToTable).Load();
        }

        static KeyValuePair<int, string> Item(int id, string s)
        {
            return new KeyValuePair<int, string>(id, s);
        }

        [Fact]
        public void CookieJarLoadsIntoTheTableAndTheLastValueWins()
        {
            // The lowercase "%%id" header without a space still counts, and a second 910001 in the
            // same load replaces "First" and its second line.
            LoadCookieJar("%% ID910001\nFirst\nsecond line\n%%id910002\nTwo\n%% ID910001\nOne again\n");
            LoadCookieJar("%% ID910002\nTwo again\n");

            Assert.Equal("One again", LocalizationSelector.stringTable.GetItem(910001));
            Assert.Equal("Two again", LocalizationSelector.stringTable.GetItem(910002));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void RiffLoadsIntoTheTableInUtf8AndUtf16(int encodingId)
        {
            // The two cases use 910010 and 910020, so they do not overwrite each other's entries
            // in the shared table.
            int id = 910010 + encodingId * 10;
            LoadRiff(MakeRiff(encodingId,
                new[] { Item(id, "Grüße ✓"), Item(id + 1, "odd") },
                new[] { Item(id + 1, "overridden") }));

            Assert.Equal("Grüße ✓", LocalizationSelector.stringTable.GetItem(id));
            Assert.Equal("overridden", LocalizationSelector.stringTable.GetItem(id + 1));
        }

        [Fact]
        public void RiffDictChunkWithAnOddBodyIsFollowedByItsPadByteOnly()
        {
            // The layout is "RIFF", size, "SDIC", "DICT", then the chunk size at bytes 16 to 19.
            // The first chunk holds 4 (encoding) + 4 (count) + 4 (id) + 1 (length) + 2 ("ab") = 15
            // bytes, padded to 16.
            byte[] bytes = MakeRiff(0, new[] { Item(910030, "ab") }, new[] { Item(910031, "next") });
            // The first chunk's entries take 15 bytes; declared so, its 16th byte is the RIFF pad byte.
            bytes[16] = 15;
            LoadRiff(bytes);

            Assert.Equal("ab", LocalizationSelector.stringTable.GetItem(910030));
            Assert.Equal("next", LocalizationSelector.stringTable.GetItem(910031));
        }

        [Fact]
        public void CookieJarDropsUnidentifiedTextAndJoinsContinuedLines()
        {
            var items = new List<KeyValuePair<int, string>>();
            string text = "before any header\n"
                + "%% no id\ndropped\n"
                + "%%  ID7\r\njoined \\\nline, \\u0041\\t\\]\\\n%% text\n"
                + "%% ID8\n";
            new CookieJarLoader(new StringReader(text), items).Load();

            Assert.Equal(new[] { Item(7, "joined line, A\t]%% text"), Item(8, "") }, items);
        }

        [Fact]
        public void ExpandLocPlaceholdersFillsIdsAndFallbacks()
        {
            AddToTable(new[] { Item(910101, "Gold"), Item(910102, "x%[0]") });

            Assert.Equal("Gold", TextLocalizationHelper.ExpandLocPlaceholders("$[910101]"));
            // "$$" becomes a single "$", and a table value is inserted as is: the "%[0]" inside it
            // is not expanded again.
            Assert.Equal("1 Gold, x%[0], $5", TextLocalizationHelper.ExpandLocPlaceholders("1 $[910101], $[910102], $$5"));
            // When the id is found, the text after ":" is ignored.
            Assert.Equal("Gold", TextLocalizationHelper.ExpandLocPlaceholders("$[910101:unused]"));
            // With ":" a missing id keeps its marker and appends the fallback after a space; "\]"
            // puts a literal bracket in the fallback.
            Assert.Equal("<Missing_Id910199> fall]back", TextLocalizationHelper.ExpandLocPlaceholders("$[910199:fall\\]back]"));
            // With ";" a missing id yields the fallback alone, with no marker.
            Assert.Equal("quiet", TextLocalizationHelper.ExpandLocPlaceholders("$[910199;quiet]"));
        }

        [Fact]
        public void ExpandArgumentPlaceholdersFillsArguments()
        {
            string[] args = { "A", "B" };

            // Arguments are used by index in any order, and "%%" becomes one "%".
            Assert.Equal("B then A, 100%", TextLocalizationHelper.ExpandArgumentPlaceholders("%[1] then %[0], 100%%", args));
            // An index past the arguments takes the text after ":", or the "<Missing_Arg" marker
            // with its index when there is none.
            Assert.Equal("none", TextLocalizationHelper.ExpandArgumentPlaceholders("%[2:none]", args));
            Assert.Equal("<Missing_Arg2>", TextLocalizationHelper.ExpandArgumentPlaceholders("%[2]", args));
        }

        [Fact]
        public void RangedExpandersWithMaxLengthRunToTheEnd()
        {
            AddToTable(new[] { Item(910111, "Gold") });

            // A start of 2 skips the leading "x ", which is dropped from the result, and a length
            // of int.MaxValue still stops at the end of the string.
            Assert.Equal("Gold!", TextLocalizationHelper.ExpandLocPlaceholders("x $[910111]!", 2, int.MaxValue));
            Assert.Equal("A!", TextLocalizationHelper.ExpandArgumentPlaceholders("x %[0]!", 2, int.MaxValue, new[] { "A" }));
        }

        [Fact]
        public void MissingIdAndBrokenPlaceholdersStayVisible()
        {
            Assert.Equal("a <Missing_Id910198> b", TextLocalizationHelper.ExpandLocPlaceholders("a $[910198] b"));
            // An unclosed "$[" and a non-numeric id are both left in the text unchanged.
            Assert.Equal("a $[910101 b $[x] c", TextLocalizationHelper.ExpandLocPlaceholders("a $[910101 b $[x] c"));
            Assert.Equal("%[0 and %[a]", TextLocalizationHelper.ExpandArgumentPlaceholders("%[0 and %[a]", new[] { "A" }));
        }

        [Fact]
        public void UiComponentsWriteIntoTheirSiblingText()
        {
            AddToTable(new[] { Item(910201, "Level %[0] of %[1]"), Item(910202, "Hello") });

            var plain = new GameObject("plain");
            Text plainText = plain.AddComponent<Text>();
            UiTextLocalizer plainLocalizer = plain.AddComponent<UiTextLocalizer>();
            plainLocalizer.templateText = "$[910202]!";
            // UpdateTarget expands the template and writes the result into the Text component on
            // the same object.
            plainLocalizer.UpdateTarget();

            var withArgs = new GameObject("withArgs");
            Text argsText = withArgs.AddComponent<Text>();
            UiTextArgumentReplacer replacer = withArgs.AddComponent<UiTextArgumentReplacer>();
            UiTextLocalizer localizer = withArgs.AddComponent<UiTextLocalizer>();
            // Arguments are set out of order, index 1 before 0, to show that each one keeps its
            // own index.
            replacer.SetArgument(1, "9");
            replacer.SetArgument(0, "3");
            localizer.templateText = "$[910201]";
            localizer.UpdateTarget();

            Assert.Equal("Hello!", plainText.text);
            Assert.Equal("Level 3 of 9", argsText.text);
        }

        public static IEnumerable<object[]> BrokenRiffFiles()
        {
            byte[] good = MakeRiff(0, new[] { Item(1, "one") });
            Func<Action<byte[]>, byte[]> broken = mend =>
            {
                // Each case corrupts its own copy, so the good file stays intact for the cases
                // after it.
                byte[] copy = (byte[])good.Clone();
                mend(copy);
                return copy;
            };
            // Offset 0 is the first letter of "RIFF", offset 8 the first letter of "SDIC", offset
            // 16 the low byte of the DICT length, and offset 20 the low byte of the encoding id,
            // which only accepts 0 or 1.
            yield return new object[] { "RIFF header", broken(b => b[0] = (byte)'X') };
            yield return new object[] { "correct type", broken(b => b[8] = (byte)'X') };
            yield return new object[] { "chunk header", broken(b => b[16] = 0xff) };
            yield return new object[] { "encoding identifier", broken(b => b[20] = 2) };
            // The DICT chunk says 8 bytes more than its entries and padding fill.
            byte[] tooLong = new byte[good.Length + 8];
            good.CopyTo(tooLong, 0);
            // Raising both the RIFF length at offset 4 and the DICT length at offset 16 by 8, with
            // 8 zero bytes appended, keeps the outer file consistent while the chunk claims more
            // than its entries fill.
            tooLong[4] += 8;
            tooLong[16] += 8;
            yield return new object[] { "bytes in DICT chunk", tooLong };
        }

        [Theory]
        [MemberData(nameof(BrokenRiffFiles))]
        public void BrokenRiffFileThrowsBadData(string message, byte[] bytes)
        {
            // Only part of the message is checked, the words naming what was wrong.
            Assert.Contains(message, Assert.Throws<BadDataException>(() => LoadRiff(bytes)).Message);
        }
    }
}
