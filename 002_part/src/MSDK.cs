/*
 * Wraps calls into a native module for leaderboards, social connection, analytics, service setup,
 * user profiles, mail and game sessions. Managed strings are copied to ANSI memory with
 * StringToHGlobalAnsi and passed to an IntPtr overload of the same or a similar name; native
 * results are read back into managed structs and arrays. Native lists arrive as an
 * Array_msdk_Object header with a count and an elem pointer, walked either as inline structs or as
 * pointer slots. Register methods store managed handlers in static fields and hand native code the
 * function pointers of private static trampolines. Mails, sessions and user-access requests are
 * kept in dictionaries by id, so later calls must carry the same id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial class MSDK{
#region Leaderboard

	/// <summary>
	/// Both strings get ANSI copies that are freed only after the native call returns, so the
	/// pointers stay valid for the whole call; the char the overload returns is passed back
	/// unchanged as the process id.
	/// </summary>
	public static char Leaderboard_CallPublishScore(msdk_NetworkId p_networkId, string p_leaderBoardId, string p_value)
	{
		IntPtr leaderBoardWrapped = Marshal.StringToHGlobalAnsi(p_leaderBoardId);
		IntPtr valueWrapped = Marshal.StringToHGlobalAnsi(p_value);
		char processId = Leaderboard_CallPublishScore(p_networkId, leaderBoardWrapped, valueWrapped);
		Marshal.FreeHGlobal(leaderBoardWrapped);
		Marshal.FreeHGlobal(valueWrapped);
		return processId;
	}

	public static void Leaderboard_CallScores(MSDK.msdk_NetworkId p_networkId,
		MSDK.msdk_RequestScope p_scope,
		string p_leaderBoardId, 
		[MarshalAs(UnmanagedType.U4)] uint p_location, 
		[MarshalAs(UnmanagedType.U4)] uint p_length, 
		MSDK.msdk_TimeScope p_timescope)
	{
		// A uint can only be <= 0 when it is 0, so this replaces a start location of 0 with 1
		// (location 0, length 10 asks for location 1, length 10); any other value passes through
		// unchanged.
		if (p_location <= 0)
		{
			p_location = 1;
		}
		IntPtr leaderBoardIdWrapped = Marshal.StringToHGlobalAnsi(p_leaderBoardId);
		// The native entry point here is Leaderboard_CallScoresList; the id copy is freed once it
		// returns.
		Leaderboard_CallScoresList(p_networkId, p_scope, leaderBoardIdWrapped, p_location, p_length, p_timescope);
		Marshal.FreeHGlobal(leaderBoardIdWrapped);
	}

	/// <summary>
	/// Same pattern as the list request: one ANSI copy of the id, a call to
	/// Leaderboard_CallSurroundingScoresList with the count of scores, then the copy is freed.
	/// </summary>
	public static void Leaderboard_CallSurroundingScores(msdk_NetworkId p_networkId,
		msdk_RequestScope p_scope,
		string p_leaderBoardId,
		[MarshalAs(UnmanagedType.U4)] uint p_scoresNumber,
		msdk_TimeScope p_timescope)
	{
		IntPtr leaderBoardIdWrapped = Marshal.StringToHGlobalAnsi(p_leaderBoardId);
		Leaderboard_CallSurroundingScoresList(p_networkId, p_scope, leaderBoardIdWrapped, p_scoresNumber, p_timescope);
		Marshal.FreeHGlobal(leaderBoardIdWrapped);
	}

	/// <summary>
	/// The id is converted inline and handed straight to the native overload, whose result code is
	/// returned as is.
	/// </summary>
	public static msdk_Result Leaderboard_ShowNativeInterface(msdk_NetworkId p_networkId, string p_leaderboardId)
	{
		return Leaderboard_ShowNativeInterface(p_networkId, Marshal.StringToHGlobalAnsi(p_leaderboardId));
	}

	/// <summary>
	/// The native call returns a pointer to a score struct. PtrToStructure turns it into a managed
	/// msdk_UserScore, so later edits to the returned value do not touch that native block.
	/// </summary>
	public static msdk_UserScore Leaderboard_CreateScore(msdk_NetworkId p_service, string p_leaderBoardId, string p_value)
	{
		IntPtr leaderBoardWrapped = Marshal.StringToHGlobalAnsi(p_leaderBoardId);
		IntPtr valueWrapped = Marshal.StringToHGlobalAnsi(p_value);
		IntPtr handle = Leaderboard_CreateScore(p_service, leaderBoardWrapped, valueWrapped);
		Marshal.FreeHGlobal(leaderBoardWrapped);
		Marshal.FreeHGlobal(valueWrapped);
		return (msdk_UserScore)Marshal.PtrToStructure(handle, typeof(msdk_UserScore));
	}

	/// <summary>
	/// No native call is made; the name reaches native code only when the struct is marshalled
	/// again later, for example by Leaderboard_AddGroup or Leaderboard_CallRegisterScore.
	/// </summary>
	public static void Leaderboard_AddName(ref msdk_UserScore p_score, string p_name)
	{
		// msdk_UserScore is a struct, so it comes by reference for the caller's own copy to change.
		p_score.name = p_name;
	}

	public static void Leaderboard_AddGroup(ref msdk_UserScore p_score, string p_group)
	{
		// The score is copied into a new native block, the group goes onto that copy, and the
		// copy is read back into the caller's value.
		IntPtr scoreWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_UserScore)));
		// fDeleteOld is false because the block was just allocated and holds no earlier structure
		// whose fields would need freeing.
		Marshal.StructureToPtr(p_score, scoreWrapped, false);
		IntPtr groupWrapped = Marshal.StringToHGlobalAnsi(p_group);
		Leaderboard_AddGroup(scoreWrapped, groupWrapped);
		// The read-back must come before DestroyStructure, which releases the native copies of the
		// struct's reference fields that this read still uses.
		p_score = (msdk_UserScore)Marshal.PtrToStructure(scoreWrapped, typeof(msdk_UserScore));
		Marshal.FreeHGlobal(groupWrapped);
		// DestroyStructure frees what StructureToPtr allocated for the fields; FreeHGlobal on the
		// next line frees the block itself. Both are needed.
		Marshal.DestroyStructure(scoreWrapped, typeof(msdk_UserScore));
		Marshal.FreeHGlobal(scoreWrapped);
	}

	/// <summary>
	/// The score is marshalled into a native block that lives only for this call, then destroyed
	/// and freed; the char returned by native code is the request id.
	/// </summary>
	public static char Leaderboard_CallRegisterScore(msdk_UserScore p_score)
	{
		IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_UserScore)));
		Marshal.StructureToPtr(p_score, structWrapped, false);
		char requestId = Leaderboard_CallRegisterScore(structWrapped);
		Marshal.DestroyStructure(structWrapped, typeof(msdk_UserScore));
		Marshal.FreeHGlobal(structWrapped);
		return requestId;
	}

	/// <summary>
	/// The v2 form takes signed ints and an options struct and goes to the native
	/// Leaderboard_CallScores overload; unlike the first form, it does not adjust a location of 0.
	/// </summary>
	public static void Leaderboard_CallScoresv2(msdk_NetworkId p_service, string p_leaderBoardId, int p_location, int p_length, msdk_LeaderboardOptions p_options)
	{
		Leaderboard_CallScores(p_service, Marshal.StringToHGlobalAnsi(p_leaderBoardId), p_location, p_length, p_options);
	}

	public static void Leaderboard_CallSurroundingScoresv2(msdk_NetworkId p_service, string p_leaderBoardId, int p_scoresNumber, msdk_LeaderboardOptions p_options)
	{
		Leaderboard_CallSurroundingScores(p_service, Marshal.StringToHGlobalAnsi(p_leaderBoardId), p_scoresNumber, p_options);
	}

	/// <summary>
	/// For 3 players on a 64-bit process, elem is 24 bytes with slots at offsets 0, 8 and 16. Each
	/// slot holds the address of a separate native msdk_UserInfo block. A null players array throws
	/// at players.Length; an empty one gives count 0 and skips the loop.
	/// </summary>
	public static void Leaderboard_CallPlayersScoresv2(msdk_NetworkId p_service, string p_leaderBoardId, msdk_UserInfo[] players, msdk_LeaderboardOptions p_options)
	{
		Array_msdk_Object arr = new Array_msdk_Object();
		arr.count = (uint)players.Length;
		// Builds an array of pointers, one slot per player, each pointing at its own native copy
		// of an msdk_UserInfo. Slots are pointer-sized, IntPtr.Size bytes each.
		arr.elem = Marshal.AllocHGlobal(IntPtr.Size * (int)arr.count);
		IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Array_msdk_Object)));
		// The cursor is kept as a long so the same pointer arithmetic works with 4- and 8-byte
		// pointers.
		long iterator = arr.elem.ToInt64();
		// Each slot receives a pointer written with WriteIntPtr while the cursor steps by IntPtr.Size.
		for (int i = 0; i < arr.count; i++)
		{
			IntPtr tmp = new IntPtr(iterator);
			IntPtr handle = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_UserInfo)));
			Marshal.StructureToPtr(players[i], handle, false);
			Marshal.WriteIntPtr(tmp, handle);
			iterator += IntPtr.Size;
		}
		Marshal.StructureToPtr(arr, ptr, true);
		Leaderboard_CallPlayersScores(p_service, Marshal.StringToHGlobalAnsi(p_leaderBoardId), ptr, p_options);
	}

	/// <summary>
	/// Forwards the status poll for the last v2 score request on that service.
	/// </summary>
	public static msdk_Status Leaderboard_StatusScoresv2(msdk_NetworkId p_service)
	{
		return Leaderboard_StatusScores(p_service);
	}

	/// <summary>
	/// The result is read in two steps: first the header, then count inline msdk_UserScore structs
	/// starting at elem. A zero pointer is treated as an empty list, so the method returns a
	/// zero-length array, not null.
	/// </summary>
	public static msdk_UserScore[] Leaderboard_ResultScoresv2(msdk_NetworkId p_service)
	{
		// Get struct Array<UserScore> * encapsulate in a structure
		IntPtr ptr = Leaderboard_ResultScores(p_service);
		Array_msdk_Object arr;
		if (ptr != IntPtr.Zero)
		{
			arr = (Array_msdk_Object)Marshal.PtrToStructure(ptr, typeof(Array_msdk_Object));
		}
		else
		{
			arr = new Array_msdk_Object();
			arr.count = 0;
		}

		msdk_UserScore[] arrayRecipients = new msdk_UserScore[arr.count];
		if (arr.count > 0)
		{
			// Scores are laid out back to back, so the cursor advances by SizeOf(msdk_UserScore).
			// With count 2 and size S, the structs are read at elem and elem + S. The permission
			// list below uses pointer slots instead.
			long iter = arr.elem.ToInt64(); // start at beggining of pointeurs
			for (uint i = 0; i < arr.count; i++)
			{
				IntPtr tmp = new IntPtr(iter);
				arrayRecipients[i] = (msdk_UserScore)Marshal.PtrToStructure(tmp, typeof(msdk_UserScore));
				iter += Marshal.SizeOf(typeof(msdk_UserScore));
			}
		}
		return arrayRecipients;
	}

	/// <summary>
	/// Forwards the release of the native score results for the service.
	/// </summary>
	public static void Leaderboard_ReleaseScoresv2(msdk_NetworkId p_service)
	{
		Leaderboard_ReleaseScores(p_service);
	}

	/// <summary>
	/// Only requests the stats; the text is read afterwards with Leaderboard_ResultStat.
	/// </summary>
	public static void Leaderboard_CallStats(string p_leaderboardId, msdk_LeaderboardStatType p_type)
	{
		Leaderboard_CallStats(Marshal.StringToHGlobalAnsi(p_leaderboardId), p_type);
	}
	
	/// <summary>
	/// PtrToStringAnsi returns null when native code gives a zero pointer, so callers may receive
	/// null.
	/// </summary>
	public static string Leaderboard_ResultStat()
	{
		return Marshal.PtrToStringAnsi(Leaderboard_ResultStats());
	}
	
#endregion
#region Social Connection

	/// <summary>
	/// Logs the marshalled size of msdk_UserInfo on every call. A zero pointer from native code
	/// yields a default struct with userId set to string.Empty instead of null, so callers can test
	/// userId.
	/// </summary>
	public static msdk_UserInfo SocialConnection_GetInfo(msdk_NetworkId networkId){
		Debug.Log("Size is :" + Marshal.SizeOf(typeof(msdk_UserInfo)));
		IntPtr structWrapped = SocialConnection_GetMyInfo(networkId);
		if (structWrapped != IntPtr.Zero) {
			return (msdk_UserInfo)Marshal.PtrToStructure(structWrapped, typeof(msdk_UserInfo));
		} else {
			msdk_UserInfo temp = new msdk_UserInfo();
			temp.userId = string.Empty;
			return temp;
		}
	}

	/// <summary>
	/// Here elem points to an array of char* slots. Each slot is read with ReadIntPtr and its ANSI
	/// string copied, and the cursor advances by IntPtr.Size. For count 2 on 64-bit, the strings
	/// come from the addresses stored at elem and elem + 8.
	/// </summary>
	public static string[] SocialConnection_GetUserPermission(msdk_NetworkId p_networkId)
	{
		IntPtr structWrapped = SocialConnection_GetUserPermissions(p_networkId);
		Array_msdk_Object arrayWrapped; 
		arrayWrapped = new Array_msdk_Object();
		arrayWrapped = (Array_msdk_Object)Marshal.PtrToStructure(structWrapped, typeof(Array_msdk_Object));
		
		string[] result = new string[arrayWrapped.count];
		long currentPos = 0;  
		
		if (arrayWrapped.count > 0)
		{
			currentPos = arrayWrapped.elem.ToInt64(); 
			for (uint i = 0; i < arrayWrapped.count; i++)
			{
				IntPtr iter = new IntPtr(currentPos);
				result[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(iter));
				currentPos += IntPtr.Size;
			}
		}
		return result;
	}
#endregion
#region Analytics

	/// <summary>
	/// Every dictionary pair is attached to the event id before the send, so the parameters are in
	/// place when Analytics_SendEvent runs. A null dictionary throws in the foreach before anything
	/// is sent.
	/// </summary>
	public static void Analytics_TrackCustomEvt (string p_eventId, Dictionary<string, string> p_params, bool p_isTimed) {
		
		foreach (KeyValuePair<string, string> param in p_params) {
			Analytics_AddEventParameter(p_eventId, param.Key, param.Value);
		}
		
		Analytics_SendEvent(p_eventId, p_isTimed);
	}
	
	/// <summary>
	/// Same order as for a tracked event: the parameters are added first, then the timed event is
	/// ended.
	/// </summary>
	public static void Analytics_EndCustomTimedEvent (string p_eventID, Dictionary<string, string> p_params) {
		
		foreach (KeyValuePair<string, string> param in p_params) {
			Analytics_AddEventParameter(p_eventID, param.Key, param.Value);
		}
		
		Analytics_EndEvent(p_eventID);
	}
	
	/// <summary>
	/// Only the value is a string; the event and parameter enums are passed as is, and the value's
	/// ANSI copy is freed after the call.
	/// </summary>
	public static void Analytics_AddParamFbString(MSDK_FACEBOOK_EVENT p_eventId, MSDK_FACEBOOK_PARAM p_param, string p_value)
	{
		IntPtr valueWrapped = Marshal.StringToHGlobalAnsi(p_value);
		Analytics_AddParamFbString(p_eventId, p_param, valueWrapped);
		Marshal.FreeHGlobal(valueWrapped);
	}
	
	/// <summary>
	/// The token copy lives only for the duration of the native call.
	/// </summary>
	public static void Analytics_SetDNAToken(string p_token, msdk_VallaraServicesTokenType p_type)
	{
		IntPtr tokenWrapped = Marshal.StringToHGlobalAnsi(p_token);
		Analytics_SetDNAToken(tokenWrapped, p_type);
		Marshal.FreeHGlobal(tokenWrapped);
	}
	
	public static void Analytics_AddDNAStartEventParameter(string p_key, string p_value)
	{
		Analytics_AddDNAStartEventParameter(Marshal.StringToHGlobalAnsi(p_key), Marshal.StringToHGlobalAnsi(p_value));
	}
	
	/// <summary>
	/// Used once per pair by Analytics_TrackCustomEvt and Analytics_EndCustomTimedEvent; all three
	/// ANSI copies are freed after the native call.
	/// </summary>
	public static void Analytics_AddEventParameter(string p_eventId, string p_key, string p_value)
	{
		IntPtr eventIdWrapped = Marshal.StringToHGlobalAnsi(p_eventId);
		IntPtr keyWrapped = Marshal.StringToHGlobalAnsi(p_key);
		IntPtr valueWrapped = Marshal.StringToHGlobalAnsi(p_value);
		Analytics_AddEventParameter(eventIdWrapped, keyWrapped, valueWrapped);
		Marshal.FreeHGlobal(eventIdWrapped);
		Marshal.FreeHGlobal(keyWrapped);
		Marshal.FreeHGlobal(valueWrapped);
	}
	
	/// <summary>
	/// The typed variants convert only the event id and key; the number is passed by value.
	/// </summary>
	public static void Analytics_AddEventParameterInt(string p_eventId, string p_key, int p_value)
	{
		Analytics_AddEventParameterInt(Marshal.StringToHGlobalAnsi(p_eventId), Marshal.StringToHGlobalAnsi(p_key), p_value);
	}
	
	public static void Analytics_AddEventParameterUInt(string p_eventId, string p_key, uint p_value)
	{
		Analytics_AddEventParameterUInt(Marshal.StringToHGlobalAnsi(p_eventId), Marshal.StringToHGlobalAnsi(p_key), p_value);
	}
	
	public static void Analytics_AddEventParameterFloat(string p_eventId, string p_key, float p_value)
	{
		Analytics_AddEventParameterFloat(Marshal.StringToHGlobalAnsi(p_eventId), Marshal.StringToHGlobalAnsi(p_key), p_value);
	}
	
	/// <summary>
	/// The bool becomes the MSDK_TRUE or MSDK_FALSE constant expected by the native signature.
	/// </summary>
	public static void Analytics_SendEvent(string p_eventId, bool p_isTimed)
	{
		IntPtr eventIdWrapped = Marshal.StringToHGlobalAnsi(p_eventId);
		Analytics_SendEvent(eventIdWrapped, p_isTimed ? MSDK_TRUE : MSDK_FALSE);
		Marshal.FreeHGlobal(eventIdWrapped);
	}
	
	/// <summary>
	/// Same conversion as Analytics_SendEvent, with the target service also passed through.
	/// </summary>
	public static void Analytics_SendEventOnService(string p_eventId, bool p_isTimed, msdk_Service p_service)
	{
		Analytics_SendEventOnService(Marshal.StringToHGlobalAnsi(p_eventId), p_isTimed ? MSDK_TRUE : MSDK_FALSE, p_service);
	}
	
	public static void Analytics_EndEvent(string p_eventId)
	{
		Analytics_EndEvent(Marshal.StringToHGlobalAnsi(p_eventId));
	}
#endregion
#region Ubiservices
	/// <summary>
	/// The three configuration strings are converted in argument order and passed in one call.
	/// </summary>
	public static void Ubiservices_ConfigureSDK(string p_applicationBuildId, string p_gameStartEventGameVersion, string p_gameStartEventCustomData)
	{
		Ubiservices_ConfigureSDK(Marshal.StringToHGlobalAnsi(p_applicationBuildId), Marshal.StringToHGlobalAnsi(p_gameStartEventGameVersion), Marshal.StringToHGlobalAnsi(p_gameStartEventCustomData));
	}
	
	private static authDelegate s_AuthDelegate;

	/// <summary>
	/// Registering replaces any earlier handler in authCallback. The trampoline's pointer is passed
	/// as a 64-bit integer via ToInt64, so one native signature serves both 32- and 64-bit
	/// processes.
	/// </summary>
	public static void Ubiservices_RegisterAuthCallback(Ubiservices_AuthCallback p_callback)
	{
		authCallback = p_callback;
		// The delegate passed to native code must stay alive for as long as native code may call
		// it, because the garbage collector can reclaim a delegate that nothing managed
		// references; the static field keeps it.
		s_AuthDelegate = new authDelegate(AuthCallback);
		IntPtr functionPtr = Marshal.GetFunctionPointerForDelegate (s_AuthDelegate);
		Ubiservices_DefinePointers(functionPtr.ToInt64());
	}

	/// <summary>
	/// MonoPInvokeCallback marks the static method as callable from native code under Unity's
	/// ahead-of-time compilation. The trampoline turns the token, ticket and message pointers into
	/// strings, passes the error code and facade pointer unchanged, and drops the call when no
	/// handler is set.
	/// </summary>
	[MonoPInvokeCallback(typeof(authDelegate))]
	private static void AuthCallback(IntPtr p_token, IntPtr p_ticket,
		[MarshalAs(UnmanagedType.I4)] Int32 p_errorCode, IntPtr p_errorMessage, IntPtr p_facade)
	{
		if (authCallback != null)
		{
			authCallback(Marshal.PtrToStringAnsi(p_token), Marshal.PtrToStringAnsi(p_ticket), p_errorCode, Marshal.PtrToStringAnsi(p_errorMessage), p_facade);
		}
	}
#endregion
#region User Profile
	/// <summary>
	/// Only stores the handler. The native hook is MergeDataCallback, installed by
	/// UserProfile_RegisterWindowCallbacks, which reads this field at call time, so the two
	/// registrations may happen in either order.
	/// </summary>
	public static void Userprofile_RegisterMergeCallback(UserProfile_MergeData p_callback)
	{
		mergeDataCallback = p_callback;
	}

	private static displayAccountDelegate s_DisplayAccDelegate;
	private static mergeAccountsDelegate s_MergeDelegate;
	private static unregisterAccountDelegate s_UnregDelegate;
	private static mergeDataDelegate s_MergeDataDelegate;

	/// <summary>
	/// All four function pointers, including the merge-data trampoline, are sent in a single call.
	/// Calling this again replaces the handlers and the kept delegates together.
	/// </summary>
	public static void UserProfile_RegisterWindowCallbacks(
		UserProfile_DisplayAccountSelection p_displayCallback,
		UserProfile_DisplayMergeAccounts p_mergeCallback,
		UserProfile_DisplayUnregisterAccount p_unregisterCallback)
	{
		displayCallback = p_displayCallback;
		mergeCallback = p_mergeCallback;
		unregisterCallback = p_unregisterCallback;
		//Create delegates to pass to native module; the static fields keep them alive for its calls
		s_DisplayAccDelegate = new displayAccountDelegate(DisplayCallback);
		IntPtr displayFunctionPtr = Marshal.GetFunctionPointerForDelegate (s_DisplayAccDelegate);
		s_MergeDelegate = new mergeAccountsDelegate(MergeCallback);
		IntPtr mergeFunctionPtr = Marshal.GetFunctionPointerForDelegate (s_MergeDelegate);
		s_UnregDelegate = new unregisterAccountDelegate(UnregisterCallback);
		IntPtr unregFunctionPtr = Marshal.GetFunctionPointerForDelegate (s_UnregDelegate);
		s_MergeDataDelegate = new mergeDataDelegate(MergeDataCallback);
		IntPtr mergeDataFunctionPtr = Marshal.GetFunctionPointerForDelegate (s_MergeDataDelegate);
		UserProfile_DefinePointers(displayFunctionPtr.ToInt64(), mergeFunctionPtr.ToInt64(), unregFunctionPtr.ToInt64(), mergeDataFunctionPtr.ToInt64());
	}

	/// <summary>
	/// Both native profiles are copied into managed structs before the handler runs, so the handler
	/// never sees raw pointers.
	/// </summary>
	[MonoPInvokeCallback(typeof(mergeAccountsDelegate))]
	private static void MergeCallback(IntPtr p_currentProfile, IntPtr p_newProfile)
	{
		if (mergeCallback != null)
		{
			msdk_ProfileInfo profCurrent = (msdk_ProfileInfo)Marshal.PtrToStructure(p_currentProfile, typeof(msdk_ProfileInfo));
			msdk_ProfileInfo profNew = (msdk_ProfileInfo)Marshal.PtrToStructure(p_newProfile, typeof(msdk_ProfileInfo));
			mergeCallback(profCurrent, profNew);
		}
	}

	/// <summary>
	/// Besides copying both profiles, it records their native addresses in profiles by federatedId,
	/// which is what UserProfile_OnAccountSelection uses to pass the chosen profile back. If both
	/// profiles share a federatedId, the new profile's pointer wins.
	/// </summary>
	[MonoPInvokeCallback(typeof(displayAccountDelegate))]
	private static void DisplayCallback(IntPtr p_currentProfile, IntPtr p_newProfile)
	{
		if (displayCallback != null)
		{
			msdk_ProfileInfo profCurrent = (msdk_ProfileInfo)Marshal.PtrToStructure(p_currentProfile, typeof(msdk_ProfileInfo));
			msdk_ProfileInfo profNew = (msdk_ProfileInfo)Marshal.PtrToStructure(p_newProfile, typeof(msdk_ProfileInfo));
			//On garde en mémoire les pointeurs en dur sur les profils
			profiles[profCurrent.federatedId] = p_currentProfile;
			profiles[profNew.federatedId] = p_newProfile;
			displayCallback(profCurrent, profNew);
		}
	}

	[MonoPInvokeCallback(typeof(unregisterAccountDelegate))]
	private static void UnregisterCallback(IntPtr p_currentProfile)
	{
		if(unregisterCallback != null)
		{
			msdk_ProfileInfo profCurrent = (msdk_ProfileInfo)Marshal.PtrToStructure(p_currentProfile, typeof(msdk_ProfileInfo));
			unregisterCallback(profCurrent);
		}
	}

	/// <summary>
	/// The handler's JSON is copied to fresh ANSI memory that is not freed here, so the returned
	/// pointer is still valid when native code reads it. With no handler, or a null result, native
	/// code gets a zero pointer.
	/// </summary>
	[MonoPInvokeCallback(typeof(mergeDataDelegate))]
	private static IntPtr MergeDataCallback(IntPtr p_json)
	{
		IntPtr answer = IntPtr.Zero;
		if (mergeDataCallback != null)
		{
			string jsonData = mergeDataCallback(Marshal.PtrToStringAnsi(p_json));
			answer = Marshal.StringToHGlobalAnsi(jsonData);
		}
		return answer;
	}

	/// <summary>
	/// Looks up the native pointer recorded by DisplayCallback. A profile whose federatedId was
	/// never shown in that callback raises KeyNotFoundException.
	/// </summary>
	public static void UserProfile_OnAccountSelection(msdk_ProfileInfo p_profile)
	{
		UserProfile_OnAccountSelected(profiles[ p_profile.federatedId ]);
	}

	/// <summary>
	/// Both getters copy the returned ANSI text, so a zero pointer gives null.
	/// </summary>
	public static string UserProfile_VallaraToken()
	{
		return Marshal.PtrToStringAnsi(UserProfile_GetVallaraToken());
	}

	public static string UserProfile_GetFederateId()
	{
		return Marshal.PtrToStringAnsi(UserProfile_GetFederatedId());
	}

	/// <summary>
	/// Key and value are converted inline and sent with the domain that selects where the data is
	/// stored.
	/// </summary>
	public static void UserProfile_UpdateData(string p_key, string p_value, msdk_UserProfileDomain p_domain)
	{
		UserProfile_UpdateGameData(Marshal.StringToHGlobalAnsi(p_key), Marshal.StringToHGlobalAnsi(p_value), p_domain);
	}

	public static void UserProfile_DeleteData(string p_key, msdk_UserProfileDomain p_domain)
	{
		UserProfile_DeleteGameData(Marshal.StringToHGlobalAnsi(p_key), p_domain);
	}

	/// <summary>
	/// Returns null when native code gives a zero pointer for the key.
	/// </summary>
	public static string UserProfile_GetData(string p_key, msdk_UserProfileDomain p_domain)
	{
		return Marshal.PtrToStringAnsi(UserProfile_GetGameData(Marshal.StringToHGlobalAnsi(p_key), p_domain));
	}

	/// <summary>
	/// Unlike the getters above, a zero pointer gives String.Empty here rather than null.
	/// </summary>
	public static string UserProfile_GetLocal()
	{
		IntPtr ptr = UserProfile_GetLocalSave();
		string answer = String.Empty;
		if (ptr != IntPtr.Zero)
		{
			answer = Marshal.PtrToStringAnsi(ptr);
		}
		return answer;
	}
#endregion
#region Mailbox
	/// <summary>
	/// The native mail is created from the message and title, logged before and after, and copied
	/// into a managed msdk_Mail. The native pointer is kept so later calls can reach the same
	/// native mail.
	/// </summary>
	public static msdk_Mail Mailbox_CreateMail(string p_message, string p_title)
	{
		Debug.Log("create mail");
		IntPtr structWrapped = Mailbox_CreateMail(Marshal.StringToHGlobalAnsi(p_message), Marshal.StringToHGlobalAnsi(p_title));
		Debug.Log("create mail before return");
		msdk_Mail mail = (msdk_Mail)Marshal.PtrToStructure(structWrapped, typeof(msdk_Mail));
		// Later mailbox calls find the native mail by its id, set on the managed copy only: the
		// count of mails created so far, so two mails with the same title keep their own entries.
		mail.mailId = mailsInCreation.Count.ToString();
		mailsInCreation[mail.mailId] = structWrapped;
		return mail;
	}

	public static void Mailbox_AddRecipient(msdk_Mail p_mail, msdk_UserInfo p_info)
	{
		// A mail that did not come from Mailbox_CreateMail, or whose id was changed afterwards,
		// is not found and the recipient is dropped with no error.
		if (mailsInCreation.ContainsKey(p_mail.mailId))
		{
			// Each recipient gets its own native msdk_UserInfo block, and that block's address is
			// passed together with the stored native mail pointer.
			IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_UserInfo)));
			Marshal.StructureToPtr(p_info, structWrapped, false);
			Mailbox_AddRecipient(mailsInCreation[p_mail.mailId], structWrapped);
		}
	}

	/// <summary>
	/// Sends the native mail recorded for this id; an unknown id sends nothing and raises no error.
	/// </summary>
	public static void Mailbox_SendMail(msdk_Mail p_mail)
	{
		if (mailsInCreation.ContainsKey(p_mail.mailId))
		{
			Mailbox_SendMail(mailsInCreation[p_mail.mailId]);
		}
	}

	/// <summary>
	/// Mails are inline structs, so the cursor advances by SizeOf(msdk_Mail). Mails read here get
	/// no entry in mailsInCreation.
	/// </summary>
	public static msdk_Mail[] Mailbox_Result()
	{
		Array_msdk_Object arrayMails = new Array_msdk_Object();
		IntPtr ptr = Mailbox_ResultGet();
		arrayMails = (Array_msdk_Object)Marshal.PtrToStructure(ptr, typeof(Array_msdk_Object));
		Debug.Log("Objects number : " + arrayMails.count);
		msdk_Mail[] arrayOfMails = new msdk_Mail[arrayMails.count];
		if (arrayMails.count > 0)
		{
			long currentPos = arrayMails.elem.ToInt64();
			Debug.Log("Mails count : " + arrayMails.count);
			for (uint i = 0; i < arrayMails.count; i++)
			{
				msdk_Mail currentMail = new msdk_Mail();
				IntPtr iter = new IntPtr(currentPos);
				currentMail = (msdk_Mail)Marshal.PtrToStructure(iter, typeof(msdk_Mail));
				arrayOfMails[i] = currentMail;
				currentPos += Marshal.SizeOf(typeof(msdk_Mail));
			}
		}
		return arrayOfMails;
	}

	/// <summary>
	/// Each read-related wrapper marshals the given mail into a new native block of its own and
	/// passes that block's address.
	/// </summary>
	public static void Mailbox_CallRead(msdk_Mail p_mail)
	{
		IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_Mail)));
		Marshal.StructureToPtr(p_mail, structWrapped, false);
		Mailbox_CallRead(structWrapped);
	}
	/// <summary>
	/// Only this read wrapper destroys and frees its block once the status is returned.
	/// </summary>
	public static msdk_Status Mailbox_StatusRead(msdk_Mail p_mail)
	{
		IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_Mail)));
		Marshal.StructureToPtr(p_mail, structWrapped, false);
		msdk_Status status = Mailbox_StatusRead(structWrapped);
		Marshal.DestroyStructure(structWrapped, typeof(msdk_Mail));
		Marshal.FreeHGlobal(structWrapped);
		return status;
	}

	/// <summary>
	/// The read text is copied from ANSI, so a zero pointer gives null.
	/// </summary>
	public static string Mailbox_ResultRead(msdk_Mail p_mail)
	{
		IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_Mail)));
		Marshal.StructureToPtr(p_mail, structWrapped, false);
		return Marshal.PtrToStringAnsi(Mailbox_ResultRead(structWrapped));
	}

	public static void Mailbox_ReleaseRead(msdk_Mail p_mail)
	{
		IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_Mail)));
		Marshal.StructureToPtr(p_mail, structWrapped, false);
		Mailbox_ReleaseRead(structWrapped);
	}

	public static void Mailbox_Delete(msdk_Mail p_mail)
	{
		IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_Mail)));
		Marshal.StructureToPtr(p_mail, structWrapped, false);
		Mailbox_Delete(structWrapped);
	}
#endregion
#region Sessions
	/// <summary>
	/// Sessions are read as inline structs, with the cursor advancing by SizeOf(msdk_GameSession),
	/// in the same way as the mail list.
	/// </summary>
	public static msdk_GameSession[] GameSession_ResultGetSessions()
	{
		Array_msdk_Object arraySessions = new Array_msdk_Object();
		arraySessions = (Array_msdk_Object)Marshal.PtrToStructure(GameSession_ResultGet(), typeof(Array_msdk_Object));
		msdk_GameSession[] arrayOfSessions = new msdk_GameSession[arraySessions.count];
		if (arraySessions.count > 0)
		{
			long currentPos = arraySessions.elem.ToInt64();
			
			for (uint i = 0; i < arraySessions.count; i++)
			{
				msdk_GameSession currentSession = new msdk_GameSession();
				IntPtr iter = new IntPtr(currentPos);
				currentSession = (msdk_GameSession)Marshal.PtrToStructure(iter, typeof(msdk_GameSession));
				arrayOfSessions[i] = currentSession;
				currentPos += Marshal.SizeOf(typeof(msdk_GameSession));
			}
		}
		return arrayOfSessions;
	}

	/// <summary>
	/// Mirrors Mailbox_CreateMail: the managed copy's sessionId becomes the count of sessions
	/// prepared so far ("0" for the first, "1" for the second), and the native pointer is stored
	/// under that id.
	/// </summary>
	public static msdk_GameSession GameSession_PrepareSession(uint p_expirationtime)
	{
		IntPtr structure = GameSession_Prepare(p_expirationtime);
		msdk_GameSession exposed = (msdk_GameSession)Marshal.PtrToStructure(structure, typeof(msdk_GameSession));
		exposed.sessionId = sessionsInCreation.Count.ToString();
		sessionsInCreation[exposed.sessionId] = structure;
		return exposed;
	}

	/// <summary>
	/// An unknown sessionId is ignored; otherwise the friend gets its own native copy, which is
	/// added to the stored native session.
	/// </summary>
	public static void GameSession_AddFriend(msdk_GameSession p_session, msdk_UserInfo p_user)
	{
		if (sessionsInCreation.ContainsKey(p_session.sessionId))
		{
			IntPtr structWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_UserInfo)));
			Marshal.StructureToPtr(p_user, structWrapped, false);
			GameSession_AddFriend(sessionsInCreation[p_session.sessionId], structWrapped);
		}
	}

	/// <summary>
	/// Starts creation of the native session stored under sessionId; an unknown id does nothing.
	/// </summary>
	public static void GameSession_CallCreate(msdk_GameSession p_session)
	{
		if (sessionsInCreation.ContainsKey(p_session.sessionId))
		{
			GameSession_CallCreate(sessionsInCreation[p_session.sessionId]);
		}
	}

	/// <summary>
	/// Copies the created session into a managed struct. Its sessionId is whatever native code
	/// filled in, not the id from GameSession_PrepareSession.
	/// </summary>
	public static msdk_GameSession GameSession_ResultCreateSession()
	{
		return (msdk_GameSession)Marshal.PtrToStructure(GameSession_ResultCreate(), typeof(msdk_GameSession));
	}

	/// <summary>
	/// Unlike the rest of the class, these four user-access methods are instance methods.
	/// userAccess is keyed by userId, so a second request for the same user replaces the stored
	/// pointer, and status, result and release then use the newer one.
	/// </summary>
	public void GameSession_CallUserAccess(msdk_GameSession p_session, msdk_GameSessionAccess p_access, msdk_UserInfo p_user)
	{
		IntPtr sessionWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_GameSession)));
		Marshal.StructureToPtr(p_session, sessionWrapped, false);
		
		IntPtr userWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_UserInfo)));
		Marshal.StructureToPtr(p_user, userWrapped, false);
		userAccess[p_user.userId] = userWrapped;
		GameSession_CallUserAccess(sessionWrapped, p_access, userWrapped);
	}

	/// <summary>
	/// For a user with no recorded request, MSDK_ENDED is returned without calling native code.
	/// </summary>
	public msdk_Status GameSession_StatusUserAccess(msdk_UserInfo p_user)
	{
		if (userAccess.ContainsKey(p_user.userId))
		{
			return GameSession_StatusUserAccess(userAccess[p_user.userId]);
		}
		return msdk_Status.MSDK_ENDED;
	}

	/// <summary>
	/// For a user with no recorded request, MSDK_UNKNOW_ERROR is returned without calling native
	/// code.
	/// </summary>
	public msdk_Result GameSession_ResultUserAccess(msdk_UserInfo p_user)
	{
		if (userAccess.ContainsKey(p_user.userId))
		{
			return GameSession_ResultUserAccess(userAccess[p_user.userId]);
		}

		return msdk_Result.MSDK_UNKNOW_ERROR;
	}

	/// <summary>
	/// Releases through the stored pointer; the userAccess entry itself stays in place.
	/// </summary>
	public void GameSession_ReleaseUserAccess(msdk_UserInfo p_user)
	{
		if (userAccess.ContainsKey(p_user.userId))
		{
			GameSession_ReleaseUserAccess(userAccess[p_user.userId]);
		}
	}

	/// <summary>
	/// The session is marshalled into a new native block. The invitation type is passed as a raw
	/// uint, and the message is converted inline.
	/// </summary>
	public static void GameSession_CallInvite(msdk_GameSession p_session, uint p_invitationType, string p_message)
	{
		IntPtr sessionWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_GameSession)));
		Marshal.StructureToPtr(p_session, sessionWrapped, false);
		GameSession_CallInvite(sessionWrapped, p_invitationType, Marshal.StringToHGlobalAnsi(p_message));
	}

	/// <summary>
	/// Stops the session by marshalling the given struct into a new block, not by looking up
	/// sessionsInCreation.
	/// </summary>
	public static void GameSession_CallStop(msdk_GameSession p_session)
	{
		IntPtr sessionWrapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(msdk_GameSession)));
		Marshal.StructureToPtr(p_session, sessionWrapped, false);
		GameSession_CallStop(sessionWrapped);
	}
#endregion
}
