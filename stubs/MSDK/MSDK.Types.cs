// Stand-in for the native online SDK behind 002_part's MSDK.cs: its nested enums, records,
// delegates and constants. Enum values that the game's files spell differently are one value
// under each spelling.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial class MSDK
{
	/// <summary>
	/// The SDK's C booleans.
	/// </summary>
	public const char MSDK_TRUE = (char)1;
	public const char MSDK_FALSE = (char)0;

	/// <summary>
	/// Marks a static method that native code calls back (Mono AOT needs it with the delegate type).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public Type type;

		public MonoPInvokeCallbackAttribute(Type t)
		{
			type = t;
		}
	}

	/// <summary>
	/// State of an asynchronous SDK call: pending until its answer is there.
	/// </summary>
	public enum msdk_Status
	{
		INVALID = 0,
		MSDK_INVALID = INVALID,
		OK = 1,
		ON = OK,
		MSDK_VALID = OK,
		MSDK_STATUS_SUCCESS = OK,
		MSDK_ENDED = OK,
	}

	public enum msdk_Result
	{
		SUCCESS = 0,
		S_OK = SUCCESS,
		MSDK_SUCCESS = SUCCESS,
		MSDK_CANCEL_LOGIN = 1,
		MSDK_ERROR_NET_NOT_CONNECTED = 2,
		MSDK_UNKNOW_ERROR = 3,
	}

	public enum msdk_NetworkId
	{
		MSDK_NONE = 0,
		EMPTY = MSDK_NONE,
		MSDK_FACEBOOK = 1,
		GOOGLE = 2,
		msdk_network_id_google = GOOGLE,
		APPLE = 3,
		MSDK_APPLE = APPLE,
		NET_IOS_GC = APPLE,
		MSDK_NETWORKID_PLAYER = 4,
	}

	public enum msdk_UserProfileDomain
	{
		MSDK_UP_PRIVATE = 0,
		GAME_REGION_DATA = MSDK_UP_PRIVATE,
		MSDK_PROFILEDOMAIN_GAMEDATA = MSDK_UP_PRIVATE,
		MSDK_UP_PUBLIC = 1,
		PUBLIC_DATA = MSDK_UP_PUBLIC,
	}

	public enum msdk_RequestScope
	{
		MSDK_SCOPE_GLOBAL,
	}

	public enum msdk_TimeScope
	{
		MSDK_TIMESCOPE_ALLTIME,
	}

	public enum msdk_LeaderboardStatType
	{
		MSDK_STAT_RANK,
		MSDK_STAT_COUNT,
	}

	public enum msdk_TransactionStatus
	{
		SUCCESS_PURCHASED,
		SUCCESS_PURCHASED_REPEAT_CONSUMABLE,
		FAILED,
	}

	public enum msdk_ProductType
	{
		CONSUMABLE,
		NON_CONSUMABLE,
	}

	public enum msdk_LogLevel
	{
		MSDK_LOG_DEBUG,
		MSDK_LOG_ERROR,
	}

	public enum msdk_Mode
	{
		MSDK_MODE_DEV,
		MSDK_MODE_PROD,
	}

	public enum msdk_Service
	{
		MSDK_SERVICE_ALL,
	}

	public enum msdk_VallaraServicesTokenType
	{
		MSDK_TOKEN_ACCESS,
	}

	public enum MSDK_FACEBOOK_EVENT
	{
		MSDK_FB_EVENT_PURCHASED,
	}

	public enum MSDK_FACEBOOK_PARAM
	{
		MSDK_FB_PARAM_CURRENCY,
	}

	public enum msdk_GameSessionAccess
	{
		MSDK_SESSION_ACCESS_GRANT,
		MSDK_SESSION_ACCESS_REVOKE,
	}

	/// <summary>
	/// An SDK array: count elements laid out from elem.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Array_msdk_Object
	{
		public uint count;
		public IntPtr elem;
	}

	/// <summary>
	/// Filled with the defaults by InitializationFields_Init, then handed to msdk_Init.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class msdk_InitializationFields
	{
		public msdk_Mode mode;
		public uint minLogLevel;
		public string sqliteKey;
		public IntPtr vm;
		public IntPtr androidActivity;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_UserInfo
	{
		public string userId;
		public string federatedId;
		public string username;
	}

	/// <summary>
	/// A social network user as TournamentModel reads it: the same user as msdk_UserInfo.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_networkUser
	{
		public string username;

		public static implicit operator msdk_networkUser(msdk_UserInfo info)
		{
			msdk_networkUser user = new msdk_networkUser();
			user.username = info.username;
			return user;
		}
	}

	/// <summary>
	/// One score on a leaderboard (title is the leaderboard id); value is the text the game
	/// posted, rawValue its number and extra the attributes that came with it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_UserScore
	{
		public string title;
		public string value;
		public long rawValue;
		public string name;
		public string group;
		public string country;
		public string extra;
		public msdk_UserInfo userInfo;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_LeaderboardOptions
	{
		public msdk_TimeScope timeScope;
		public msdk_RequestScope requestScope;
		public string group;
		public string country;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_ProfileInfo
	{
		public string federatedId;
	}

	/// <summary>
	/// A mail; mailId is the wrapper's key for a mail in creation, set on the managed copy only.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_Mail
	{
		public string title;
		public string message;
		public string mailId;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_GameSession
	{
		public string sessionId;
		public uint expiration;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_UserAchievement
	{
		public string achievementId;
		public msdk_NetworkId networkId;
		public string achievementUrl;
		public ushort percentComplete;
	}

	/// <summary>
	/// A handle on one local notification kept by the SDK.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_LocalNotification
	{
		public uint id;
	}

	/// <summary>
	/// A store item: in the catalogue (game items, trade gettings and prices) or held by the user.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_StoreItem
	{
		public uint itemId;
		public uint amount;
		public string title;
		public string description;
		public Dictionary<string, string> args;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_StorePromo
	{
		public uint promoId;
		public string startDate;
		public string endDate;
		public string description;
		public float percentageBonus;
		public float percentageRebate;
	}

	/// <summary>
	/// The platform store's product behind a real-money trade.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_IAPProduct
	{
		public string m_productIdentifier;
		public msdk_ProductType m_productType;
		public string m_localizedTitle;
		public string m_localizedDescription;
		public string m_price;
		public string m_formattedPrice;
		public string m_localCurrency;
		public string m_ubiTransactionId;
	}

	/// <summary>
	/// A trade paid with real money.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_PrimaryStoreItem
	{
		public uint itemId;
		public string icon;
		public msdk_StoreItem[] gettings;
		public string[] categoryTags;
		public msdk_StorePromo[] promos;
		public Dictionary<string, string> args;
		public msdk_IAPProduct storePack;
	}

	/// <summary>
	/// A trade paid with priceAmount of the user's priceItem.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_SecondaryStoreItem
	{
		public uint itemId;
		public string icon;
		public msdk_StoreItem[] gettings;
		public string[] categoryTags;
		public msdk_StorePromo[] promos;
		public Dictionary<string, string> args;
		public msdk_StoreItem priceItem;
		public uint priceAmount;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct msdk_PrimaryPurchaseResult
	{
		public msdk_TransactionStatus transactionStatus;
	}

	public delegate void Ubiservices_AuthCallback(string token, string ticket, int errorCode, string errorMessage, IntPtr facade);
	public delegate string UserProfile_MergeData(string saves);
	public delegate void UserProfile_DisplayAccountSelection(msdk_ProfileInfo currentProfile, msdk_ProfileInfo newProfile);
	public delegate void UserProfile_DisplayMergeAccounts(msdk_ProfileInfo currentProfile, msdk_ProfileInfo newProfile);
	public delegate void UserProfile_DisplayUnregisterAccount(msdk_ProfileInfo currentProfile);
	public delegate void Store_RefreshCallback(char isIAPAvailable);
	public delegate void Notification_Callback(string payload, int index);

	private delegate void authDelegate(IntPtr token, IntPtr ticket, int errorCode, IntPtr errorMessage, IntPtr facade);
	private delegate void displayAccountDelegate(IntPtr currentProfile, IntPtr newProfile);
	private delegate void mergeAccountsDelegate(IntPtr currentProfile, IntPtr newProfile);
	private delegate void unregisterAccountDelegate(IntPtr currentProfile);
	private delegate IntPtr mergeDataDelegate(IntPtr json);

	private static Ubiservices_AuthCallback authCallback;
	private static UserProfile_MergeData mergeDataCallback;
	private static UserProfile_DisplayAccountSelection displayCallback;
	private static UserProfile_DisplayMergeAccounts mergeCallback;
	private static UserProfile_DisplayUnregisterAccount unregisterCallback;
	private static Dictionary<string, IntPtr> profiles = new Dictionary<string, IntPtr>();
	private static Dictionary<string, IntPtr> mailsInCreation = new Dictionary<string, IntPtr>();
	private static Dictionary<string, IntPtr> sessionsInCreation = new Dictionary<string, IntPtr>();
	private Dictionary<string, IntPtr> userAccess = new Dictionary<string, IntPtr>();
}
