// Stand-in for the native online SDK behind 002_part's MSDK.cs: the social network (one local
// guest user, signed in and out for real), the user profile with its game data per key and domain
// (one file each under persistentDataPath/MSDK/GameData), and the Ubiservices set-up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

public partial class MSDK
{
	private static bool s_Connected;
	private static IntPtr s_MyInfo;
	private static IntPtr s_Permissions;
	private static Dictionary<msdk_UserProfileDomain, Dictionary<string, string>> s_GameData;
	private static string s_AccessToken;
	private static IntPtr s_TokenAnswer;
	private static IntPtr s_FederatedIdAnswer;
	private static IntPtr s_GameDataAnswer;
	private static IntPtr s_LocalSaveAnswer;
	private static string s_SelectedFederatedId;
	private static char s_MergeAnswer;
	private static bool s_Unregistered;
	private static long[] s_ProfilePointers;
	private static string[] s_UbiservicesConfig;
	private static long s_AuthPointer;

	#region Social Connection

	/// <summary>
	/// The guest is the one user of every network; "no network" is never connected.
	/// </summary>
	public static char SocialConnection_IsConnected(msdk_NetworkId networkId)
	{
		State();
		return s_Connected && networkId != msdk_NetworkId.MSDK_NONE ? MSDK_TRUE : MSDK_FALSE;
	}

	public static void SocialConnection_CallAutoConnect()
	{
		SocialConnection_CallConnect(msdk_NetworkId.MSDK_NETWORKID_PLAYER);
		Complete("autoConnect", ResultOf("connect:" + msdk_NetworkId.MSDK_NETWORKID_PLAYER));
	}

	public static msdk_Status SocialConnection_StatusAutoConnect()
	{
		return StatusOf("autoConnect");
	}

	public static void SocialConnection_ReleaseAutoConnect()
	{
		Release("autoConnect");
	}

	public static void SocialConnection_CallConnect(msdk_NetworkId networkId)
	{
		State();
		bool known = networkId != msdk_NetworkId.MSDK_NONE;
		s_Connected |= known;
		Complete("connect:" + networkId, known ? msdk_Result.SUCCESS : msdk_Result.MSDK_ERROR_NET_NOT_CONNECTED);
	}

	public static msdk_Status SocialConnection_StatusConnect(msdk_NetworkId networkId)
	{
		return StatusOf("connect:" + networkId);
	}

	public static msdk_Result SocialConnection_ResultConnect(msdk_NetworkId networkId)
	{
		return ResultOf("connect:" + networkId);
	}

	public static void SocialConnection_ReleaseConnect(msdk_NetworkId networkId)
	{
		Release("connect:" + networkId);
	}

	public static void SocialConnection_Logout(msdk_NetworkId networkId)
	{
		s_Connected = false;
	}

	private static IntPtr SocialConnection_GetMyInfo(msdk_NetworkId networkId)
	{
		NativeFree<msdk_UserInfo>(s_MyInfo);
		s_MyInfo = SocialConnection_IsConnected(networkId) == MSDK_TRUE ? NativeCopy(GuestInfo()) : IntPtr.Zero;
		return s_MyInfo;
	}

	/// <summary>
	/// The guest grants no permissions: an empty list of strings.
	/// </summary>
	private static IntPtr SocialConnection_GetUserPermissions(msdk_NetworkId networkId)
	{
		NativeFree<Array_msdk_Object>(s_Permissions);
		s_Permissions = NativeCopy(new Array_msdk_Object());
		return s_Permissions;
	}

	private static msdk_UserInfo GuestInfo()
	{
		msdk_UserInfo info = new msdk_UserInfo();
		info.userId = State().userId;
		info.federatedId = s_State.federatedId;
		info.username = s_State.username;
		return info;
	}

	#endregion
	#region User Profile

	/// <summary>
	/// Signs the device's profile in: a fresh access token for this run.
	/// </summary>
	public static void UserProfile_CallInit()
	{
		State();
		s_AccessToken = Guid.NewGuid().ToString("N");
		Complete("profileInit", msdk_Result.SUCCESS);
	}

	public static msdk_Status UserProfile_StatusInit()
	{
		return StatusOf("profileInit");
	}

	public static msdk_Result UserProfile_ResultInit()
	{
		return ResultOf("profileInit");
	}

	/// <summary>
	/// Fetches the profile's game data as last saved.
	/// </summary>
	public static void UserProfile_CallGameData()
	{
		State();
		s_GameData = LoadGameData();
		Complete("gameData", msdk_Result.SUCCESS);
	}

	public static msdk_Status UserProfile_StatusGameData()
	{
		return StatusOf("gameData");
	}

	public static void UserProfile_ReleaseGameData()
	{
		Release("gameData");
	}

