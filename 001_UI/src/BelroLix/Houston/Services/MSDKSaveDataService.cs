/*
 * Caches PersistentData objects for MSDK user-profile keys, with one dictionary for the private
 * domain and one for the public domain. GetPersistentSavedDataValue loads each key once and gives
 * its PersistentData a state. That state's flusher writes the serialized object back to the
 * profile with UserProfile_UpdateData. Every such state is recorded in m_AllDataStates.
 * FlushToMSDKMem asks each recorded state to flush, and SendToCloudOrDisk calls
 * UserProfile_SaveGameData. The static helpers split a JSON array of objects into the text of each
 * object.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

using BelroLix.Core;
using BelroLix.Domain;

using JsonFx.Json;

namespace BelroLix.Houston.Services
{
    public class MSDKSaveDataService
    {
        /// <summary>
        /// Keyed by profile key. The same key can exist in both dictionaries, once per domain.
        /// </summary>
        private Dictionary<string, PersistentData> m_PrivateSavedObjects = new Dictionary<string, PersistentData>();
        private Dictionary<string, PersistentData> m_PublicSavedObjects = new Dictionary<string, PersistentData>();
        /// <summary>
        /// Holds one state per loaded key, in load order. Only ResetSaveData clears it.
        /// </summary>
        private List<PersistentDataState> m_AllDataStates = new List<PersistentDataState>();

        public MSDKSaveDataService() { }

        public PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate)
        {
            MSDK.msdk_UserProfileDomain userDomain = isPrivate ? MSDK.msdk_UserProfileDomain.MSDK_UP_PRIVATE : MSDK.msdk_UserProfileDomain.MSDK_UP_PUBLIC;
            Dictionary<string, PersistentData> savedObjects = null;
            if (isPrivate)
                savedObjects = m_PrivateSavedObjects;
            else
                savedObjects = m_PublicSavedObjects;

            PersistentData currentValue = null;
            // A cache hit returns the same object and only updates its auto-update flag. MSDK is
            // read only on the first request for a key in that domain.
            if (!savedObjects.TryGetValue(key, out currentValue))
            {
                string publish = MSDK.UserProfile_GetData(key, userDomain);

                bool callUpdate = false;
                // A key missing from the profile starts as an empty JSON object and is written
                // back at once. The write comes after the cache entry is stored, because
                // SavePersistentValue reads the object from the dictionary.
                if (publish == null)
                {
                    publish = "{}";
                    callUpdate = true;
                }
                JsonReader.Deserialize(publish, 0, typeof(PersistentData));
                // The flusher captures key and isPrivate, so flushing this state always writes
                // this entry into its own domain.
                PersistentDataState savedataState = CreatePersistentDataState(() =>
                {
                    SavePersistentValue(key, isPrivate);
                }, autoUpdate);
                currentValue = PersistentData.CreatePersistentDataFromJSon(publish, savedataState);
                savedObjects[key] = currentValue;

                if (callUpdate)
                    SavePersistentValue(key, isPrivate);
            }
            else
            {
                currentValue.ChangeAutoUpdate(autoUpdate);
            }

            return currentValue;
        }

        #region ResetSaveData
        /// <summary>
        /// Deletes from MSDK only the keys currently cached; profile keys never loaded through
        /// GetPersistentSavedDataValue are left alone. The dictionaries are cleared only after both
        /// loops, because removing entries while enumerating Keys would throw. SaveGameData then
        /// persists the deletions.
        /// </summary>
        public void ResetSaveData()
        {
            foreach (var key in m_PrivateSavedObjects.Keys)
                this.DeletePersistentSavedDataValue(key, true);

            foreach (var key in m_PublicSavedObjects.Keys)
                this.DeletePersistentSavedDataValue(key, false);

            m_PrivateSavedObjects.Clear();
            m_PublicSavedObjects.Clear();
            m_AllDataStates.Clear();

            SendToCloudOrDisk();
        }
       
        void DeletePersistentSavedDataValue(string key, bool isPrivate)
        {
            MSDK.msdk_UserProfileDomain userDomain = isPrivate ? MSDK.msdk_UserProfileDomain.MSDK_UP_PRIVATE : MSDK.msdk_UserProfileDomain.MSDK_UP_PUBLIC;
            MSDK.UserProfile_DeleteData(key, userDomain);
            MSDK.UserProfile_GetData(key, userDomain);
        }
        #endregion ResetSaveData

        void SavePersistentValue(string key, bool isPrivate)
        {
            Dictionary<string, PersistentData> savedObjects = m_PrivateSavedObjects;
            if (!isPrivate)
                savedObjects = m_PublicSavedObjects;

            MSDK.msdk_UserProfileDomain userDomain = isPrivate ? MSDK.msdk_UserProfileDomain.MSDK_UP_PRIVATE : MSDK.msdk_UserProfileDomain.MSDK_UP_PUBLIC;
            // Throws KeyNotFoundException if the key is not cached in the given domain. Within
            // this class it is reached only after the entry has been stored.
            MSDK.UserProfile_UpdateData(key, JsonWriter.Serialize(savedObjects[key]), userDomain);
        }

        public void FlushToMSDKMem()
        {
            foreach (var item in m_AllDataStates)
                item.Flush();

        }

        public void SendToCloudOrDisk()
        {
            MSDK.UserProfile_SaveGameData();
        }

      

        private PersistentDataState CreatePersistentDataState(PersistentDataState.FlushDelegate flusher, bool autoUpdate)
        {
            PersistentDataState state = new PersistentDataState(flusher, autoUpdate);
            m_AllDataStates.Add(state);
            return state;
        }

       
        #region SaveDataUtils
        /// <summary>
        /// Get Saved objects from string
        /// </summary>
        public static List<string> ParseSaveObjects(string saves)
        {
            // For example, "[ {a:1}, {b:{c:2}} ]" yields "{a:1}" and "{b:{c:2}}". Each element
            // comes back as raw text and is not deserialized.
            StringReader read = new StringReader(saves);

            TrimWhitespace(read);
            // Read returns -1 on empty input, which is no '[' and gives an empty list.
            char ch = (char)read.Read();

            List<string> savesObj = new List<string>();

            if (ch == '[')
            {
                while (true)
                {
                    TrimWhitespace(read);
                    // Any element that is not an object ends parsing and returns what has been
                    // collected so far. This includes end of input, where Peek returns -1.
                    if ((char)read.Peek() == '{')
                    {
                        string saveObject = ParseObj(read);
                        if (saveObject != null)
                            savesObj.Add(saveObject);
                    }
                    else
                    {
                        return savesObj;
                    }

                    TrimWhitespace(read);
                    if ((char)read.Peek() == ']')
                    {
                        break;
                    }
                    else
                    {
                        // A character other than ']' or ',' is left unread. The next pass sees
                        // that it is not '{' and returns.
                        if ((char)read.Peek() == ',')
                        {
                            read.Read();
                            continue;
                        }
                    }
                }
            }
            return savesObj;
        }

        /// <summary>
        /// Copies one object starting at '{', counting every brace character to find the matching
        /// '}', including braces inside quoted strings. Tracing "{a{b}}": the count starts at 1 for
        /// the opening brace, rises to 2 at the inner '{', then drops to 1 and 0 at the two closing
        /// braces. The final '}' is appended before the loop ends. Returns null if input ends
        /// first, and the caller skips null.
        /// </summary>
        static string ParseObj(StringReader reader)
        {
            StringBuilder objectText = new StringBuilder("");

            if (Convert.ToChar(reader.Peek()) != '{')
            {
                return null;
            }
            int braceCount = 1;
            while (0 < braceCount)
            {
                objectText.Append(Convert.ToChar(reader.Read()));

                if (reader.Peek() != -1)
                {
                    char next = Convert.ToChar(reader.Peek());

                    if (next == '{')
                    {
                        ++braceCount;
                    }
                    if (next == '}')
                    {
                        --braceCount;
                        if (braceCount == 0)
                        {
                            objectText.Append(Convert.ToChar(reader.Read()));
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            return objectText.ToString();
        }

        static void TrimWhitespace(StringReader src)
        {
            while ((char.IsWhiteSpace((char)src.Peek())))
            {
                src.Read();
                // Stops at end of input.
                if (src.Peek() == -1)
                {
                    break;
                }
            }
        }

        #endregion SaveDataUtils
    }
}
