// Stand-in for the native online SDK behind 002_part's MSDK.cs: leaderboards (scores kept per
// leaderboard id and ranked locally, highest first) and achievements (progress kept locally), for
// the signed-in guest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using UnityEngine;

public partial class MSDK
{
	private const int k_DefaultSurroundingScores = 10;

	private static IntPtr s_CreatedScore;
	private static Dictionary<msdk_NetworkId, IntPtr> s_ScoreResults = new Dictionary<msdk_NetworkId, IntPtr>();
	private static IntPtr s_StatsAnswer;
	private static string s_Stats;
	private static string s_ShownInterface;

	#region Leaderboard

	public static msdk_Status Leaderboard_StatusRegisterScore(char requestId)
	{
		return StatusOf(RequestCall(requestId));
	}

	public static msdk_Result Leaderboard_ResultRegisterScore(char requestId)
	{
		return ResultOf(RequestCall(requestId));
	}

	public static void Leaderboard_ReleaseRegisterScore(char requestId)
	{
		Release(RequestCall(requestId));
	}

	public static void Leaderboard_ReleasePublishScore(char requestId)
	{
		Release(RequestCall(requestId));
	}

	/// <summary>
	/// A score of the guest for the leaderboard. The value is either a number or the game's
	/// attributes as a JSON object whose Value is the number and Extra the extra text.
	/// </summary>
	private static IntPtr Leaderboard_CreateScore(msdk_NetworkId networkId, IntPtr leaderboardId, IntPtr value)
	{
		msdk_UserScore score = new msdk_UserScore();
		score.title = Marshal.PtrToStringAnsi(leaderboardId);
		score.value = Marshal.PtrToStringAnsi(value);
		if (!long.TryParse(score.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out score.rawValue))
		{
			JObject attributes = JObject.Parse(score.value);
			score.rawValue = (long?)attributes.GetValue("Value", StringComparison.OrdinalIgnoreCase) ?? 0;
			score.extra = (string)attributes.GetValue("Extra", StringComparison.OrdinalIgnoreCase);
		}
		score.userInfo = GuestInfo();
		score.name = score.userInfo.username;
		NativeFree<msdk_UserScore>(s_CreatedScore);
		s_CreatedScore = NativeCopy(score);
		return s_CreatedScore;
	}

	private static void Leaderboard_AddGroup(IntPtr score, IntPtr group)
	{
		msdk_UserScore value = Marshal.PtrToStructure<msdk_UserScore>(score);
		value.group = Marshal.PtrToStringAnsi(group);
		Marshal.StructureToPtr(value, score, true);
	}

	/// <summary>
	/// Puts the score on its leaderboard in place of the player's earlier one.
	/// </summary>
	private static char Leaderboard_CallRegisterScore(IntPtr score)
	{
		if (SocialConnection_IsConnected(msdk_NetworkId.MSDK_NETWORKID_PLAYER) != MSDK_TRUE)
		{
			return CompleteRequest(msdk_Result.MSDK_ERROR_NET_NOT_CONNECTED);
		}
		msdk_UserScore value = Marshal.PtrToStructure<msdk_UserScore>(score);
		List<LocalScore> board = Board(value.title);
		board.RemoveAll(entry => entry.federatedId == value.userInfo.federatedId);
		LocalScore local = new LocalScore();
		local.federatedId = value.userInfo.federatedId;
		local.userId = value.userInfo.userId;
		local.name = value.name;
		local.group = value.group;
		local.country = value.country;
		local.value = value.value;
		local.extra = value.extra;
		local.rawValue = value.rawValue;
		board.Add(local);
		SaveState();
		return CompleteRequest(msdk_Result.SUCCESS);
	}

	/// <summary>
	/// Publishes a record on the network's leaderboard: kept only when it beats the player's best.
	/// </summary>
	private static char Leaderboard_CallPublishScore(msdk_NetworkId networkId, IntPtr leaderboardId, IntPtr value)
	{
		if (SocialConnection_IsConnected(networkId) != MSDK_TRUE)
		{
			return CompleteRequest(msdk_Result.MSDK_ERROR_NET_NOT_CONNECTED);
		}
		IntPtr score = Leaderboard_CreateScore(networkId, leaderboardId, value);
		msdk_UserScore record = Marshal.PtrToStructure<msdk_UserScore>(score);
		LocalScore best = Board(record.title).Find(entry => entry.federatedId == record.userInfo.federatedId);
		return best != null && best.rawValue >= record.rawValue ? CompleteRequest(msdk_Result.SUCCESS) : Leaderboard_CallRegisterScore(score);
	}

