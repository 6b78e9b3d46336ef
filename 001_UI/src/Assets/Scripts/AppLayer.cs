/*
 * Boots the game once the online service facade reports it is ready, then drives saving, telemetry
 * sessions and notification polling for the rest of the app's life. Start hands
 * OnOnlineServicesInitComplete to the facade and registers NotificationCallback with MSDK. The
 * callback's parsed result lands in the notification model, which CheckNotifications later polls.
 * When initialization completes, the shared DataContainer is set up, one view of each kind is
 * pulled from the scene and wrapped in a controller, the models are initialized, and timed saving
 * and notification checks are scheduled. m_OnlineServiceInitialized gates the save and resume
 * work, so those steps are skipped until setup has finished.
 */
using System;
using System.Collections.Generic;
using Gameplay.Views;
using Assets.Scripts.Online.Controllers;
using System.Linq;
using BelroLix.Houston.Services;
using JsonFx.Json;
using UnityEngine;
using Scripts;
using UI.Views;
using UI.Controllers;

namespace Assets.Scripts
{
	// handles high level program startup and shutdown, as well as top level state
	public class AppLayer : MonoBehaviour
	{
		private const int k_NumberOfNotificationRetries = 5; //How many times do we check if the callback was succesfull
		public DataContainer dataContainer;
		public GameObject uiRoot;
		public PopupBaseView genericPopupView;
		public Transform fullSceneGameplayObjects;
		public Transform sidekickSpawnPoints;
		public Transform bossSceneGameplayObjects;
		public Transform fullSceneHeroSpawn;
		public Transform sidekickSpawn;
		public CollectableManagerView collectableManagerViews;
		public Camera mainCamera;
		private GameplayController m_GameplayController;
        private HeroMenuController m_HeroMenuController;
		private List<SidekickController> m_SidekickControllerList = new List<SidekickController>();
		private SidekickMenuController m_SidekickMenuController;
		private RewindMenuController m_RewindMenuController;
		private ConsumableMenuController m_ConsumableMenuController;
		private MenuButtonsController m_MenuButtonsController;
		private DebugMenuController m_DebugMenuController;
		private RiftController m_RiftController;
	    private AdDialogueController m_AdDialogueController;
		private IdleGoldPopupController m_IdleGoldPopupController;
	    private QuickBuyMainHeroController m_QuickBuyMainHeroController;
	    private QuickBuySidekickController m_QuickBuySidekickController;
		private IOnlineController onlineServices;
		private BuffPopupController m_BuffPopupController;
		/// <summary>
		/// Set only inside the dataContainer null check, so it stays false if the container is
		/// missing.
		/// </summary>
		private bool m_OnlineServiceInitialized;
		private DailyDungeonController m_DailyDungeonController;
		private NotificationController m_NotificationController;
		private LeaderboardController m_LeaderboardController;
		private string callBackMessage = string.Empty;
		public ViewUpdateEvents viewUpdateEvents;

		private bool callBack;
		/// <summary>
		/// Counts CheckNotifications calls and is never reset, so the retry limit applies once per
		/// run.
		/// </summary>
		private int counter;
		/// <summary>
		/// Both registrations happen here. Building the game itself waits until the facade calls
		/// OnOnlineServicesInitComplete.
		/// </summary>
		private void Start()
		{
			onlineServices =  ObdeNix.BehaviourSingleton<OnlineServiceFacade>.instance;
			onlineServices.Init(OnOnlineServicesInitComplete);

			MSDK.Notification_RegisterCallback (NotificationCallback);

		}

		/// <summary>
		/// Records whether a notification payload arrived and what its type is, then always passes
		/// both to notificationModel.Init. Both fields are reset first, so a short payload reports
		/// no callback rather than a previous one. jsonString must not be null, or reading Length
		/// throws.
		/// </summary>
		private void NotificationCallback(string jsonString, int index)
		{
			callBackMessage = string.Empty;
			callBack = false;

			// Only strings longer than five characters are parsed; anything shorter leaves
			// callBack false and the message empty.
			if (jsonString.Length > 5) 
			{
				// A payload wrapped in a one-element JSON array is read from that element.
				object json = MoPubMiniJSON.Json.Deserialize (jsonString);
				List<object> jsonList = json as List<object>;

				// Either shape must decode to an object holding a "custom" object with a string
				// "type". A missing key, an empty array or another value type throws here, and
				// notificationModel.Init is then not reached.
				var jsonCallBack = (jsonList != null ? jsonList [0] : json) as Dictionary<string, object>; 
				var customData = jsonCallBack ["custom"] as Dictionary<string, object>;

				callBackMessage = (string)customData ["type"];
				callBack = true;
			}

			dataContainer.notificationModel.Init(callBack, callBackMessage);
		}

