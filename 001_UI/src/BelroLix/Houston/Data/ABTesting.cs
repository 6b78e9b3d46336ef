using System.Collections.Generic;
using JsonFx.Json;

namespace BelroLix.Houston.Data
{
    /// <summary>
    /// The A/B test groups handed out by the remote config: a JSON object of test name to group.
    /// </summary>
    public class ABTesting
    {
        private Dictionary<string, string> m_Groups = new Dictionary<string, string>();

        /// <summary>
        /// An empty or missing config leaves the player in no test.
        /// </summary>
        public void Init(string json)
        {
            m_Groups.Clear();
            if (!string.IsNullOrEmpty(json))
            {
                m_Groups = JsonReader.Deserialize<Dictionary<string, string>>(json) ?? m_Groups;
            }
        }

        /// <summary>
        /// The group the player is in for a test, or null when the config names no such test.
        /// </summary>
        public string GetGroup(string testName)
        {
            string group;
            return m_Groups.TryGetValue(testName, out group) ? group : null;
        }
    }
}