	private static void Leaderboard_CallScores(msdk_NetworkId networkId, IntPtr leaderboardId, int location, int length, msdk_LeaderboardOptions options)
	{
		List<LocalScore> ranked = Ranked(Marshal.PtrToStringAnsi(leaderboardId), options.group, options.country);
		SetScores(networkId, Marshal.PtrToStringAnsi(leaderboardId), ranked.Skip(Math.Max(0, location - 1)).Take(length));
	}

	private static void Leaderboard_CallScoresList(msdk_NetworkId networkId, msdk_RequestScope scope, IntPtr leaderboardId, uint location, uint length, msdk_TimeScope timeScope)
	{
		Leaderboard_CallScores(networkId, leaderboardId, (int)location, (int)length, new msdk_LeaderboardOptions());
	}

	/// <summary>
	/// The scores around the player's: up to count above and below it (10 when count is 0), or the
	/// top of the board when the player has no score there.
	/// </summary>
	private static void Leaderboard_CallSurroundingScores(msdk_NetworkId networkId, IntPtr leaderboardId, int count, msdk_LeaderboardOptions options)
	{
		string id = Marshal.PtrToStringAnsi(leaderboardId);
		List<LocalScore> ranked = Ranked(id, options.group, options.country);
		count = count > 0 ? count : k_DefaultSurroundingScores;
		int index = ranked.FindIndex(entry => entry.federatedId == State().federatedId);
		int first = index < 0 ? 0 : Math.Max(0, index - count);
		int last = index < 0 ? 2 * count : index + count;
		SetScores(networkId, id, ranked.Skip(first).Take(last - first + 1));
	}

	private static void Leaderboard_CallSurroundingScoresList(msdk_NetworkId networkId, msdk_RequestScope scope, IntPtr leaderboardId, uint count, msdk_TimeScope timeScope)
	{
		Leaderboard_CallSurroundingScores(networkId, leaderboardId, (int)count, new msdk_LeaderboardOptions());
	}

	/// <summary>
	/// The scores of the given players: an Array_msdk_Object of pointers to msdk_UserInfo, one
	/// pointer-sized slot each.
	/// </summary>
	private static void Leaderboard_CallPlayersScores(msdk_NetworkId networkId, IntPtr leaderboardId, IntPtr players, msdk_LeaderboardOptions options)
	{
		Array_msdk_Object array = Marshal.PtrToStructure<Array_msdk_Object>(players);
		HashSet<string> ids = new HashSet<string>();
		for (int i = 0; i < array.count; i++)
		{
			ids.Add(Marshal.PtrToStructure<msdk_UserInfo>(Marshal.ReadIntPtr(array.elem + i * IntPtr.Size)).federatedId);
		}
		string id = Marshal.PtrToStringAnsi(leaderboardId);
		SetScores(networkId, id, Ranked(id, options.group, options.country).Where(entry => ids.Contains(entry.federatedId)));
	}

	private static msdk_Status Leaderboard_StatusScores(msdk_NetworkId networkId)
	{
		return s_ScoreResults.ContainsKey(networkId) ? msdk_Status.MSDK_VALID : msdk_Status.MSDK_INVALID;
	}

	private static IntPtr Leaderboard_ResultScores(msdk_NetworkId networkId)
	{
		IntPtr result;
		return s_ScoreResults.TryGetValue(networkId, out result) ? result : IntPtr.Zero;
	}

	private static void Leaderboard_ReleaseScores(msdk_NetworkId networkId)
	{
		IntPtr result;
		if (s_ScoreResults.TryGetValue(networkId, out result))
		{
			NativeFreeArray<msdk_UserScore>(result);
			s_ScoreResults.Remove(networkId);
		}
	}

	/// <summary>
	/// The stand-in has no screen: showing the board logs its ranking.
	/// </summary>
	private static msdk_Result Leaderboard_ShowNativeInterface(msdk_NetworkId networkId, IntPtr leaderboardId)
	{
		if (SocialConnection_IsConnected(networkId) != MSDK_TRUE)
		{
			return msdk_Result.MSDK_ERROR_NET_NOT_CONNECTED;
		}
		s_ShownInterface = Marshal.PtrToStringAnsi(leaderboardId);
		Debug.Log("Leaderboard " + s_ShownInterface + ": " + string.Join(", ", Ranked(s_ShownInterface, null, null).Select(entry => entry.name + " " + entry.rawValue)));
		return msdk_Result.SUCCESS;
	}

