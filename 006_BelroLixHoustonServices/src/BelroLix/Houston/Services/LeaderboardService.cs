/*
 * Builds leaderboard GET requests from the shared online data (environment URL, product id,
 * profile token or federated id) and passes them to the request manager. Each asynchronous reply
 * is routed through a lambda into a private completion handler. There are three flows: registering
 * a score, fetching scores, and fetching the scores around the player. Each handler turns the
 * transport status, and for fetches the parsed JSON, into an AsynCallStatus for the caller's
 * callback. Argument checks throw before any request starts, while exceptions raised while
 * building or sending a request are reported to the callback as FAIL.
 */
using System;
using System.Text;
using JsonFx.Json;
using BelroLix.Core;
using BelroLix.Houston.Db;
using BelroLix.Houston.DataModel;
using UnityEngine;

namespace BelroLix.Houston.Services
{
	/// <summary>
	///The Leaderboard Service 
	/// </summary>
	public class LeaderboardService
	{
		
		#region private memebrs
		/// <summary>
		/// The m_ HTTP requester.
		/// </summary>
		private readonly RequestManager m_HttpRequester;
        private readonly OnlineDataContainer m_Database;

        #endregion
        #region private members
        
        private string lbcode;
        private LeaderboardScoresBulk record;
        private string group;
        private string country;
        #endregion

		#region properties
		private bool isStarted;
		#endregion

		/// <summary>
		/// construct the specified service given the HTTP request and the database.
        /// </summary>
		/// <param name="httpRequester">Http requester.</param>
		/// <param name="db">Db.</param>
		public LeaderboardService(RequestManager httpRequester,OnlineDataContainer db)
		{
            // ThrowIfParamNull is an instance field, but field initializers run before the
            // constructor body, so the delegate is already assigned when these calls run.
            ThrowIfParamNull(httpRequester, "httpRequester");
            ThrowIfParamNull(db, "db");

			m_HttpRequester = httpRequester;
            m_Database = db;
		}


		/// <summary>
		/// Submit score for given leader board.
        /// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="lbcode">Lbcode.</param>
		/// <param name="gameAttributes">Game attributes.</param>
		/// <param name="lbDisplayName">Lb display name.</param>
		/// <param name="group">Group.</param>
		/// <param name="country">Country.</param>
		public void RegisterScoreOnLeaderboard( OnAsynCallCompleteStatusDel callback, 
                      							String lbcode,
                                                LeaderboardScore gameAttributes,
                                                String lbDisplayName = null,
                                                String group = null, 
                                                String country = null)
		{
			// These checks sit outside the try block, so a null or empty code, or a null score,
			// reaches the caller as an ArgumentException rather than as a FAIL callback.
			ThrowIfParamNull(lbcode, "lbcode");
			ThrowIfParamNull(gameAttributes, "gameAttributes");

			// jira bug DEFECT-2208, only if the override player name is null or empty then replace the player name with the display name.
			string nickname = string.IsNullOrEmpty(lbDisplayName) ? m_Database.profileData.username : lbDisplayName;

			try
			{
				// The whole score object is serialized to JSON and URL-escaped, then sent as a
				// single query value.
				string score = WWW.EscapeURL(JsonWriter.Serialize(gameAttributes));

				// The nickname is sent as Base64 of its UTF-8 bytes and then URL-escaped, because
				// Base64 can contain '+', '/' and '='. Group and country are appended only when
				// non-empty; for example, group "eu" with a null country adds just "&group=eu".
				string getURL = m_Database.gameEnvironment.leaderBoardURL +
								"?action=register_score" +
								"&productid=" + m_Database.productConfig.id +
								"&brimedex_access_token=" + m_Database.profileData.vallaraAccessToken +
								"&lb_code=" + lbcode +
								"&name=" + WWW.EscapeURL(Convert.ToBase64String(Encoding.UTF8.GetBytes(nickname))) +
								(string.IsNullOrEmpty(group) ? "" : "&group=" + group) +
								(string.IsNullOrEmpty(country) ? "" : "&country=" + country) +
								"&score=" + score;
				// The lambda captures the caller's callback; the response body is dropped and only
				// the status is forwarded.
				m_HttpRequester.MakeGetRequestAsync(getURL, (string response, RequestManager.EResponseStatus status) => { OnRegisterScoreComplete(callback, status); });
			}
			catch (Exception)
			{

				// Reached when serialization, escaping or starting the request throws; with a null
				// callback the failure goes unreported.
				if (callback != null)
					callback(AsynCallStatus.FAIL);
			}
			

		}



