using System.Collections.Generic;
using BelroLix.Domain;
using JsonFx.Json;

namespace BelroLix.Houston.DataModel
{
	/// <summary>
	/// The game's whole save: its private and public records by key.
	/// </summary>
	public class GameSaveData
	{
		public Dictionary<string, PersistentData> privateSavedObjects = new Dictionary<string, PersistentData>();
		public Dictionary<string, PersistentData> publicSavedObjects = new Dictionary<string, PersistentData>();

		/// <summary>
		/// The save as the JSON that is uploaded.
		/// </summary>
		public override string ToString()
		{
			return JsonWriter.Serialize(this);
		}
	}
}