	/// <summary>
	/// The player's rank on the leaderboard (0 when unranked) or the number of scores on it.
	/// </summary>
	private static void Leaderboard_CallStats(IntPtr leaderboardId, msdk_LeaderboardStatType type)
	{
		List<LocalScore> ranked = Ranked(Marshal.PtrToStringAnsi(leaderboardId), null, null);
		int stat = type == msdk_LeaderboardStatType.MSDK_STAT_COUNT ? ranked.Count : ranked.FindIndex(entry => entry.federatedId == State().federatedId) + 1;
		s_Stats = stat.ToString(CultureInfo.InvariantCulture);
	}

	private static IntPtr Leaderboard_ResultStats()
	{
		return NativeString(ref s_StatsAnswer, s_Stats);
	}

	private static List<LocalScore> Board(string leaderboardId)
	{
		List<LocalScore> board;
		if (!State().leaderboards.TryGetValue(leaderboardId, out board))
		{
			board = new List<LocalScore>();
			s_State.leaderboards[leaderboardId] = board;
		}
		return board;
	}

	private static List<LocalScore> Ranked(string leaderboardId, string group, string country)
	{
		return Board(leaderboardId).Where(entry => (group == null || entry.group == group) && (country == null || entry.country == country))
			.OrderByDescending(entry => entry.rawValue).ToList();
	}

	private static void SetScores(msdk_NetworkId networkId, string leaderboardId, IEnumerable<LocalScore> entries)
	{
		Leaderboard_ReleaseScores(networkId);
		s_ScoreResults[networkId] = NativeArray(entries.Select(entry =>
		{
			msdk_UserScore score = new msdk_UserScore();
			score.title = leaderboardId;
			score.value = entry.value;
			score.rawValue = entry.rawValue;
			score.name = entry.name;
			score.group = entry.group;
			score.country = entry.country;
			score.extra = entry.extra;
			score.userInfo.userId = entry.userId;
			score.userInfo.federatedId = entry.federatedId;
			score.userInfo.username = entry.name;
			return score;
		}).ToList());
	}

	#endregion
	#region Achievement

	public static void Achievement_CallGameAchievements(msdk_NetworkId networkId)
	{
		State();
		Complete("achievements:" + networkId, msdk_Result.SUCCESS);
	}

	public static msdk_Status Achievement_StatusAchievements(msdk_NetworkId networkId)
	{
		return StatusOf("achievements:" + networkId);
	}

	public static msdk_UserAchievement[] Achievement_ResultAchievement(msdk_NetworkId networkId)
	{
		return State().achievements.Select(pair =>
		{
			msdk_UserAchievement achievement = new msdk_UserAchievement();
			achievement.achievementId = pair.Key;
			achievement.networkId = networkId;
			achievement.percentComplete = pair.Value;
			return achievement;
		}).ToArray();
	}

	public static void Achievement_ReleaseAchievements(msdk_NetworkId networkId)
	{
		Release("achievements:" + networkId);
	}

	/// <summary>
	/// Raises the achievement's progress to the given percent (progress never goes down).
	/// </summary>
	public static char Achievement_CallUpdateAchievement(msdk_UserAchievement achievement)
	{
		if (SocialConnection_IsConnected(achievement.networkId) != MSDK_TRUE)
		{
			return CompleteRequest(msdk_Result.MSDK_ERROR_NET_NOT_CONNECTED);
		}
		if (string.IsNullOrEmpty(achievement.achievementId))
		{
			return CompleteRequest(msdk_Result.MSDK_UNKNOW_ERROR);
		}
		ushort percent;
		State().achievements.TryGetValue(achievement.achievementId, out percent);
		s_State.achievements[achievement.achievementId] = Math.Max(percent, Math.Min(achievement.percentComplete, (ushort)100));
		SaveState();
		return CompleteRequest(msdk_Result.SUCCESS);
	}

	public static msdk_Status Achievement_StatusUpdateAchievement(char requestId)
	{
		return StatusOf(RequestCall(requestId));
	}

	public static msdk_Result Achievement_ResultUpdateAchievement(char requestId)
	{
		return ResultOf(RequestCall(requestId));
	}

	public static void Achievement_ReleaseUpdateAchievement(char requestId)
	{
		Release(RequestCall(requestId));
	}

	/// <summary>
	/// The stand-in has no screen: showing the achievements logs their progress.
	/// </summary>
	public static void Achievement_ShowNativeInterface(msdk_NetworkId networkId)
	{
		s_ShownInterface = "achievements";
		Debug.Log("Achievements: " + string.Join(", ", State().achievements.Select(pair => pair.Key + " " + pair.Value + "%")));
	}

	#endregion
}
