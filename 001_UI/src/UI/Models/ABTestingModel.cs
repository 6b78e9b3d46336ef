using BelroLix.Domain;
using BelroLix.Houston.Data;

namespace UI.Models
{
	/// <summary>
	/// The player's A/B test groups. The first group the remote config gives for a test is saved
	/// and kept, so a player stays in one group even when the config changes later.
	/// </summary>
	public class ABTestingModel
	{
		private const string k_GroupKeyPrefix = "ab_group_";

		private PersistentData m_PersistentData;
		private ABTesting m_ABTesting;

		public ABTestingModel(PersistentData persistentData, DataContainer dCont, ABTesting abTesting)
		{
			m_PersistentData = persistentData;
			m_ABTesting = abTesting;
		}

		/// <summary>
		/// Takes the config fetched this session; saved groups stay as they are.
		/// </summary>
		public void InitModel(ABTesting abTesting)
		{
			m_ABTesting = abTesting;
		}

		/// <summary>
		/// The saved group, else the config's group (then saved); null when the player is in no
		/// group for the test.
		/// </summary>
		public string GetGroup(string testName)
		{
			string group = m_PersistentData.GetValue<string>(k_GroupKeyPrefix + testName, null);
			if (group == null && m_ABTesting != null)
			{
				group = m_ABTesting.GetGroup(testName);
				if (group != null)
				{
					m_PersistentData.SetValue(k_GroupKeyPrefix + testName, group);
				}
			}
			return group;
		}
	}
}
