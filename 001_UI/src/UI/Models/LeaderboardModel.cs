/*
 * Supplies tournament opponents from an online leaderboard and fills any remaining slots with
 * generated ones. LoadLeaderboard requests scores around the player's rank and the callback keeps
 * the result only on success; GetGhostDataOpponents then draws random entries from it, and
 * GenerateArtificialOpponents fills the rest of the same array starting at the count it returned.
 * Finished ghost recordings are posted as scores through the online controller when the social
 * connection is up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Data;
using Assets.Scripts.Online.Controllers;
using BelroLix.Houston.Services;
using BelroLix.Houston.DataModel;

namespace UI.Models
{
	public class LeaderboardModel
	{
		public delegate void OnLeaderboardLoadedEvent( AsynCallStatus status );
		public OnLeaderboardLoadedEvent onLeaderboardLoaded;
		
		IOnlineController m_OnlineController;
		DataContainer m_DataContainer;
		SurroundScoreData m_FetchedOpponents;
		bool m_LeaderboardLoaded;
		SurroundScoreData m_HoustonLeaderboardResult;


		public LeaderboardModel(DataContainer dataContainer, IOnlineController onlineController)
		{
			m_DataContainer = dataContainer;
			m_OnlineController = onlineController;

			// Reads ghostModel from the container, so it must be set before this model is built.
			m_GhostModel.onRecordingFinished += PostScore;

		}

		LeaderboardData m_LeaderboardData
		{
			get
			{
				return m_DataContainer.leaderboardData;
			}
		}

		TournamentData m_TournamentData
		{
			get
			{
				return m_DataContainer.tournamentData;
			}
		}

		TournamentModel m_TournamentModel
		{
			get
			{
				return m_DataContainer.tournamentModel;
			}
		}

		TournamentGhostRecordingModel m_GhostModel
		{
			get
			{
				return m_DataContainer.ghostModel;
			}
		}
		
		ArtificialOpponentData m_ArtificialOpponentData
		{
			get
			{
				return m_DataContainer.artificialOpponentData;
			}
		}

		void OnLeaderboardLoaded(AsynCallStatus status, SurroundScoreData result)
		{
			// A failed load clears any earlier result, so GetGhostDataOpponents then returns 0.
			m_HoustonLeaderboardResult = status == AsynCallStatus.SUCCESS ? result : null;

			if ( onLeaderboardLoaded != null )
			{
				onLeaderboardLoaded( status );
			}		
		}
		
		
		public void LoadLeaderboard( int opponentsToLoadAboveAndBelowPlayerRank )
		{
			m_OnlineController.GetSurroundScoresFromLeaderboard( (status,result)=>{OnLeaderboardLoaded( status, result );},
			                                                     m_LeaderboardData.ghostDataLeaderboardKey,
			                                                     opponentsToLoadAboveAndBelowPlayerRank,
			                                                     true);
		}
		
		private void PostScore( LeaderboardScore houstonLeaderboardScore )
		{

			MSDK.msdk_NetworkId connectionNetwork = MSDK.msdk_NetworkId.NET_IOS_GC;
			// Scores are only posted while this social network is connected, under its user name;
			// otherwise NOT_FOUND goes straight to OnPostComplete.
			if ( MSDK.SocialConnection_IsConnected( connectionNetwork ) == MSDK.MSDK_TRUE )
			{
				MSDK.msdk_UserInfo socialInfo = MSDK.SocialConnection_GetInfo( connectionNetwork );
				m_OnlineController.RegisterScoresToLeaderboard( OnPostComplete , m_LeaderboardData.ghostDataLeaderboardKey, houstonLeaderboardScore, socialInfo.username );
			}
			else
			{
				OnPostComplete( AsynCallStatus.NOT_FOUND );
			}
		}
		
		private void OnPostComplete( AsynCallStatus status )
		{

		}

		/// <summary>
		/// opponentArray must hold at least numberOfOpponentsRequested entries; the return value is
		/// how many leading entries were filled.
		/// </summary>
		public int GetGhostDataOpponents(int numberOfOpponentsRequested, ref TournamentOpponent[] opponentArray)
		{
			if(m_HoustonLeaderboardResult == null)
			{
				return 0;
			}

			List<LeaderboardDataRecieved> houstonList = new List<LeaderboardDataRecieved>();

			if(m_HoustonLeaderboardResult.Beaten != null)
			{
				houstonList.AddRange(m_HoustonLeaderboardResult.Beaten);
			}
			if(m_HoustonLeaderboardResult.ToBeat != null)
			{
				houstonList.AddRange(m_HoustonLeaderboardResult.ToBeat);
			}
			if(m_HoustonLeaderboardResult.Identical != null)
			{
				houstonList.AddRange(m_HoustonLeaderboardResult.Identical);
			}

			int numberOfOpponentsFilled = 0;


			while( numberOfOpponentsFilled < numberOfOpponentsRequested && houstonList.Count > 0 )
			{
				// Unity's integer Range excludes the upper bound, so this picks a valid index; the
				// pick is then removed so no entry is drawn twice.
				System.Int32 rand = UnityEngine.Random.Range(0, houstonList.Count);

				LeaderboardDataRecieved thisData = houstonList[rand];
				houstonList.Remove(thisData);


				if(thisData.Extra != null)
				{
					// Name and rank are written before the entry is checked, so a rejected entry
					// leaves them in a slot that the next accepted entry overwrites.
					opponentArray[numberOfOpponentsFilled].opponentName = thisData.Name;
					opponentArray[numberOfOpponentsFilled].previousRank = 0;

					// Extra is colon-separated and its second chunk gives the count of times that
					// follow. Example: "a:3:10:20:30" has 5 chunks, matching 3 + 2, and gives
					// times 10, 20, 30; a count that does not match skips the entry.
					string[] chunks = thisData.Extra.Split( new char[]{ ':' } );
					int arrayLength = int.Parse( chunks[1] );
					if( chunks.Length == arrayLength + 2 )
					{
						opponentArray[numberOfOpponentsFilled].times = new System.Int32[arrayLength];
						int chunkCount = 2;
						for(int chunkArrayIndex = 0; chunkArrayIndex < arrayLength; ++chunkArrayIndex )
						{
							opponentArray[numberOfOpponentsFilled].times[chunkArrayIndex] = System.Int32.Parse(chunks[chunkCount]);
							++chunkCount;
						}
						++numberOfOpponentsFilled;
					}
				}
				
			}
			
			return numberOfOpponentsFilled;
		}

		/// <summary>
		/// Fills entries from numberOfGhosts to the end of opponentArray, giving each a random name
		/// and a timeline of level-completion seconds spread over bursts of play within one day.
		/// </summary>
		public void GenerateArtificialOpponents(int numberOfGhosts, ref TournamentOpponent[] opponentArray)
		{
			string[] names = m_ArtificialOpponentData.screenNames.text.Split("\n"[0]);

			for(int i = numberOfGhosts; i < opponentArray.Length; ++i)
			{
				opponentArray[i].opponentName = names[UnityEngine.Random.Range(0, names.Length)];

				float opponentMaxLevelModifier = m_ArtificialOpponentData.opponentMaxLevelDistribution.Evaluate(UnityEngine.Random.Range(0.0f,1.0f));

				Int32 opponentMaxLevel = (Int32)Mathf.Max(m_ArtificialOpponentData.lowestMaximumLevel,m_TournamentModel.tournamentDifficultyLevel*opponentMaxLevelModifier);

				opponentArray[i].times  = new Int32[opponentMaxLevel];


				// The upper bound is excluded; one extra burst is added per levelsPerBonusBurst
				// levels, so 45 levels at 10 per bonus adds 4.
				Int32 numberOfBursts = UnityEngine.Random.Range(m_ArtificialOpponentData.minNumberOfBurstsPerDay, m_ArtificialOpponentData.maxNumberOfBurstsPerDay);

				Int32 bonusBurst = opponentMaxLevel / m_ArtificialOpponentData.levelsPerBonusBurst;
				numberOfBursts += bonusBurst;

				float growthSum = 0.0f;
				for(Int32 j = 0; j < numberOfBursts; ++j)
				{
					growthSum += Mathf.Pow(m_ArtificialOpponentData.growthConstant, j);
				}

				// Bursts grow geometrically. Example: growth constant 2, 3 bursts and 20 levels
				// give a sum of 7, a base of 2 and bursts of 2, 4 and 8; the 6 left over go to the
				// first burst, making 8, 4, 8.
				Int32 baseLevelsInBurst = (Int32)(opponentMaxLevel/growthSum);

				Int32[] levelsInBurst = new Int32[numberOfBursts];

				Int32 remainingLevels = opponentMaxLevel;

				for(Int32 j = 0; j < numberOfBursts; ++j)
				{
					Int32 levelsThisBurst = (Int32)(baseLevelsInBurst*(Mathf.Pow(m_ArtificialOpponentData.growthConstant, j)));
					// Every burst gets at least one level, so the division by levelsInBurst below
					// never divides by zero.
					if(levelsThisBurst < 1)
					{
						levelsThisBurst = 1;
					}
					remainingLevels -= levelsThisBurst;
					levelsInBurst[j] = levelsThisBurst;
				}

				if(remainingLevels > 0)
				{
					levelsInBurst[0] += remainingLevels;
				}

				Int32[] burstDurationsInSeconds = new Int32[numberOfBursts];
				Int32[] levelDurationInSeconds = new Int32[numberOfBursts];

				for(Int32 j = 0; j < numberOfBursts; ++j)
				{
					Int32 baseBurstDurationInSeconds = UnityEngine.Random.Range(m_ArtificialOpponentData.minBurstDurationInSeconds, m_ArtificialOpponentData.maxBurstDurationInSeconds);
					Int32 burstDurationInSeconds = baseBurstDurationInSeconds + (Int32)(UnityEngine.Random.Range(m_ArtificialOpponentData.minSecondsPerLevel, m_ArtificialOpponentData.maxSecondsPerLevel) * levelsInBurst[j]);

					burstDurationsInSeconds[j] = burstDurationInSeconds;
					// Integer division spreads the burst duration evenly over its levels, dropping
					// any remainder.
					levelDurationInSeconds[j] = burstDurationsInSeconds[j] / levelsInBurst[j];
				}

				Int32[] burstStartSeconds = new Int32[numberOfBursts];
				burstStartSeconds[0] = 0;

				
				// Picks a window of 28800 seconds that ends within the day; later burst starts
				// strictly inside it are redrawn, while the first burst starts at second 0.
				Int32 napStart = UnityEngine.Random.Range(0, 60*60*24-60*60*8);
				Int32 napEnd = napStart + 28800;

				for(Int32 j = 1; j < numberOfBursts; ++j)
				{
					Int32 currentBurstStartSeconds = UnityEngine.Random.Range(0, 60*60*24);

					while(currentBurstStartSeconds > napStart && currentBurstStartSeconds < napEnd)
					{
						currentBurstStartSeconds = UnityEngine.Random.Range(0, 60*60*24);
					}

					burstStartSeconds[j] = currentBurstStartSeconds;
				}


				// After sorting, burst j takes the j-th earliest start, so burst sizes keep their
				// order while starts run forward in time.
				System.Array.Sort(burstStartSeconds); 

				Int32 currentLevelNumber = 0;
				Int32 currentSecond = 0;

				// A burst whose start falls before the previous burst ended begins where that one
				// ended instead.
				for(Int32 j = 0; j < numberOfBursts; ++j)
				{
					while(currentSecond < burstStartSeconds[j]) ++currentSecond;

					for(Int32 k = 0;k < levelsInBurst[j]; ++k)
					{
						currentSecond += levelDurationInSeconds[j];
						
						// When minimum-one bursts add up to more levels than times holds, the
						// writes past its end are caught and dropped.
						try
						{
							opponentArray[i].times[currentLevelNumber] = currentSecond;
						}
						catch(System.IndexOutOfRangeException)
						{
						}
						++currentLevelNumber;
					}
				}
			}
		}
	}
}
