// Stand-in for the native online SDK behind 002_part's MSDK.cs: SDK init, remote config, and the
// local state the other parts keep (a guest profile, game data, scores, achievements and store
// items, saved under Application.persistentDataPath/MSDK), with the unmanaged memory its answers
// are handed back in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public partial class MSDK
{
	private const string k_StateFile = "local.json";
	private const string k_HoustonKeysFile = "HoustonKeys.json";

	/// <summary>
	/// What the SDK keeps for the device's one guest user between runs.
	/// </summary>
	private class LocalState
	{
		public string federatedId;
		public string userId;
		public string username;
		public long gameDataSavedAt;
		public Dictionary<string, List<LocalScore>> leaderboards = new Dictionary<string, List<LocalScore>>();
		public Dictionary<string, ushort> achievements = new Dictionary<string, ushort>();
		public Dictionary<uint, uint> userItems = new Dictionary<uint, uint>();
		public List<uint> boughtPrimaryItems = new List<uint>();
		public List<uint> boughtSecondaryItems = new List<uint>();
	}

	private class LocalScore
	{
		public string federatedId;
		public string userId;
		public string name;
		public string group;
		public string country;
		public string value;
		public string extra;
		public long rawValue;
	}

	private static string s_Folder;
	private static LocalState s_State;
	private static msdk_InitializationFields s_InitFields;

	/// <summary>
	/// Asynchronous calls by name: there once complete (status OK with their result), gone once released.
	/// </summary>
	private static Dictionary<string, msdk_Result> s_Completed = new Dictionary<string, msdk_Result>();
	private static char s_LastRequestId;

	/// <summary>
	/// The local state of the folder Application.persistentDataPath names now; a new folder is a
	/// new device, so everything is loaded again from it.
	/// </summary>
	private static LocalState State()
	{
		string folder = Path.Combine(Application.persistentDataPath, "MSDK");
		if (s_State == null || s_Folder != folder)
		{
			s_Folder = folder;
			string file = Path.Combine(folder, k_StateFile);
			s_State = File.Exists(file) ? JsonConvert.DeserializeObject<LocalState>(File.ReadAllText(file)) : new LocalState();
			if (s_State.federatedId == null)
			{
				string id = Guid.NewGuid().ToString("N");
				s_State.federatedId = id;
				s_State.userId = "guest_" + id.Substring(0, 8);
				s_State.username = "Guest " + id.Substring(0, 4).ToUpperInvariant();
				SaveState();
			}
			s_Completed.Clear();
			s_Connected = false;
			s_PushRegistered = false;
			s_GameData = LoadGameData();
			s_Catalogue = null;
		}
		return s_State;
	}

	private static void SaveState()
	{
		Directory.CreateDirectory(s_Folder);
		File.WriteAllText(Path.Combine(s_Folder, k_StateFile), JsonConvert.SerializeObject(s_State));
	}

	private static void Complete(string call, msdk_Result result)
	{
		s_Completed[call] = result;
	}

	private static msdk_Status StatusOf(string call)
	{
		return s_Completed.ContainsKey(call) ? msdk_Status.OK : msdk_Status.INVALID;
	}

	private static msdk_Result ResultOf(string call)
	{
		msdk_Result result;
		return s_Completed.TryGetValue(call, out result) ? result : msdk_Result.MSDK_UNKNOW_ERROR;
	}

	private static void Release(string call)
	{
		s_Completed.Remove(call);
	}

	/// <summary>
	/// A request id for the calls answered by id; its answer is kept under "request:id".
	/// </summary>
	private static char CompleteRequest(msdk_Result result)
	{
		s_LastRequestId = (char)(s_LastRequestId % char.MaxValue + 1);
		Complete(RequestCall(s_LastRequestId), result);
		return s_LastRequestId;
	}

	private static string RequestCall(char requestId)
	{
		return "request:" + (int)requestId;
	}

	#region Native memory

	private static IntPtr NativeCopy<T>(T value)
	{
		IntPtr block = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
		Marshal.StructureToPtr(value, block, false);
		return block;
	}

	private static void NativeFree<T>(IntPtr block)
	{
		if (block != IntPtr.Zero)
		{
			Marshal.DestroyStructure(block, typeof(T));
			Marshal.FreeHGlobal(block);
		}
	}

	/// <summary>
	/// An Array_msdk_Object with its elements laid out one after the other.
	/// </summary>
	private static IntPtr NativeArray<T>(IList<T> values)
	{
		int size = Marshal.SizeOf(typeof(T));
		Array_msdk_Object array = new Array_msdk_Object();
		array.count = (uint)values.Count;
		array.elem = Marshal.AllocHGlobal(Math.Max(1, size * values.Count));
		for (int i = 0; i < values.Count; i++)
		{
			Marshal.StructureToPtr(values[i], array.elem + i * size, false);
		}
		return NativeCopy(array);
	}

	private static void NativeFreeArray<T>(IntPtr block)
	{
		if (block != IntPtr.Zero)
		{
			Array_msdk_Object array = Marshal.PtrToStructure<Array_msdk_Object>(block);
			for (int i = 0; i < array.count; i++)
			{
				Marshal.DestroyStructure(array.elem + i * Marshal.SizeOf(typeof(T)), typeof(T));
			}
			Marshal.FreeHGlobal(array.elem);
			Marshal.FreeHGlobal(block);
		}
	}

	/// <summary>
	/// A native string kept in a slot until the slot's next answer (null gives a null pointer).
	/// </summary>
	private static IntPtr NativeString(ref IntPtr slot, string text)
	{
		Marshal.FreeHGlobal(slot);
		slot = text == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(text);
		return slot;
	}

	#endregion

	#region Init

	/// <summary>
	/// Fills the caller's fields with the SDK defaults.
	/// </summary>
	public static void InitializationFields_Init(msdk_InitializationFields fields)
	{
		fields.mode = msdk_Mode.MSDK_MODE_PROD;
		fields.minLogLevel = (uint)msdk_LogLevel.MSDK_LOG_ERROR;
		fields.sqliteKey = string.Empty;
		fields.vm = IntPtr.Zero;
		fields.androidActivity = IntPtr.Zero;
	}

	public static void msdk_Init(msdk_InitializationFields fields)
	{
		State();
		s_InitFields = fields;
		Complete("init", msdk_Result.SUCCESS);
	}

	public static msdk_Status msdk_StatusInit()
	{
		return StatusOf("init");
	}

	/// <summary>
	/// Shuts the SDK down: pending answers go and the local state is written.
	/// </summary>
	public static void msdk_Uninit()
	{
		if (s_State != null)
		{
			SaveState();
		}
		s_InitFields = null;
		s_Completed.Clear();
	}

	/// <summary>
	/// The remote config value under the key, from persistentDataPath/MSDK/HoustonKeys.json (a JSON
	/// object; a value that is not a string comes back as its JSON text). Null when there is none.
	/// </summary>
	public static string HoustonKeys_Get(string key)
	{
		State();
		string file = Path.Combine(s_Folder, k_HoustonKeysFile);
		JToken value = File.Exists(file) ? JObject.Parse(File.ReadAllText(file))[key] : null;
		return value == null ? null : value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
	}

	#endregion
}