	/// <summary>
	/// Writes every key the profile holds to its file (and removes the files of deleted keys).
	/// </summary>
	public static void UserProfile_SaveGameData()
	{
		State();
		foreach (KeyValuePair<msdk_UserProfileDomain, Dictionary<string, string>> domain in s_GameData)
		{
			string folder = GameDataFolder(domain.Key);
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(folder))
			{
				if (!domain.Value.ContainsKey(Path.GetFileName(file)))
				{
					File.Delete(file);
				}
			}
			foreach (KeyValuePair<string, string> entry in domain.Value)
			{
				File.WriteAllText(Path.Combine(folder, entry.Key), entry.Value);
			}
		}
		s_State.gameDataSavedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		SaveState();
		Complete("saveGameData", msdk_Result.SUCCESS);
	}

	public static msdk_Status UserProfile_SaveGameDataOnlineStatus()
	{
		return StatusOf("saveGameData");
	}

	public static msdk_Result UserProfile_SaveGameDataOnlineResult()
	{
		return ResultOf("saveGameData");
	}

	public static void UserProfile_OnMergeAction(char merge)
	{
		s_MergeAnswer = merge;
	}

	public static void UserProfile_OnUnregisterAction()
	{
		s_Unregistered = true;
	}

	private static void UserProfile_DefinePointers(long display, long merge, long unregister, long mergeData)
	{
		s_ProfilePointers = new long[] { display, merge, unregister, mergeData };
	}

	private static void UserProfile_OnAccountSelected(IntPtr profile)
	{
		s_SelectedFederatedId = Marshal.PtrToStructure<msdk_ProfileInfo>(profile).federatedId;
	}

	private static IntPtr UserProfile_GetVallaraToken()
	{
		return NativeString(ref s_TokenAnswer, s_AccessToken);
	}

	private static IntPtr UserProfile_GetFederatedId()
	{
		return NativeString(ref s_FederatedIdAnswer, State().federatedId);
	}

	/// <summary>
	/// Puts the value in the profile; UserProfile_SaveGameData writes it.
	/// </summary>
	private static void UserProfile_UpdateGameData(IntPtr key, IntPtr value, msdk_UserProfileDomain domain)
	{
		State();
		s_GameData[domain][Marshal.PtrToStringAnsi(key)] = Marshal.PtrToStringAnsi(value);
	}

	private static void UserProfile_DeleteGameData(IntPtr key, msdk_UserProfileDomain domain)
	{
		State();
		s_GameData[domain].Remove(Marshal.PtrToStringAnsi(key));
	}

	/// <summary>
	/// The value under the key, or a null pointer when the profile has none.
	/// </summary>
	private static IntPtr UserProfile_GetGameData(IntPtr key, msdk_UserProfileDomain domain)
	{
		State();
		string value;
		s_GameData[domain].TryGetValue(Marshal.PtrToStringAnsi(key), out value);
		return NativeString(ref s_GameDataAnswer, value);
	}

	/// <summary>
	/// The profile's game data as one save object, dated (msdk_date, Unix milliseconds) by its last save.
	/// </summary>
	private static IntPtr UserProfile_GetLocalSave()
	{
		State();
		Dictionary<string, object> save = new Dictionary<string, object>();
		save["msdk_date"] = s_State.gameDataSavedAt.ToString();
		save["private"] = s_GameData[msdk_UserProfileDomain.MSDK_UP_PRIVATE];
		save["public"] = s_GameData[msdk_UserProfileDomain.MSDK_UP_PUBLIC];
		return NativeString(ref s_LocalSaveAnswer, JsonConvert.SerializeObject(save));
	}

	private static Dictionary<msdk_UserProfileDomain, Dictionary<string, string>> LoadGameData()
	{
		Dictionary<msdk_UserProfileDomain, Dictionary<string, string>> data = new Dictionary<msdk_UserProfileDomain, Dictionary<string, string>>();
		foreach (msdk_UserProfileDomain domain in new[] { msdk_UserProfileDomain.MSDK_UP_PRIVATE, msdk_UserProfileDomain.MSDK_UP_PUBLIC })
		{
			data[domain] = new Dictionary<string, string>();
			string folder = GameDataFolder(domain);
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					data[domain][Path.GetFileName(file)] = File.ReadAllText(file);
				}
			}
		}
		return data;
	}

	private static string GameDataFolder(msdk_UserProfileDomain domain)
	{
		return Path.Combine(s_Folder, "GameData", domain == msdk_UserProfileDomain.MSDK_UP_PRIVATE ? "Private" : "Public");
	}

	#endregion
	#region Ubiservices

	private static void Ubiservices_ConfigureSDK(IntPtr applicationBuildId, IntPtr gameVersion, IntPtr customData)
	{
		s_UbiservicesConfig = new string[] { Marshal.PtrToStringAnsi(applicationBuildId), Marshal.PtrToStringAnsi(gameVersion), Marshal.PtrToStringAnsi(customData) };
	}

	private static void Ubiservices_DefinePointers(long authCallbackPointer)
	{
		s_AuthPointer = authCallbackPointer;
	}

	#endregion
}
