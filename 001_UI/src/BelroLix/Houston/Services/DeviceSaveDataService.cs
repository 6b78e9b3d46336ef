/*
 * Keeps named save objects in two in-memory maps, private and public, and mirrors each one as a
 * JSON file named after its key under a save folder built from the cache path given to the
 * constructor. At startup the files on disk are loaded into the maps. Each object gets a flush
 * callback that rewrites its own file, and FlushToDisk runs every callback. A cloud download
 * overwrites the local files with text fetched per key through MSDK. An upload sends each object's
 * JSON per key, then waits for the MSDK save and reports success or failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using BelroLix.Domain;
using JsonFx.Json;

namespace BelroLix.Houston.Services
{
	public class DeviceSaveDataService
	{
		/// <summary>
		/// Holds a relative name until the constructor prefixes it, after which it and the two
		/// folder fields below are full paths.
		/// </summary>
		private string m_CachedSaveFolder = "GameSave/";
		private string m_PrivatePath = "Private/"; 
		private string m_PublicPath = "Public/"; 
		private Dictionary<string, PersistentData> m_PrivateSavedObjects = new Dictionary<string, PersistentData>();
		private Dictionary<string, PersistentData> m_PublicSavedObjects = new Dictionary<string, PersistentData>();
		/// <summary>
		/// Every flush state created by this service, kept so FlushToDisk can reach each one.
		/// </summary>
		private List<PersistentDataState> m_AllDataStates = new List<PersistentDataState>();
		/// <summary>
		/// Null until GetSaveDataFromCloud fills it, and ReplaceLocalSaveWithCloudSave reads it, so
		/// the download must run first.
		/// </summary>
		private Dictionary<string, string> m_CloudSavePrivate;
		private Dictionary<string, string> m_CloudSavePublic;
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Need to preserve existing functionality.")]	
		public DeviceSaveDataService(string httpResponseCachePath)
		{
			// The game state gets its own subfolder below the HTTP response cache path
			this.m_CachedSaveFolder = httpResponseCachePath + "/" + this.m_CachedSaveFolder;
			
			// Private and public saves live in separate subfolders
			this.m_PrivatePath = this.m_CachedSaveFolder + this.m_PrivatePath;
			// For example, a cache path "cache" gives "cache/GameSave/Private/" and
			// "cache/GameSave/Public/".
			this.m_PublicPath = this.m_CachedSaveFolder + this.m_PublicPath;
			// Loading must come after the paths are built, because it reads from and creates these
			// folders.
			this.PopulateGameDataFromCache();			
		}

		public void ResetSaveData()
		{
			this.m_PrivateSavedObjects.Clear();
			this.m_PublicSavedObjects.Clear();
			this.m_AllDataStates.Clear();
			this.FlushToDisk();
			Array.ForEach(Directory.GetFiles(this.m_PrivatePath), File.Delete);
			Array.ForEach(Directory.GetFiles(this.m_PublicPath), File.Delete);
		}

		/// <summary>
		/// The key is used directly as the file name; a key not in the chosen map returns without
		/// writing anything.
		/// </summary>
		private void SavePersistentValue(string key, bool isPrivate)
        {
            var dictionary = this.m_PrivateSavedObjects;
			var folderPath = this.m_PrivatePath;
            if (!isPrivate)
            {
                dictionary = this.m_PublicSavedObjects;
				folderPath = this.m_PublicPath;
            }

            PersistentData data = null;

            if (!dictionary.TryGetValue(key, out data))
            {
                return;
            }
            
			// The whole object is serialised to JSON at folder + key, replacing any earlier
			// contents.
			using (JsonWriter writer = new JsonWriter(folderPath + key))
			{
				writer.Write(dictionary[key]);
			} 
        }
        /// <summary>
        /// Registering the state is what lets FlushToDisk write this object later.
        /// </summary>
        private PersistentDataState CreatePersistentDataState(PersistentDataState.FlushDelegate flusher, bool autoUpdate)
        {
            PersistentDataState state = new PersistentDataState(flusher, autoUpdate);
            if (state != null)
            {
                this.m_AllDataStates.Add(state);
            }

            return state;
        }
        public void FlushToDisk()
        {
            foreach (var state in this.m_AllDataStates)
            {
                state.Flush();
            }
        }

		/// <summary>
		/// Returns the existing object for the key and applies the new autoUpdate flag to it, or
		/// creates an object from "{}" and stores it, so repeated calls with the same key and map
		/// return the same instance.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Need to preserve existing functionality.")]	
		public PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate)
        {
            Dictionary<string, PersistentData> dictionary = (isPrivate) ? this.m_PrivateSavedObjects : this.m_PublicSavedObjects;
            
            PersistentData data = null;
            if (!dictionary.TryGetValue(key, out data))
            {
                // The lambda captures key and isPrivate, so a later flush writes to the matching
                // folder and file.
                PersistentDataState state = this.CreatePersistentDataState(() => { this.SavePersistentValue(key, isPrivate); }, autoUpdate);
                data = PersistentData.CreatePersistentDataFromJSon("{}", state);
                if (data != null)
                {
                    dictionary[key] = data;
                }
            }
            else
            {
                data.ChangeAutoUpdate(autoUpdate);
            }

            return data;
        }

		/// <summary>
		/// Fetches only the keys already in the maps. This means objects that were never loaded or
		/// requested are not downloaded.
		/// </summary>
		public void GetSaveDataFromCloud(OnAsynCallCompleteDel callback, bool setDirty = false, bool autoUpdate = false)
        {
			m_CloudSavePrivate = new Dictionary<string,string>();
			m_CloudSavePublic = new Dictionary<string,string>();
			
			var pKeys = m_PrivateSavedObjects.Keys.ToList();
			foreach (string id in pKeys)
			{
				string cloudData = MSDK.UserProfile_GetData(id, MSDK.msdk_UserProfileDomain.GAME_REGION_DATA);
				// A missing cloud value becomes "{}", so every known key still gets a file
				// written.
				if (cloudData == null)
					cloudData = "{}";
				m_CloudSavePrivate.Add(id, cloudData);
			}
			
			var puKeys = m_PublicSavedObjects.Keys.ToList();
			foreach (string id in puKeys)
			{
				string cloudData = MSDK.UserProfile_GetData(id, MSDK.msdk_UserProfileDomain.PUBLIC_DATA);
				if (cloudData == null)
					cloudData = "{}";
				m_CloudSavePublic.Add(id, cloudData);
			}
			
			this.ReplaceLocalSaveWithCloudSave();
			
			if (callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// Any exception while clearing the folders is swallowed and the writes still run. Only the
		/// files change; the in-memory objects keep their old values until they are loaded again.
		/// </summary>
		public void ReplaceLocalSaveWithCloudSave()
		{
			try
			{
				DirectoryInfo directory = new DirectoryInfo(m_PrivatePath);
				directory.GetFiles().ToList().ForEach(delegate (FileInfo file) {
					file.Delete();
				});
				directory = new DirectoryInfo(m_PublicPath);
				directory.GetFiles().ToList().ForEach(delegate (FileInfo file) {
					file.Delete();
				});
			}
			catch (Exception)
			{
			}
			SaveDataToFiles(m_CloudSavePrivate, m_PrivatePath);
			SaveDataToFiles(m_CloudSavePublic, m_PublicPath);
		}
		
		private void SaveDataToFiles(Dictionary<string,string> dictionary, string path)
		{
			dictionary.Keys.ToList().ForEach(key => 
	            {
	                // FileMode.Create truncates an existing file, so each key's file holds exactly
	                // the downloaded text in UTF-8.
	                using (Stream fileStream = new FileStream(path+key, FileMode.Create, FileAccess.Write, FileShare.Read))
	                using (var sw = new StreamWriter(fileStream, Encoding.UTF8))
	                {  
	                    sw.Write(dictionary[key]);
	                }
	            });
		}
		
		/// <summary>
		/// Sends the current in-memory objects, not the files on disk, so unflushed changes are
		/// included.
		/// </summary>
		public void UploadToCloud(OnAsynCallCompleteStatusDel callback)
		{
			var pKeys = m_PrivateSavedObjects.Keys.ToList();
			foreach (string id in pKeys)
			{
				string data = JsonWriter.Serialize(m_PrivateSavedObjects[id]);
				MSDK.UserProfile_UpdateData(id, data, MSDK.msdk_UserProfileDomain.GAME_REGION_DATA);
			}

			var puKeys = m_PublicSavedObjects.Keys.ToList();
			foreach (string id in puKeys)
			{
				string data = JsonWriter.Serialize(m_PublicSavedObjects[id]);
				MSDK.UserProfile_UpdateData(id, data, MSDK.msdk_UserProfileDomain.PUBLIC_DATA);
			}
			
			this.UploadGameDataToCloudSync(callback);
		}

		/// <summary>
		/// Blocks the calling thread until the save status reads ON, then maps S_OK to SUCCESS and
		/// any other result to FAILED. The callback is invoked without a null check.
		/// </summary>
		private void UploadGameDataToCloudSync(OnAsynCallCompleteStatusDel callback)
		{
			MSDK.UserProfile_SaveGameData();
			while (MSDK.UserProfile_SaveGameDataOnlineStatus() != MSDK.msdk_Status.ON);

			MSDK.msdk_Result result = MSDK.UserProfile_SaveGameDataOnlineResult();
			
			if (result != MSDK.msdk_Result.S_OK)
			{
				callback(AsynCallStatus.FAILED);
			}
			else
			{
				callback(AsynCallStatus.SUCCESS);
			}
		}

		/// <summary>
		/// If the base folder exists, each file in both subfolders is loaded with its file name as
		/// the key. Otherwise empty maps are set and the folders are created.
		/// </summary>
		private void PopulateGameDataFromCache()
		{
			bool hasEmptyPath = true;
			
			if (Directory.Exists(this.m_CachedSaveFolder))
            {
                // Assumes both subfolders exist whenever the base folder does, since GetFiles on a
                // missing folder throws.
                var files = Directory.GetFiles(this.m_PrivatePath);
                foreach (string filePath in files)
                {
                    string content = File.ReadAllText(filePath);
                    // Private files with empty content are skipped, so they get no object or flush
                    // state.
                    if (!string.IsNullOrEmpty(content))
                    {
						var key = Path.GetFileName(filePath);
						PersistentDataState state = this.CreatePersistentDataState(() => { this.SavePersistentValue(key, true); }, false);
                        
                        this.m_PrivateSavedObjects[key] = PersistentData.CreatePersistentDataFromJSon(content, state); 
                    }
                }

                files = Directory.GetFiles(this.m_PublicPath);
                foreach (string filePath in files)
                {
                    string content = File.ReadAllText(filePath);
                    if (content != null)
                    {
                        var key = Path.GetFileName(filePath);
                        // Loaded objects start with autoUpdate off until
                        // GetPersistentSavedDataValue changes it.
                        PersistentDataState state = this.CreatePersistentDataState(() => { this.SavePersistentValue(key, false); }, false);
                        this.m_PublicSavedObjects[key] = PersistentData.CreatePersistentDataFromJSon(content, state);
                    }
                }
				
				hasEmptyPath = false;
			}
	
			if (hasEmptyPath)
			{
				this.m_PrivateSavedObjects = new Dictionary<string, PersistentData>();
				this.m_PublicSavedObjects = new Dictionary<string, PersistentData>();            
				Directory.CreateDirectory(this.m_CachedSaveFolder);
				Directory.CreateDirectory(this.m_PrivatePath);
				Directory.CreateDirectory(this.m_PublicPath);
			}
		}
	}
}
