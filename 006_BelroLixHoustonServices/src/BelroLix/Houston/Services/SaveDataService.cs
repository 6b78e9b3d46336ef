/*
 * Mirrors the game save to a cache folder on disk, with one JSON file per key plus a separate
 * version file, and can reconcile it with a cloud copy. The save is a private and a public
 * dictionary of PersistentData held in the shared database. Every entry gets a PersistentDataState
 * whose flush delegate writes that key back to disk, and all states are kept in one list so
 * FlushToDisk can flush them together. Init must run first: it loads or rebuilds the local save,
 * which guarantees the version entry the file-version counter depends on, and then may fetch the
 * cloud copy. Writing any non-version key increments that counter; the cloud copy is adopted only
 * when its counter is not lower than the local one, and otherwise the local save is uploaded in
 * full.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using BelroLix;
using BelroLix.Core;
using BelroLix.Houston;
using BelroLix.Houston.Db;
using BelroLix.Houston.DataModel;

using JsonFx.Json;
using BelroLix.Domain;
using UnityEngine;

namespace BelroLix.Houston.Services
{
	/// <summary>
	///The Save Data Service 
	/// </summary>
	public class SaveDataService
	{
		
		private RequestManager m_HttpRequester;
		private OnlineDataContainer database;
		/// <summary>
		/// The m_ version key
		/// </summary>
		private readonly string m_VersionKey = "version";
		/// <summary>
		/// The m_ file version key
		/// </summary>
		private readonly string m_FileVersionKey = "fileVersion";


		/// \cond INTERNAL
		private long saveFileVersion
		{
			
			// Depends on the "version" entry in the private dictionary; Init creates it when
			// missing, and a cloud copy is adopted only when it has one.
			get 
			{
				// The Key value always exist
				long currentFileVersion = 0;
				return database.gameSave.privateSavedObjects[m_VersionKey].GetValue(m_FileVersionKey,currentFileVersion );
				
			}
			set
			{
				database.gameSave.privateSavedObjects[m_VersionKey].SetValue(m_FileVersionKey, value);
			}
		}
		/// \endcond



		/// <summary>
		///The saveable elements state service
		/// </summary>
		private List<PersistentDataState> m_AllDataStates = new List<PersistentDataState>();

		/// <summary>
		/// The m_ cached save folder
		/// </summary>
		private string m_CachedSaveFolder ="GameSave/";
		/// <summary>
		/// The m_ private path
		/// </summary>
		private string m_PrivatePath ="Private/";
		/// <summary>
		/// The m_ public path
		/// </summary>
		private string m_PublicPath ="Public/";


		/// <summary>
		/// Initializes a new instance of the <see cref="BelroLix.Houston.Services.SaveDataService"/> class.
		/// </summary>
		/// <param name="httpRequester">Http requester.</param>
        /// <param name="db">Db.</param>
		public SaveDataService(RequestManager httpRequester, String httpResponseCachePath,OnlineDataContainer db)
		{
			
			m_HttpRequester = httpRequester;
			database = db;

			// Order matters because the private and public paths build on the already-prefixed
			// root: a cache path "/data" gives "/data/GameSave/", "/data/GameSave/Private/" and
			// "/data/GameSave/Public/".
			m_CachedSaveFolder = httpResponseCachePath+ "/" +m_CachedSaveFolder;
			m_PrivatePath = m_CachedSaveFolder + m_PrivatePath;
			m_PublicPath = m_CachedSaveFolder + m_PublicPath;
		}


		/// <summary>
		/// Init the specified SaveDataService.
		/// </summary>
		public void Init( OnAsynCallCompleteDel onInitComplete , bool cloudSync = false)
		{
			// The local save is loaded first so a cloud reply can be compared against the local
			// file version. Without cloud sync, or while offline, the callback runs synchronously.
			PopulateGameDataFromCache();
			if(database.profileData.isOnline && cloudSync )
			{
				GetSaveDataFromCloud(onInitComplete);
			}
			else 
			{
				onInitComplete();
			}
			
		}

		/// <summary>
		/// The flush to disk so that next time the data are already synched.
		/// </summary>
		public void FlushToDisk()
		{
			// Flushes every state registered through CreatePersistentDataState, in registration
			// order; the list is cleared only when a cloud copy is adopted.
			foreach (PersistentDataState state in m_AllDataStates)
			{
				state.Flush();
			}
		}

		
		/// <summary>
		/// Gets the persistent value,
		/// </summary>
		/// <returns>The persistent value.</returns>
		/// <param name="key">Key.</param>
		/// <param name="isPrivate">If set to <c>true</c> is private.</param>
		public PersistentData GetPersistentValue(string key, bool isPrivate, bool autoUpdate)
		{
			Dictionary<string,PersistentData> persistentData = null;
			
			if( isPrivate)
				persistentData = database.gameSave.privateSavedObjects;
			else 
				persistentData = database.gameSave.publicSavedObjects;
			
			PersistentData data = null;
			// A missing key gets a new empty "{}" entry whose flush writes it under that key and
			// folder. An existing entry keeps its state and only has its auto-update flag changed,
			// so the latest call's flag wins.
			if( !persistentData.TryGetValue(key, out data) )
			{
				PersistentDataState.FlushDelegate flush = () =>{SavePersistentValue(key,isPrivate);};
				PersistentDataState state = CreatePersistentDataState(flush,autoUpdate);
				data = PersistentData.CreatePersistentDataFromJSon("{}",state);
				persistentData[key] = data;
			}
			else
			{
				data.ChangeAutoUpdate(autoUpdate);
			}
			return data;
		}


		#region private functions

		private void GetSaveDataFromCloud(OnAsynCallCompleteDel callback)
		{
			String url = database.gameEnvironment.userProfileURL+
				"?action=game_get"+
					"&productid="+database.productConfig.id+
					"&brimedex_access_token="+database.profileData.vallaraAccessToken;
			// The reply goes to OnSaveGetFromCloudComplete, which decides between adopting the
			// cloud copy and uploading the local one.
			m_HttpRequester.MakeGetRequestAsync(url,(string response,RequestManager.EResponseStatus status)=>{OnSaveGetFromCloudComplete(response,status,callback);});
		}
		/// <summary>
		/// Saves the persistent value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="isPrivate">If set to <c>true</c> is private.</param>
		private void SavePersistentValue(String key, bool  isPrivate)
		{
			Dictionary<string,PersistentData> allData = database.gameSave.privateSavedObjects;
			string path = m_PrivatePath;
			
			if(! isPrivate )  
			{
				allData = database.gameSave.publicSavedObjects;
				path = m_PublicPath;
			}
				

			// Every write of a non-version key first bumps the file-version counter; for example,
			// with the counter at 4, flushing "coins" sets it to 5 and writes Private/coins or
			// Public/coins. The version entry itself is written to the root of the save folder
			// from the private dictionary, whatever isPrivate says.
			if(m_VersionKey != key)
			{
				++saveFileVersion;
				using(JsonWriter jw = new JsonWriter(path+key))
				{
					jw.Write(allData[key]);
				}
			}
			else
			{
				using(JsonWriter jw = new JsonWriter(m_CachedSaveFolder+m_VersionKey))
				{
					jw.Write(database.gameSave.privateSavedObjects[m_VersionKey]);
				}
			}
		}


		/// <summary>
		/// Creates the persistent data state.
		/// </summary>
		/// <returns>The persistent data state.</returns>
		/// <param name="flusher">Flusher.</param>
		/// <param name="autoUpdate">If set to <c>true</c> auto update.</param>
		private PersistentDataState CreatePersistentDataState( PersistentDataState.FlushDelegate flusher, bool autoUpdate)
		{
			PersistentDataState state =  new PersistentDataState(flusher,autoUpdate);
			// Registration is what makes the state reachable from FlushToDisk; states are never
			// removed one by one.
			m_AllDataStates.Add(state);
			return state;
		}
		

		/// <summary>
		/// Persists the game data from disk.
		/// </summary>
		private void PopulateGameDataFromCache()
		{
			// Stays true when the save folder is absent or no version entry was loaded, in which
			// case the local save is rebuilt from scratch.
			bool forceSaveFileReset = true;

			if(Directory.Exists(m_CachedSaveFolder))
			{
				// Starts from an empty save, so only what is found on disk ends up in the reloaded
				// dictionaries.
				database.gameSave = new GameSaveData();
				
				String versionFilePath = m_CachedSaveFolder + m_VersionKey;
				if(File.Exists(versionFilePath))
				{
					String json = File.ReadAllText(versionFilePath);
					database.gameSave.privateSavedObjects[m_VersionKey] = PersistentData.CreatePersistentDataFromJSon( json, 
				                                                                                                          CreatePersistentDataState(()=>{SavePersistentValue(m_VersionKey,true);},false) );
				}
				
				// Expects the Private and Public subfolders to exist whenever the root does, since
				// the reset branch creates all three together. Each file's name becomes its key
				// and its text becomes the entry's JSON.
				string[] filePaths = Directory.GetFiles(m_PrivatePath);
				foreach (string path in filePaths)
				{
					String dataString = File.ReadAllText(path);
					if(dataString != null)
					{
						String key = Path.GetFileName(path);
						database.gameSave.privateSavedObjects[key] = PersistentData.CreatePersistentDataFromJSon(dataString , CreatePersistentDataState(()=>{SavePersistentValue(key,true);},false));
					}
				}

			
				filePaths = Directory.GetFiles(m_PublicPath);
				foreach (string path in filePaths)
				{
					String dataString = File.ReadAllText(path);
					
					if(dataString != null)
					{
						String key = Path.GetFileName(path);
						database.gameSave.publicSavedObjects[key] = PersistentData.CreatePersistentDataFromJSon(dataString , CreatePersistentDataState(()=>{SavePersistentValue(key,false);},false));
					}
				}


				// Only the presence of the version entry decides whether the loaded data is kept
				// or replaced.
				if(database.gameSave.privateSavedObjects.ContainsKey(m_VersionKey))
				{
					forceSaveFileReset = false;
				}
			}

			// Replaces any partially loaded save with a fresh one holding a version entry with
			// fileVersion "0" and a single public placeholder entry; CreateDirectory does nothing
			// for folders that already exist.
			if(forceSaveFileReset)
			{
				String dummyPublicDic = "place_holder";
				String dummyPublicField = "dummy";
				// rebuild all the main file and new save file
				database.gameSave = new GameSaveData();
				Directory.CreateDirectory(m_CachedSaveFolder);
				Directory.CreateDirectory(m_PrivatePath);
				Directory.CreateDirectory(m_PublicPath);
				
				database.gameSave.privateSavedObjects[m_VersionKey] = PersistentData.CreatePersistentDataFromJSon("{}" , CreatePersistentDataState(()=>{SavePersistentValue(m_VersionKey,true);},false));
				database.gameSave.privateSavedObjects[m_VersionKey].SetValue(m_FileVersionKey, 0.ToString());

				// add the default empty public key value so that cloud synch may occur meanwhile avoiding null pointer accessing
				database.gameSave.publicSavedObjects[dummyPublicDic] = PersistentData.CreatePersistentDataFromJSon("{}" , CreatePersistentDataState(()=>{SavePersistentValue(dummyPublicDic,isPrivate:false);},false));
				database.gameSave.publicSavedObjects[dummyPublicDic].SetValue(dummyPublicField,dummyPublicField);
			}


		}

		
		#endregion



		/// <summary>
		/// Need force if true will sync even when cloud version is older.
		/// </summary>
		public void UploadToCloud(OnAsynCallCompleteDel callback, bool full)
		{
			// The whole save, both dictionaries, goes out as one URL-encoded "data" form field in
			// a POST. Passing full adds "&type=full", which the cloud check uses when the local
			// copy must win.
			String gameData = database.gameSave.ToString();
			
			String content ="data="+WWW.EscapeURL(gameData);
			
			String url = database.gameEnvironment.userProfileURL + 
					"?action=game_set"+
					"&productid=" + database.productConfig.id + 
					"&brimedex_access_token=" + database.profileData.vallaraAccessToken;

			if(full)
				url+= "&type=full";

			// Response body and status are ignored, so the callback runs once the request
			// completes, whether or not the upload succeeded.
			m_HttpRequester.MakePostRequestAsync(url, (string response,RequestManager.EResponseStatus status)=>{OnUploadToCloudComplete(callback);}, 
                                                 content, EContentType.URL_ENCODED);
		}

        void OnSaveGetFromCloudComplete(string response, RequestManager.EResponseStatus status,OnAsynCallCompleteDel callback)
        {
			bool success = false;
            // A transport failure marks the profile offline. A successful transport with an
            // unparseable body is treated as a missing cloud copy and leads to a full upload.
            if (status == RequestManager.EResponseStatus.SUCCESS)
            {
				success = true;

				bool needToFullForceResync = false;

				GameSaveData[] parsedData = null;
                try
                {
                    // empty dictionaries may come back as empty arrays
                    StringBuilder sanitizedResponse = new StringBuilder(response);
                    // Example: "\"m_Data\":[]" becomes "\"m_Data\":{}", so these fields
                    // deserialize as dictionaries.
                    sanitizedResponse.Replace("\"m_Data\":[]", "\"m_Data\":{}").Replace("\"m_DataObjects\":[]", "\"m_DataObjects\":{}");
                    parsedData = JsonReader.Deserialize<GameSaveData[]>(sanitizedResponse.ToString());
                }
                catch (Exception)
                {

                }

				if(parsedData == null)
                {
                    needToFullForceResync = true;
                }
				else if(parsedData.Length == 0)
				{
					needToFullForceResync = true;
				}
				else
				{
					// Only the first element of the parsed array is considered. With a local
					// counter of 7 and a cloud counter of 5, the local save is uploaded in full;
					// with local 5 and cloud 5 or 7, the cloud copy is adopted. A fileVersion that
					// fails to parse leaves 0, so any local counter above 0 wins.
					long currentFileVersion = 0;
					if(parsedData[0].privateSavedObjects.ContainsKey(m_VersionKey))
					{
						Int64.TryParse(parsedData[0].privateSavedObjects[m_VersionKey].m_Data[m_FileVersionKey],out currentFileVersion);
						if(currentFileVersion < saveFileVersion)
						{
							needToFullForceResync = true;
						}
					}
					else
					{
						needToFullForceResync = true;
					}
				}

				if(needToFullForceResync)
				{
					
					// The callback is handed on and runs when the upload finishes, not here.
					UploadToCloud(callback,full:true);
				}
				else
				{
					// Clearing drops the states of the replaced local entries, so FlushToDisk no
					// longer reaches them; the adopted entries then get fresh states with
					// auto-update off through PassdownPeristentState.
					m_AllDataStates.Clear();
					database.gameSave = parsedData[0];
                    foreach (var savedObject in database.gameSave.privateSavedObjects)
					{
                        PersistentDataState.FlushDelegate flush = ()=>{SavePersistentValue(savedObject.Key,isPrivate:true);};
						PersistentDataState state = CreatePersistentDataState(flush,false);
                        savedObject.Value.PassdownPeristentState(state);
					}

                    foreach (var savedObject in database.gameSave.publicSavedObjects)
					{
                        PersistentDataState.FlushDelegate flush = ()=>{SavePersistentValue(savedObject.Key,isPrivate:false);};
						PersistentDataState state = CreatePersistentDataState(flush,false);
                        savedObject.Value.PassdownPeristentState(state);
					}

					if(callback != null)
					{
						callback.Invoke();
					}
				}
            }

			if(!success)
			{
				// Init's cloud branch checks this flag, so later Init calls skip the cloud fetch
				// while it stays false.
				database.profileData.isOnline = false;
				if(callback != null)
				{
					callback.Invoke();
				}
			}
            
        }

        void OnUploadToCloudComplete(OnAsynCallCompleteDel callback)
        {
            if (callback != null)
            {
                callback.Invoke();
            }
        }



	}
}