		void OnRegisterScoreComplete(OnAsynCallCompleteStatusDel callback,RequestManager.EResponseStatus status)
		{
			AsynCallStatus responseStatus = AsynCallStatus.SUCCESS;

			if(status != RequestManager.EResponseStatus.SUCCESS)
			{
				responseStatus = AsynCallStatus.FAIL;
			}

			if(callback != null)
				callback(responseStatus);
		}

		/// <summary>
		/// Unlike score registration, this identifies the player by federated id and sends no
		/// product id or token; isExtra defaults to true and adds "&amp;extra=true".
		/// </summary>
		public void GetScoreFromLeaderboard(OnAsynCallCompleteResultDel<LeaderboardDataRecieved[]> callback, String lbcode, bool isExtra = true, string group = null, string country = null)
        {

            ThrowIfParamNull(lbcode, "lbcode");
            
            try
			{
				
				
				// Example: lbcode "weekly", group null, country "FR" and isExtra true give
				// "...?action=get_score&federated_id=<id>&lb_code=weekly&country=FR&extra=true".
				string getURL = m_Database.gameEnvironment.leaderBoardURL + 
					                                    "?action=get_score" +
						                                "&federated_id=" + m_Database.profileData.federatedId +

						                            "&lb_code=" + lbcode +
                                                (string.IsNullOrEmpty(group)?"":"&group=" + group) +
                                                (string.IsNullOrEmpty(country)?"":"&country="+country) +
                                                    (isExtra ? "&extra=true" : "");

				m_HttpRequester.MakeGetRequestAsync(getURL, (string response,RequestManager.EResponseStatus status)=>{ OnGetScoreComplete(callback, response, status);});
			}
			catch (Exception)
			{
				
				if(callback != null)
					callback(AsynCallStatus.FAIL,null);
			}
		}