		/// <summary>
		/// Runs once the facade has finished initializing. Everything inside the null check depends
		/// on dataContainer. If it is null, no controllers are built, m_OnlineServiceInitialized
		/// stays false, and only the loading screen is removed.
		/// </summary>
		private void OnOnlineServicesInitComplete()
		{
			if (null != dataContainer)
			{
				// Seeds Unity's random generator from the milliseconds since system start, so
				// sequences differ between launches.
				UnityEngine.Random.seed = Environment.TickCount;
				// Runs before any controller is constructed, since every controller below is
				// handed this container.
				dataContainer.Init(onlineServices, viewUpdateEvents);

			    m_OnlineServiceInitialized = true;

                //Unity is bad and refuses to find anythign thats marked as include in build....
				var gameplayViews = uiRoot.GetComponentsInChildren<GameplayView>(true);
				// Passing true includes inactive objects. Each view is taken as element [0], so a
				// scene without that view type throws IndexOutOfRangeException and stops the rest
				// of setup. The debug menu is the only view whose presence is tested first.
				GameplayView gameplayView = gameplayViews[0];
				var quickBuyMainHeroViews = uiRoot.GetComponentsInChildren<QuickBuyMainHeroView>(true);
				QuickBuyMainHeroView quickBuyMainHeroView = quickBuyMainHeroViews[0];
                var quickBuySidekickViews = uiRoot.GetComponentsInChildren<QuickBuySidekickView>(true);
                QuickBuySidekickView quickBuySidekickView = quickBuySidekickViews[0];
				var skillViews = uiRoot.GetComponentsInChildren<SkillView>(true);
				var consumableViews = uiRoot.GetComponentsInChildren<ConsumableView>(true);
				var inventoryViews = uiRoot.GetComponentsInChildren<InventoryView>(true);
				var inventoryView = inventoryViews[0];
				var buffPopupViews = uiRoot.GetComponentsInChildren<BuffPopupView>(true);
				BuffPopupView buffView = buffPopupViews[0];
				var idleGoldPopupViews = uiRoot.GetComponentsInChildren<IdleGoldPopupView>(true);
				IdleGoldPopupView idleGoldView = idleGoldPopupViews[0];
			    var activeAbilityViews = uiRoot.GetComponentsInChildren<ActiveAbilityMasterView>(true);
			    ActiveAbilityMasterView activeAbilityMasterView = activeAbilityViews[0];
				var notificationViews = uiRoot.GetComponentsInChildren<NotificationView>(true);
				NotificationView notificationView = notificationViews[0];
				var heroMenuViews = uiRoot.GetComponentsInChildren<HeroMenuView>(true);
				HeroMenuView heroMenuView = heroMenuViews[0];
				var idleAbilityViews = uiRoot.GetComponentsInChildren<IdleAbilityView>(true);
				var sidekickMenuViews = uiRoot.GetComponentsInChildren<SidekickMenuView>(true);
				SidekickMenuView sidekickMenuView = sidekickMenuViews[0];
				var prestigeMenuViews = uiRoot.GetComponentsInChildren<PrestigeMenuView>(true);
				PrestigeMenuView prestigeMenuView = prestigeMenuViews[0];
				var shopMenuViews = uiRoot.GetComponentsInChildren<ShopMenuView>(true);
				ShopMenuView shopMenuView = shopMenuViews[0];
				var sidekickInfoViews = uiRoot.GetComponentsInChildren<SidekickInfoView>(true);
				SidekickInfoView sidekickInfoView = sidekickInfoViews[0];
				var heroInfoViews = uiRoot.GetComponentsInChildren<HeroInfoView>(true);
				HeroInfoView heroInfoView = heroInfoViews[0];
				var debugMenuViews = uiRoot.GetComponentsInChildren<DebugMenuView>(true);
				var interstitialAdViews = uiRoot.GetComponentsInChildren<InterstitialAdView>(true);
				InterstitialAdView interstitialAdView = interstitialAdViews[0];
				var audioViews = uiRoot.GetComponentsInChildren<AudioView>(true);
				AudioView audioView = audioViews[0];
				var adDialogueViews = uiRoot.GetComponentsInChildren<AdDialogueView>(true);
				AdDialogueView adDialogueView = adDialogueViews[0];
				var optionsMenuViews = uiRoot.GetComponentsInChildren<OptionsMenuView>(true);
				OptionsMenuView optionsMenuView = optionsMenuViews[0];
				var statsScreenViews = uiRoot.GetComponentsInChildren<StatsScreenView>(true);
				StatsScreenView statsScreenView = statsScreenViews[0];
				var achievementScreenViews = uiRoot.GetComponentsInChildren<AchievementScreenView>(true);
				AchievementScreenView achievementScreenView = achievementScreenViews[0];
				var achievementNotificationViewViews = uiRoot.GetComponentsInChildren<AchievementNotificationView>(true);
				AchievementNotificationView achievementNotificationView = achievementNotificationViewViews[0];
				var leaderboardViews = uiRoot.GetComponentsInChildren<LeaderboardView>(true);
				LeaderboardView leaderboardView = leaderboardViews[0];
				var menuButtonsViews = uiRoot.GetComponentsInChildren<MenuButtonsView>(true);
				MenuButtonsView menuButtonsView = menuButtonsViews[0];
				var onboardingViews = uiRoot.GetComponentsInChildren<OnboardingView>(true);
				OnboardingView onboardingView = onboardingViews[0];
				var eraTransitionViews = uiRoot.GetComponentsInChildren<EraTransistionView>(true);
				EraTransistionView eraTransistionView = eraTransitionViews[0];
				var rewardedAdViews = uiRoot.GetComponentsInChildren<RewardedAdview>(true);
				RewardedAdview rewardedAdView = rewardedAdViews[0];

			    // Rift, stage, crowd and cannon views come from the gameplay object tree, not from
			    // uiRoot.
			    var riftViewsGameplay = fullSceneGameplayObjects.GetComponentsInChildren<RiftView>(true);
			    RiftView riftViewGameplay = riftViewsGameplay[0];

				// There must be at least as many sidekick views as sidekickDataList.Count, since
				// the loop below indexes them by sidekick position.
				var sidekickViews = sidekickSpawnPoints.GetComponentsInChildren<SidekickView>(true);

				var heroViews = fullSceneHeroSpawn.GetComponentsInChildren<HeroView>(true);
				HeroView heroView = heroViews[0];

				var fullSceneViews = fullSceneGameplayObjects.GetComponentsInChildren<StageView>(true);
				StageView stageView = fullSceneViews[0];
				// The stage view is initialized here, well before its StageController is created
				// near the end of the controller list.
				stageView.Init();

                var crowdViews = fullSceneGameplayObjects.GetComponentsInChildren<CrowdView>(true);
                CrowdView crowdView = crowdViews[0];

                var cannonViews = fullSceneGameplayObjects.GetComponentsInChildren<CannonView>(true);

                var sidekickTintList = new List<CharacterFlashView>();
				// This overload fills the given list instead of returning an array. The sidekick
				// list comes from sidekickSpawn and the hero list from fullSceneHeroSpawn.
				sidekickSpawn.GetComponentsInChildren<CharacterFlashView>(true, sidekickTintList);

				var heroTintList = new List<CharacterFlashView>();
				fullSceneHeroSpawn.GetComponentsInChildren<CharacterFlashView>(true, heroTintList);

				var dailyDungeonViews = uiRoot.GetComponentsInChildren<DailyDungeonView>(true);

				var tournamentViews = uiRoot.GetComponentsInChildren<TournamentView>(true);
				TournamentView tournamentView = tournamentViews[0];

				m_SidekickControllerList = new List<SidekickController>();
				// Creates one controller per sidekick data entry, in the same order, so data index
				// i pairs with sidekickViews[i]. For example, three entries need views 0, 1 and 2.
				for (int i = 0; i < dataContainer.sidekickDataList.Count; i++)
				{
					SidekickController sidekickController = new SidekickController(dataContainer, i, sidekickViews[i], audioView);
					m_SidekickControllerList.Add(sidekickController);
				}

				m_MenuButtonsController = new MenuButtonsController(dataContainer, menuButtonsView);
				SkillsController skillsController = new SkillsController(dataContainer, skillViews.ToList());
				m_HeroMenuController = new HeroMenuController(dataContainer, heroMenuView);
				m_SidekickMenuController = new SidekickMenuController(dataContainer, sidekickMenuView);
				m_RewindMenuController = new RewindMenuController(dataContainer, prestigeMenuView);
				m_ConsumableMenuController = new ConsumableMenuController(dataContainer, shopMenuView, onlineServices, genericPopupView);

			    // If populating the store throws, the exception is logged and the remaining
			    // controllers are still created.
			    try
			    {
			        dataContainer.shopMenuModel.PopulateStore();
			    }
			    catch (Exception exception)
			    {
			        Debug.LogException(exception);
			    }

			    SidekickInfoController sidekickInfoController = new SidekickInfoController(dataContainer, sidekickInfoView);
				// The debug menu is optional. Without a DebugMenuView, the controller stays null
				// and later calls check for that.
				if (debugMenuViews.Length > 0)
				{
					m_DebugMenuController = new DebugMenuController(dataContainer, debugMenuViews[0]);
				}


				CameraController cameraController = new CameraController(mainCamera, dataContainer);
                m_RiftController = new RiftController(dataContainer, riftViewGameplay);
                m_AdDialogueController = new AdDialogueController(dataContainer, adDialogueView);
				OnboardingController onboardingController = new OnboardingController(dataContainer, onboardingView);
				EraTransistionController eraTransistionController = new EraTransistionController(dataContainer, eraTransistionView);

				m_GameplayController = new GameplayController(dataContainer, gameplayView);
				HeroInfoController heroInfoController = new HeroInfoController(dataContainer, heroInfoView);
				InventoryController inventoryController = new InventoryController(dataContainer, inventoryView, genericPopupView, onlineServices, consumableViews);

				OptionsMenuController optionsMenuController = new OptionsMenuController(dataContainer,  optionsMenuView, audioView, onlineServices);
				
				

                m_QuickBuyMainHeroController = new QuickBuyMainHeroController(dataContainer, quickBuyMainHeroView);
                m_QuickBuySidekickController = new QuickBuySidekickController(dataContainer, quickBuySidekickView);
                IdleAbilityController idleAbilityController = new IdleAbilityController(dataContainer, idleAbilityViews[0]);

				HeroController heroController = new HeroController(dataContainer, heroView);
				CollectableManagerController collectableController = new CollectableManagerController(dataContainer, collectableManagerViews);
				StageController stageController = new StageController(dataContainer, stageView);
                CrowdController crowdController = new CrowdController(dataContainer, crowdView);
                AudioController audioController = new AudioController(dataContainer, audioView);
				BuffPopupController buffPopupController = new BuffPopupController(dataContainer, buffView);
				m_IdleGoldPopupController = new IdleGoldPopupController(dataContainer, idleGoldView);
				ActiveBuffController activeBuffController = new ActiveBuffController(dataContainer, activeAbilityMasterView);
				RewardedAdViewController rewardedViewController = new RewardedAdViewController(dataContainer, rewardedAdView);
				InterstitialAdController interstitialAdController = new InterstitialAdController(dataContainer, interstitialAdView);
                CannonController cannonController = new CannonController(dataContainer, cannonViews);
                HeroTintController heroTintController = new HeroTintController(dataContainer, sidekickTintList);
				PlayerTintController playerTintController = new PlayerTintController(dataContainer, heroTintList);
				StatScreenController statScreenController = new StatScreenController(statsScreenView, dataContainer);
				AchievementScreenController achievementScreenController = new AchievementScreenController(dataContainer, achievementScreenView, onlineServices);

				AchievementNotificationController achievementNotificationController = new AchievementNotificationController(dataContainer, achievementNotificationView);
				achievementNotificationController.UpdateAchievementUnlocks(0);
				DailyDungeonController dailyDungeonController = new DailyDungeonController(dataContainer, dailyDungeonViews[0]);
				m_NotificationController = new NotificationController(dataContainer, notificationView);

				LeaderboardController leaderboardController = new LeaderboardController(dataContainer, leaderboardView, onlineServices);
				TournamentController tournamentController = new TournamentController(dataContainer, tournamentView);

				// InitModels, the telemetry calls and the progression model link all run after
				// every controller has been constructed. Moving them above the controller list
				// changes which controllers exist when they run.
				dataContainer.InitModels();
				dataContainer.telemetryModel.Legal();
				dataContainer.telemetryModel.StartSession();
				dataContainer.formulaData.m_ProgressionModel = dataContainer.progressionModel; //Kind of sloppy. There's probably a better design pattern but this works.

				// The first four controllers are hidden and then shown again, so each ends in its
				// shown state. The four menus after them are only hidden.
				m_GameplayController.HideView();
				m_GameplayController.ShowView();

				m_RiftController.HideView();
				m_RiftController.ShowView();

				m_MenuButtonsController.HideView();
				m_MenuButtonsController.ShowView();

				m_AdDialogueController.HideView();
				m_AdDialogueController.ShowView();

				m_HeroMenuController.HideView();
				m_SidekickMenuController.HideView();
				m_RewindMenuController.HideView();
				m_ConsumableMenuController.HideView();

				if(null != m_DebugMenuController)
				{
					m_DebugMenuController.HideView();
				}

                m_QuickBuyMainHeroController.UpdateView();
                m_QuickBuySidekickController.UpdateView();

                dataContainer.telemetryModel.UpdateConnectionTelemetry();

				InvokeRepeating("TimedSaving", 1.0f, 60.0f); //saves every 60 seconds
				InvokeRepeating("CheckNotifications", 1.0f, 1.0f); //checks for notifications to display every second while the app is running...
			}

			// Runs whether or not dataContainer was present, so the loading screen is removed in
			// both cases.
			if (LoadingScreen.current != null)
			{
				LoadingScreen.current.RemoveLoadingScreen();
			}
		}

