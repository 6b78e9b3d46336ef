using BelroLix.Houston.DataModel;

namespace BelroLix.Houston.Db
{
	/// <summary>
	/// What the Houston services share: the player's profile, where the Houston services are, the
	/// product, and the save and store they last read.
	/// </summary>
	public class OnlineDataContainer
	{
		public GameSaveData gameSave = new GameSaveData();
		public JsonStoreData storeData;
		public ProfileData profileData = new ProfileData();
		public GameEnvironment gameEnvironment = new GameEnvironment();
		public ProductConfig productConfig = new ProductConfig();

		public class ProfileData
		{
			public bool isOnline;
			public string vallaraAccessToken;
			public string federatedId;
			public string username;
		}

		/// <summary>
		/// The URLs of the Houston services, set from the environment's settings.
		/// </summary>
		public class GameEnvironment
		{
			public string userProfileURL;
			public string leaderBoardURL;
			public string dynamicStoreURL;
		}

		public class ProductConfig
		{
			public int id;
			public string portal;
			public string version;
		}
	}
}
