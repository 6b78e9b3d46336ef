/*
 * On scene start, when the online service facade asks for a save reset or a cloud save fetch,
 * clears SVG atlases and unloads unused assets. Once the unload finishes, it wipes saved data and
 * quits if a reset was requested, and fetches and flushes the cloud save, quitting when that
 * completes, if a fetch was requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class ResetToLoadingScene : MonoBehaviour
{
	void Start ()
	{
		if( Assets.Scripts.OnlineServiceFacade.instance.resetSaves || Assets.Scripts.OnlineServiceFacade.instance.fetchGameSaveDataFromCloud )
		{
			SVGAtlas.ClearAll();
			var op = Resources.UnloadUnusedAssets();
			this.StartCoroutine(OnResourcesUnloadComplete(op));
		}
	}

	IEnumerator OnResourcesUnloadComplete( AsyncOperation op )
	{
		while( !op.isDone ) { yield return null; }
		if( Assets.Scripts.OnlineServiceFacade.instance.resetSaves )
		{
			Assets.Scripts.OnlineServiceFacade.instance.NukeSavedData();
			Application.Quit();
		}
		if( Assets.Scripts.OnlineServiceFacade.instance.fetchGameSaveDataFromCloud )
		{
			Assets.Scripts.OnlineServiceFacade.instance.FetchAndFlushGameSaveDataFromCloud( () => { OnFetchAndFlushGameSaveDataFromCloudComplete(); } );
		}
	}

	void OnFetchAndFlushGameSaveDataFromCloudComplete()
	{
		Application.Quit();
	}
}