		/// <summary>
		/// Ends the telemetry session, then saves, which does nothing before initialization. MSDK
		/// is shut down last, after the save.
		/// </summary>
		private void OnApplicationQuit()
		{
			dataContainer.telemetryModel.EndSession();
			SavePersistentDataToDisk();
			MSDK.msdk_Uninit ();
		}

		/// <summary>
		/// Escape, which is also the Android back button, closes the current menu. Before
		/// initialization the controller is null and the key is ignored.
		/// </summary>
		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (m_MenuButtonsController != null)
				{
					m_MenuButtonsController.CloseMenu();
				}
			}
		}

		/// <summary>
		/// Going to the background ends the telemetry session and saves. Coming back restarts the
		/// idle-gold, rift and telemetry work only once initialization is done. The facade's
		/// OnResume runs whenever its singleton exists.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				dataContainer.telemetryModel.EndSession();
				SavePersistentDataToDisk();
			}
			else
			{
				if (m_OnlineServiceInitialized)
				{
					m_IdleGoldPopupController.ShowViewIfNeeded();
					m_RiftController.StartSession();

                    // Connection telemetry is refreshed before StartSession opens the new session.
                    dataContainer.telemetryModel.UpdateConnectionTelemetry();
                    dataContainer.telemetryModel.StartSession();
				}

				if (null != ObdeNix.BehaviourSingleton<OnlineServiceFacade>.instance)
				{
					IOnlineController onlineService = ObdeNix.BehaviourSingleton<OnlineServiceFacade>.instance;
					onlineService.OnResume();
				}
			}
		}

		/// <summary>
		/// Shared by timed saves, pause and quit, and does nothing before initialization. The
		/// last-interaction time is stamped in UTC, and tournament opponents and the ghost are
		/// saved, before the facade flushes all data to the persistent store.
		/// </summary>
		private void SavePersistentDataToDisk()
		{
			if (m_OnlineServiceInitialized)
			{
                dataContainer.telemetryModel.UpdateConnectionTelemetry();
				dataContainer.idleFarmModel.dateTime = DateTime.UtcNow; //Call date when user last interacted with app..

                dataContainer.tournamentModel.SaveOpponents();
                dataContainer.ghostModel.SaveGhost();

				onlineServices.FlushAllDataToPersistentStore();
			}
		}

		/// <summary>
		/// InvokeRepeating finds this method by its name string, so renaming it silently stops the
		/// periodic save.
		/// </summary>
		private void TimedSaving()
		{
			SavePersistentDataToDisk();
		}

		/// <summary>
		/// Also invoked by name. Cancelling happens at the start of a call, but that same call
		/// still increments counter and checks for notifications. With callbackDetected false, the
		/// first call cancels and checks once. With it true, counter runs from 0 to 5 across six
		/// calls; the seventh sees 6 &gt; 5 and cancels, giving seven checks in all.
		/// </summary>
		private void CheckNotifications()
		{
			if ((!dataContainer.notificationModel.callbackDetected) || counter > k_NumberOfNotificationRetries)
			{
				CancelInvoke ("CheckNotifications");
			}

			counter++;
			m_NotificationController.CheckForNotifications ();
		}
	}
}
