using System;
using System.Collections;
using BelroLix.Core;

namespace BelroLix.Houston.Services
{
	public class MSDKAchievementService
	{
		private Action<object, string> ThrowIfParamNull = delegate (object value, string paramName) {		
			Action<string> throwAction = delegate(string name) {
				throw new ArgumentException(name);
			};
			
			if (value == null)
				throwAction(paramName);

			var isString = value.GetType() == typeof(string);
			
			if (isString)
				if (String.IsNullOrEmpty(value as string))
					throwAction(paramName);
		};

		private ICoroutineStarter m_CoroutineStarter;

		public MSDKAchievementService(ICoroutineStarter coroutineStarter)
		{
			m_CoroutineStarter = coroutineStarter;
		}
		
		delegate void StartAsyncCall();
		delegate MSDK.msdk_Status IsAsyncCallComplete();
		
		public void GetAchievements(AsynCallStatus status)
		{
			MSDK.msdk_NetworkId network = MSDK.msdk_NetworkId.EMPTY;
			#if UNITY_IOS
				network = MSDK.msdk_NetworkId.APPLE;
			#elif UNITY_ANDROID
				network = MSDK.msdk_NetworkId.GOOGLE;
			#endif
			
			if (status == AsynCallStatus.SUCCESS)
			{
				m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(
					delegate(){ MSDK.Achievement_CallGameAchievements(network); },
					delegate(){ return MSDK.Achievement_StatusAchievements(network); },
					delegate(){ OnFetchGameAvailableAchievements(); }
				));
			}
		}

		void OnFetchGameAvailableAchievements()
		{
			MSDK.msdk_NetworkId network = MSDK.msdk_NetworkId.EMPTY;
			#if UNITY_IOS
				network = MSDK.msdk_NetworkId.APPLE;
			#elif UNITY_ANDROID
				network = MSDK.msdk_NetworkId.GOOGLE;
			#endif
			
			MSDK.Achievement_ResultAchievement(network);
			
			//It's required to manually release the temporary load from memory.
			MSDK.Achievement_ReleaseAchievements(network);
		}
		
		/// <summary>
		/// Starts a coroutine that sends the achievement's progress to the platform network.
		/// </summary>
		/// <param name="callback"> Receives whether the update succeeded.</param>
		/// <param name="achievementData"> The achievement to update.</param>
		/// <param name="percentComplete"> The new completion percentage.</param>
		/// <param name="achievementURL"> The achievement's URL.</param>
		public void UpdateAchievement(OnAsynCallCompleteStatusDel callback, global::Data.StoreAchievementData achievementData, ushort percentComplete, string achievementURL)
		{
			
			ThrowIfParamNull(achievementData, "achievementData");
			ThrowIfParamNull(percentComplete, "percentComplete");
			
			m_CoroutineStarter.ExecuteCoroutine(UpdateAchievementAsyn(callback, achievementData, percentComplete, achievementURL));
		}
		
		
		/// <summary>
		/// Sends the achievement's progress to the platform network and polls until the request completes.
		/// </summary>
		/// <param name="callback"> Receives whether the update succeeded.</param>
		/// <param name="achievementData"> The achievement to update.</param>
		/// <param name="percentComplete"> The new completion percentage.</param>
		/// <param name="achievementURL"> The achievement's URL.</param>
		public IEnumerator UpdateAchievementAsyn(OnAsynCallCompleteStatusDel callback, global::Data.StoreAchievementData achievementData, ushort percentComplete, string achievementURL)
		{
			MSDK.msdk_NetworkId network = MSDK.msdk_NetworkId.EMPTY;
			#if UNITY_IOS
				network = MSDK.msdk_NetworkId.APPLE;
			#elif UNITY_ANDROID
				network = MSDK.msdk_NetworkId.GOOGLE;
			#endif
			
			MSDK.msdk_UserAchievement userAchievement = new MSDK.msdk_UserAchievement(); 

			if (String.Compare (UnityEngine.Application.bundleIdentifier, "com.valdemex.dev.tappids", StringComparison.OrdinalIgnoreCase) != 0) {
				userAchievement.achievementId = achievementData.androidProdAchievementID;
			} else {
				userAchievement.achievementId = achievementData.androidDevAchievementID;
			}	
			userAchievement.networkId = network;			
			userAchievement.achievementUrl = achievementURL;
			userAchievement.percentComplete = percentComplete;

			char requestID = MSDK.Achievement_CallUpdateAchievement(userAchievement);
			while (MSDK.Achievement_StatusUpdateAchievement(requestID) != MSDK.msdk_Status.ON)
			{
				yield return null;
			}
			MSDK.msdk_Result result = MSDK.Achievement_ResultUpdateAchievement(requestID);
			// It's required to manually release the temporary load from memory.
			MSDK.Achievement_ReleaseUpdateAchievement(requestID);
			if (result == MSDK.msdk_Result.S_OK)
			{
				callback(AsynCallStatus.SUCCESS);
			}
			else
			{
				callback(AsynCallStatus.FAILED);
			}
		}		
		
		public void ShowNetworkAchievement()
		{
			MSDK.msdk_NetworkId network = MSDK.msdk_NetworkId.EMPTY;
			#if UNITY_IOS
				network = MSDK.msdk_NetworkId.APPLE;
			#elif UNITY_ANDROID
				network = MSDK.msdk_NetworkId.GOOGLE;
			#endif

			if (MSDK.SocialConnection_IsConnected(network) == MSDK.MSDK_TRUE)
				MSDK.Achievement_ShowNativeInterface(network);
		}
		
		
		private IEnumerator MSDKAsyncPoll(StartAsyncCall startAsync, IsAsyncCallComplete isComplete, OnAsynCallCompleteDel onComplete)
		{
			startAsync();
			while (isComplete() != MSDK.msdk_Status.ON)
			{
				yield return null;
			}
			onComplete();
		}
	}
}
