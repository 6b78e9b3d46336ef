/*
 * Wraps MSDK leaderboard requests in coroutines so each one runs across several frames without
 * blocking the caller. Public entry points check their arguments and hand an iterator to the
 * injected ICoroutineStarter. Each iterator follows the same steps: issue a Call, yield once per
 * frame until the matching Status reports MSDK_VALID, read the Result, Release the request, and
 * only then invoke the optional callback. Score registration, store publishing and the native
 * leaderboard view all require a Facebook connection. Score queries use MSDK_NONE and share one
 * status and result slot that is keyed only by that network id.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BelroLix.Houston.DataModel;
using BelroLix.Core;
using JsonFx.Json;

namespace BelroLix.Houston.Services
{
    public class MSDKLeaderboardService
    {
        /// <summary>
        /// Runs every iterator this class produces. It is set once by the constructor and never
        /// replaced.
        /// </summary>
        private ICoroutineStarter m_CoroutineStarter;
     
        /// <summary>
        /// Throws ArgumentException carrying the parameter name when value is null, or when it is
        /// an empty string; any other object passes. The null check comes first, and throwError
        /// always throws, so GetType is never reached on null.
        /// </summary>
        private Action<object, string> ThrowIfParamNull = (value, paramName) =>
        {
            Action<string> throwError = (name) =>
            {
                throw new ArgumentException(name);
            };

            if (value == null)
            {
                throwError(paramName);
            }
            if (value.GetType() == typeof(string) && string.IsNullOrEmpty(value as string))
            {
                throwError(paramName);
            }
        };

        public MSDKLeaderboardService(ICoroutineStarter coroutineStarter)
        {
            m_CoroutineStarter = coroutineStarter;
        }

        #region Score

        /// <summary>
        /// Arguments are checked here, before the coroutine starts, so a null or empty lbcode or
        /// lbDisplayName, or a null gameAttributes, throws in the caller. group and country may
        /// stay null and are copied onto the score as given.
        /// </summary>
        public void RegisterScoreOnLeaderboard(OnAsynCallCompleteStatusDel callback, string lbcode, LeaderboardScore gameAttributes, string lbDisplayName, string group = null, string country = null)
        {
            ThrowIfParamNull(lbcode, "lbcode");
            ThrowIfParamNull(gameAttributes, "gameAttributes");
            ThrowIfParamNull(lbDisplayName, "lbDisplayName");
            m_CoroutineStarter.ExecuteCoroutine(RegisterScoreOnLeaderboardAsync(callback, lbcode, gameAttributes, lbDisplayName, group, country));
        }

        IEnumerator RegisterScoreOnLeaderboardAsync(OnAsynCallCompleteStatusDel callback, string lbcode, LeaderboardScore gameAttributes, string lbDisplayName, string group, string country)
        {
            // The whole LeaderboardScore object is serialized to JSON and becomes the score
            // payload.
            string uploadData = JsonWriter.Serialize(gameAttributes);
            AsynCallStatus reqStatus = AsynCallStatus.FAILURE;
            // The score is created for MSDK_NONE, but it is only sent, with name, group and
            // country filled in, when Facebook is connected.
            MSDK.msdk_UserScore userscore = MSDK.Leaderboard_CreateScore(MSDK.msdk_NetworkId.MSDK_NONE, lbcode, uploadData);
            MSDK.msdk_NetworkId network = MSDK.msdk_NetworkId.MSDK_FACEBOOK;

            // When Facebook is not connected, nothing is sent and the callback still receives
            // FAILURE, the initial value.
            if (MSDK.SocialConnection_IsConnected(network) == MSDK.MSDK_TRUE)
            {
                userscore.name = lbDisplayName;
                userscore.group = group;
                userscore.country = country;
                // The request handle is a char. It keys the status, result and release calls that
                // follow.
                char addScoreRequestId = MSDK.Leaderboard_CallRegisterScore(userscore);

                // Polls until the status is MSDK_VALID, as the publish call below does.
                while (MSDK.Leaderboard_StatusRegisterScore(addScoreRequestId) != MSDK.msdk_Status.MSDK_VALID)
                    yield return null;

                MSDK.msdk_Result result = MSDK.Leaderboard_ResultRegisterScore(addScoreRequestId);
                if (result == MSDK.msdk_Result.MSDK_SUCCESS)
                {
                    reqStatus = AsynCallStatus.SUCCESS;
                }
                // Release runs after the result is read, whether or not the request succeeded.
                MSDK.Leaderboard_ReleaseRegisterScore(addScoreRequestId);
            }

            if (callback != null)
                callback(reqStatus);
        }

        /// <summary>
        /// No validation runs here. lbcode is checked inside the coroutine when it first advances,
        /// so an invalid code throws within the coroutine starter rather than in this caller.
        /// </summary>
        public void GetScoreFromLeaderboard(OnAsynCallCompleteResultDel<LeaderboardDataRecieved[]> callback, string lbcode, bool isExtra = true, string group = null, string country = null)
        {
            m_CoroutineStarter.ExecuteCoroutine(GetScoreFromLeaderboardAsync(callback, lbcode, isExtra, group, country));
        }

        public IEnumerator GetScoreFromLeaderboardAsync(OnAsynCallCompleteResultDel<LeaderboardDataRecieved[]> callback, string lbcode, bool isExtra, string group, string country)
        {
            ThrowIfParamNull(lbcode, "lbcode");
            MSDK.msdk_LeaderboardOptions options = new MSDK.msdk_LeaderboardOptions();
            options.timeScope = MSDK.msdk_TimeScope.MSDK_TIMESCOPE_ALLTIME;
            options.requestScope = MSDK.msdk_RequestScope.MSDK_SCOPE_GLOBAL;
            options.group = group;
            options.country = country;

            AsynCallStatus reqStatus = AsynCallStatus.FAILURE;
            List<LeaderboardDataRecieved> receivedData = null;

            // Requests scores for one user only: the signed-in player, identified by the federated
            // id MSDK currently reports.
            MSDK.msdk_UserInfo[] users = new MSDK.msdk_UserInfo[1];
            MSDK.msdk_UserInfo user = new MSDK.msdk_UserInfo();
            user.federatedId = MSDK.UserProfile_GetFederateId();
            users[0] = user;
            MSDK.Leaderboard_CallPlayersScoresv2(MSDK.msdk_NetworkId.MSDK_NONE, lbcode, users, options);
            // Status, result and release are keyed only by the MSDK_NONE network id, with no
            // per-request handle. GetSurroundScoresAsync polls and releases the same slot.
            while (MSDK.Leaderboard_StatusScoresv2(MSDK.msdk_NetworkId.MSDK_NONE) != MSDK.msdk_Status.MSDK_VALID)
            {
                yield return null;
            }

            // SUCCESS here means only that the status reached MSDK_VALID; no result code is
            // checked.
            reqStatus = AsynCallStatus.SUCCESS;

            MSDK.msdk_UserScore[] scores = MSDK.Leaderboard_ResultScoresv2(MSDK.msdk_NetworkId.MSDK_NONE);
            // An empty result leaves receivedData null, so the callback receives SUCCESS with a
            // null array rather than an empty one.
            if (scores.Length > 0)
            {
                receivedData = new List<LeaderboardDataRecieved>();
                foreach (MSDK.msdk_UserScore record in scores)
                {
                    var data = new LeaderboardDataRecieved
                    {
                        Country = record.country,
                        Extra = record.extra,
                        Name = record.name,
                        Score = (int)record.rawValue,
                        Group = record.group,
                        FederatedId = record.userInfo.federatedId,
                    };
                    receivedData.Add(data);
                }
            }
            MSDK.Leaderboard_ReleaseScoresv2(MSDK.msdk_NetworkId.MSDK_NONE);

            if (callback != null)
                callback(reqStatus, receivedData != null ? receivedData.ToArray() : null);
        }

        /// <summary>
        /// aroundPlayer is forwarded unchanged to Leaderboard_CallSurroundingScoresv2.
        /// </summary>
        public void GetSurroundScores(OnAsynCallCompleteResultDel<SurroundScoreData> callback, string lbcode, int aroundPlayer = 0, bool removeDuplicateNicknames = true, string group = null, string country = null, bool isExtra = true)
        {
            ThrowIfParamNull(lbcode, "lbcode");
            m_CoroutineStarter.ExecuteCoroutine(GetSurroundScoresAsync(callback, lbcode, aroundPlayer, removeDuplicateNicknames, group, country, isExtra));
        }

        public IEnumerator GetSurroundScoresAsync(
            OnAsynCallCompleteResultDel<SurroundScoreData> callback, string lbcode,
            int aroundPlayer, bool removeDuplicateNicknames, string group, string country,
            bool isExtra)
        {
            MSDK.msdk_LeaderboardOptions options = new MSDK.msdk_LeaderboardOptions();
            options.timeScope = MSDK.msdk_TimeScope.MSDK_TIMESCOPE_ALLTIME;
            options.requestScope = MSDK.msdk_RequestScope.MSDK_SCOPE_GLOBAL;
            options.group = group;
            options.country = country;

            AsynCallStatus reqStatus = AsynCallStatus.FAILURE;
            SurroundScoreData receivedData = null;
            MSDK.Leaderboard_CallSurroundingScoresv2(MSDK.msdk_NetworkId.MSDK_NONE, lbcode, aroundPlayer, options);

            while (MSDK.Leaderboard_StatusScoresv2(MSDK.msdk_NetworkId.MSDK_NONE) != MSDK.msdk_Status.MSDK_VALID)
            {
                yield return null;
            }

            // As in GetScoreFromLeaderboardAsync, reaching MSDK_VALID alone yields SUCCESS. An
            // empty result yields SUCCESS with null data.
            reqStatus = AsynCallStatus.SUCCESS;

            MSDK.msdk_UserScore[] scores = MSDK.Leaderboard_ResultScoresv2(MSDK.msdk_NetworkId.MSDK_NONE);
            if (scores.Length > 0)
            {
                receivedData = new SurroundScoreData();
                List<MSDK.msdk_UserScore> scoresList = new List<MSDK.msdk_UserScore>(scores);

                if (removeDuplicateNicknames)
                {
                    // Keeps the first record for each name in result order, or the player's own;
                    // two players with the same nickname collapse into one.
                    scoresList = scoresList.GroupBy(score => score.name).Select(record => record.OrderBy(i => string.Compare(i.userInfo.federatedId, MSDK.UserProfile_GetFederateId(), StringComparison.OrdinalIgnoreCase) == 0 ? 0 : 1).First()).ToList();
                }

                // The federated id match ignores case. If the player is absent, Find returns the
                // default value and the comparisons below use it.
                MSDK.msdk_UserScore currentPlayerScore = scoresList.Find(i => string.Compare(i.userInfo.federatedId, MSDK.UserProfile_GetFederateId(), StringComparison.OrdinalIgnoreCase) == 0);
                // Splits the records by rawValue relative to the player: Identical includes the
                // player's own record, ToBeat holds higher scores and Beaten holds lower ones. For
                // example, with the player at 500 and others at 700, 500 and 300, Identical gets
                // the player and the other 500, ToBeat gets 700 and Beaten gets 300. FindAll keeps
                // list order, so each group stays in result order, or in order of each name's
                // first appearance after de-duplication.
                List<MSDK.msdk_UserScore> identicalPlayerScore = scoresList.FindAll(i => i.rawValue == currentPlayerScore.rawValue);
                List<MSDK.msdk_UserScore> beatenPlayerScore = scoresList.FindAll(i => i.rawValue < currentPlayerScore.rawValue);
                List<MSDK.msdk_UserScore> toBeatPlayerScore = scoresList.FindAll(i => i.rawValue > currentPlayerScore.rawValue);

                // The three projections build the same LeaderboardDataRecieved fields. Each one
                // logs title, value, user id, federated id and extra for every record it converts.
                receivedData.Identical = identicalPlayerScore.Select(record =>
                {
                    Debug.Log("[RGTT][LeaderboardService][Identical] title : " + record.title);
                    Debug.Log("[RGTT][LeaderboardService][Identical] value : " + record.value);
                    Debug.Log("[RGTT][LeaderboardService][Identical] user : " + record.userInfo.userId);
                    Debug.Log("[RGTT][LeaderboardService][Identical] fedId : " + record.userInfo.federatedId);
                    Debug.Log("[RGTT][LeaderboardService][Identical] extra : " + record.extra);
                    var data = new LeaderboardDataRecieved
                    {
                        Country = record.country,
                        Extra = record.extra,
                        Name = record.name,
                        Score = (int)record.rawValue,
                        Group = record.group,
                        FederatedId = record.userInfo.federatedId,
                    };
                    return data;
                }).ToArray();

                // Same projection as Identical, applied to the records scoring above the player.
                receivedData.ToBeat = toBeatPlayerScore.Select(record =>
                {
                    Debug.Log("[RGTT][LeaderboardService][ToBeat] title : " + record.title);
                    Debug.Log("[RGTT][LeaderboardService][ToBeat] value : " + record.value);
                    Debug.Log("[RGTT][LeaderboardService][ToBeat] user : " + record.userInfo.userId);
                    Debug.Log("[RGTT][LeaderboardService][ToBeat] fedId : " + record.userInfo.federatedId);
                    Debug.Log("[RGTT][LeaderboardService][ToBeat] extra : " + record.extra);
                    var data = new LeaderboardDataRecieved
                    {
                        Country = record.country,
                        Extra = record.extra,
                        Name = record.name,
                        Score = (int)record.rawValue,
                        Group = record.group,
                        FederatedId = record.userInfo.federatedId,
                    };
                    return data;
                }).ToArray();

                // Same projection again, for the records scoring below the player.
                receivedData.Beaten = beatenPlayerScore.Select(record =>
                {
                    Debug.Log("[RGTT][LeaderboardService][Beaten] title : " + record.title);
                    Debug.Log("[RGTT][LeaderboardService][Beaten] value : " + record.value);
                    Debug.Log("[RGTT][LeaderboardService][Beaten] user : " + record.userInfo.userId);
                    Debug.Log("[RGTT][LeaderboardService][Beaten] fedId : " + record.userInfo.federatedId);
                    Debug.Log("[RGTT][LeaderboardService][Beaten] extra : " + record.extra);
                    var data = new LeaderboardDataRecieved
                    {
                        Country = record.country,
                        Extra = record.extra
,
                        Name = record.name,
                        Score = (int)record.rawValue,
                        Group = record.group,
                        FederatedId = record.userInfo.federatedId

                    };
                    return data;
                }).ToArray();

            }
            // Release runs even when the result was empty, freeing the shared MSDK_NONE slot for
            // the next score query.
            MSDK.Leaderboard_ReleaseScoresv2(MSDK.msdk_NetworkId.MSDK_NONE);

            if (callback != null)
                callback(reqStatus, receivedData);
        }

        /// <summary>
        /// Opens the native leaderboard only while Facebook is connected. Otherwise the call does
        /// nothing and reports nothing.
        /// </summary>
        public void ShowNetworkLeaderboard(string leaderboardID)
        {
            MSDK.msdk_NetworkId msdkNetwork = MSDK.msdk_NetworkId.MSDK_FACEBOOK;

            if (MSDK.SocialConnection_IsConnected(msdkNetwork) == MSDK.MSDK_TRUE)
                MSDK.Leaderboard_ShowNativeInterface(msdkNetwork, leaderboardID);
        }

        #endregion Score

        #region PublishStore
        /// <summary>
        /// Both arguments are checked before the coroutine starts. score is passed to MSDK as a
        /// string without being parsed.
        /// </summary>
        public void PublishRecordOnStoreLeaderboard(OnAsynCallCompleteStatusDel callback, string leaderboardID, string score)
        {
            ThrowIfParamNull(leaderboardID, "leaderboardID");
            ThrowIfParamNull(score, "score");
            m_CoroutineStarter.ExecuteCoroutine(PublishRecordOnStoreLeaderboardAsync(callback, leaderboardID, score));
        }

        IEnumerator PublishRecordOnStoreLeaderboardAsync(OnAsynCallCompleteStatusDel callback, string leaderboardID, string score)
        {
            MSDK.msdk_NetworkId network = MSDK.msdk_NetworkId.MSDK_FACEBOOK;
            // Because result starts as the not-connected error, a missing Facebook connection
            // falls through to FAILURE without issuing a request.
            MSDK.msdk_Result result = MSDK.msdk_Result.MSDK_ERROR_NET_NOT_CONNECTED;

            if (MSDK.SocialConnection_IsConnected(network) == MSDK.MSDK_TRUE)
            {
                char addScoreRequestId = MSDK.Leaderboard_CallPublishScore(network, leaderboardID, score);

                // Publishing is polled and read through the RegisterScore status and result
                // functions, but released through ReleasePublishScore.
                while (MSDK.Leaderboard_StatusRegisterScore(addScoreRequestId) != MSDK.msdk_Status.MSDK_VALID)
                    yield return null;

                result = MSDK.Leaderboard_ResultRegisterScore(addScoreRequestId);
                MSDK.Leaderboard_ReleasePublishScore(addScoreRequestId);
            }

            if (callback != null)
            {
                // Only MSDK_SUCCESS maps to SUCCESS. Every other result, including the initial
                // not-connected value, maps to FAILURE.
                if (result == MSDK.msdk_Result.MSDK_SUCCESS)
                    callback(AsynCallStatus.SUCCESS);
                else
                    callback(AsynCallStatus.FAILURE);
            }
        }
        #endregion PublishStore
    }
}