		void OnGetScoreComplete(OnAsynCallCompleteResultDel<LeaderboardDataRecieved[]> callback, string response,RequestManager.EResponseStatus status)
		{
			// Starts as FAIL, so a non-SUCCESS transport status skips parsing and reports failure.
			AsynCallStatus responseStatus = AsynCallStatus.FAIL;
			LeaderboardDataRecieved[] rankings = null;

			if(status == RequestManager.EResponseStatus.SUCCESS)
			{			
				try
				{


					// A parse exception falls into the catch and becomes FAIL; a body that
					// deserializes to null still counts as SUCCESS, and the callback then receives
					// null.
					rankings = JsonReader.Deserialize<LeaderboardDataRecieved[]>(response);

                    if (rankings != null)
                    {
                        foreach (var rank in rankings)
                        {
                          
                        }
                    }

					responseStatus = AsynCallStatus.SUCCESS;
				}
				catch (Exception)
				{
					responseStatus = AsynCallStatus.FAIL;
				}
				
			}

			// The callback receives null on FAIL and the parsed array, which may itself be null,
			// on SUCCESS.
			if(callback != null)
				if(AsynCallStatus.FAIL == responseStatus)
				{
					callback(responseStatus,null);
				}
				else
					callback(responseStatus, rankings);
		}
        #region world war
        /// <summary>
        /// Gets the surround scores.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <param name="lbcode">Lbcode.</param>
        /// <param name="aroundPlayer">If 0 server default take place which is 10 (beaten, identical, to beat).</param>
        /// <param name="removeDuplicateNicknames">If set to <c>true</c> remove duplicate nicknames.</param>
        /// <param name="group">Group.</param>
        /// <param name="country">Country.</param>
        public void GetSurroundScores(OnAsynCallCompleteResultDel<SurroundScoreData> callback, String lbcode, int aroundPlayer = 0, bool removeDuplicateNicknames = true, 
                                      String group = null, String country = null, bool isExtra = true)
		{
			// removeDuplicateNicknames is not sent to the server; the completion lambda captures
			// it and passes it to the handler.
			ThrowIfParamNull(lbcode, "lbcode");
			
			try
			{
				// A positive aroundPlayer requests the same count on both sides; for example, 3
				// adds "&beaten_players=3&players_to_beat=3". Zero or a negative value omits both,
				// so the server default applies.
				string getURL = m_Database.gameEnvironment.leaderBoardURL + 
					                                    "?action=get_around" +
						                                "&federated_id=" + m_Database.profileData.federatedId +
						                                "&lb_code=" + lbcode + 
                                                        (aroundPlayer >0 ?"&beaten_players="+aroundPlayer +"&players_to_beat="+aroundPlayer :"") +
                                                        (string.IsNullOrEmpty(group)?"":"&group=" + group) +
                                                        (string.IsNullOrEmpty(country)?"":"&country="+country) +
                                                        (isExtra? "&extra=true" : "");

				m_HttpRequester.MakeGetRequestAsync(getURL, (string response,RequestManager.EResponseStatus status)=>{ OnGetSurroundScoresComplete(callback, response, status, removeDuplicateNicknames);});
			}
			catch (Exception)
			{
				
				if(callback != null)
					callback(AsynCallStatus.FAIL,null);
			}
		}

		void OnGetSurroundScoresComplete(OnAsynCallCompleteResultDel<SurroundScoreData> callback, string response, 
                                                 RequestManager.EResponseStatus status, bool removeDuplicateNicknames)
		{
			AsynCallStatus responseStatus = AsynCallStatus.FAIL;
			SurroundScoreData around = null;
			if(status == RequestManager.EResponseStatus.SUCCESS)
			{			
				try
				{
					// A body of exactly "[]" skips deserialization, so the callback gets SUCCESS
					// with null SurroundScoreData.
					if(string.Compare(response, "[]") != 0)
					{
                        // Need to replace the field of the json.
                        response = response.Replace("to beat\":", "to_beat\":");
						// After the rewrite, a body such as {"to beat":[...]} is deserialized as
						// {"to_beat":[...]}; other keys are untouched.
						around = JsonReader.Deserialize<SurroundScoreData>(response);

						if(around != null)
						{
							if(around.Identical != null)
							{
								foreach (var item in around.Identical)
								{
								}  
							}

							if(around.Beaten != null)
							{
								foreach (var item in around.Beaten)
								{
								}  
							}

							if(around.ToBeat != null)
							{
								foreach (var item in around.ToBeat)
								{
								}
							}

						}
					}
						
					// Reached both for the "[]" case and for a successful parse, so SUCCESS does
					// not guarantee a non-null result.
					responseStatus = AsynCallStatus.SUCCESS;
				}
				catch (Exception)
				{
					responseStatus = AsynCallStatus.FAIL;
				}
				
			}

			if(callback != null)
				if(AsynCallStatus.FAIL == responseStatus)
				{
					callback(responseStatus,null);
				}
				else
					callback(responseStatus, around);
		}


        #endregion

        /// <summary>
        /// Null always throws an ArgumentException whose message is the parameter name. Empty is
        /// rejected only when the runtime type is exactly string, so any non-null value of another
        /// type passes.
        /// </summary>
        private Action<object, String> ThrowIfParamNull = (value, paramName) =>
        {
            Action<string> throwException = name => 
                {
                    throw new ArgumentException(name);
                };

            if(value == null)
                throwException(paramName);

            if(value.GetType() == typeof(String) && string.IsNullOrEmpty(value as string))
                throwException(paramName);
        };
	}
}
