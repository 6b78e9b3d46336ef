/*
 * Builds and holds every UI and gameplay model for a session. Static configuration comes from
 * inspector-assigned asset fields, and each model's saved state is restored from the online
 * services by a string key. Init creates the models and hands each one this container and the
 * shared ViewUpdateEvents, so models can reach one another and their config through it. InitModels
 * then initialises them in a fixed dependency order and has to come after Init, because it calls
 * into fields that Init fills. LateUpdate raises onModelUpdate once per frame for anything
 * subscribed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts;
using UI.Models;
using Data;
using UI.Views;
using Gameplay.Models;
using BelroLix.Domain;
using Assets.Scripts.Online.Controllers;

// DataContainer is the main data structure for maintaining and updating views
// Houses the various UI models that maintain data
public class DataContainer : MonoBehaviour
{
  /// <summary>
  /// These configuration assets are assigned in the inspector. The length of each list decides how
  /// many per-item models Init creates from it.
  /// </summary>
  public FormulaData formulaData;
  public List<EraData> eraDataList = new List<EraData>();
  public List<SkillData> skillDataList = new List<SkillData>();
  public List<SidekickData> sidekickDataList = new List<SidekickData>();
  public List<PerkTier> perkTiers = new List<PerkTier>();
  public List<ConsumableData> consumableData = new List<ConsumableData>();
  public List<DailyDungeonData> dailyDungeonData;

  public List<BandanaVariationData> bandanaVariationData = new List<BandanaVariationData>();
  public List<BodyVariationData> bodyVariationData = new List<BodyVariationData>();
  public List<GuitarVariationData> guitarVariationData = new List<GuitarVariationData>();

  public List<MainHeroProgressSkillData> mainHeroProgressSkillData = new List<MainHeroProgressSkillData>();
  public List<StatTrackingData> statTrackingData = new List<StatTrackingData>();
  public List<AchievementData> achievmentData = new List<AchievementData>();

  public List<StoreAchievementData> storeAchievementData = new List<StoreAchievementData>();

  public DailyDungeonCommonData dailyDungeonCommonData;
  public ConsumableDropRateData dropRateData;
  public CameraData cameraData;
  public RiftData riftData;
  public MenuData menuData;
  public MobData mobData;
  public CrowdData crowdData;

  /// <summary>
  /// Raised from LateUpdate every frame; handlers are added with += and receive no arguments.
  /// </summary>
  public ModelUpdate onModelUpdate;

  public IdleAbilityData idleAbilityData;

  public AdIntData adIntData;
  public OnlineStoreData onlineStoreData;

  /// <summary>
  /// Whatever the inspector holds here is replaced in Init by the online services' A/B data, and
  /// InitModels passes that replaced value to the A/B model.
  /// </summary>
  public BelroLix.Houston.Data.ABTesting abTestDataHouston;
  public TournamentData tournamentData;
  public LeaderboardData leaderboardData;
  public ArtificialOpponentData artificialOpponentData;

  /// <summary>
  /// Every model field stays null until Init runs, so the matching property returns null before
  /// then.
  /// </summary>
  EnemyModel m_EnemyModel;
  HeroModel m_HeroModel;
  ProgressionModel m_ProgressionModel;
  CurrencyModel m_CurrencyModel;
  IdleFarmModel m_IdleFarmModel;
  RiftModel m_RiftModel;
  AdModel m_AdModel;
  InterstitialAdModel m_InterstitialAdModel;
  CollectableManagerModel m_CollectableManagerModel;
  SidekickMenuModel m_SidekickMenuModel;
  MainHeroMenuModel m_MainHeroMenuModel;
  RewindMenuModel m_RewindMenuModel;
  ConsumableMenuModel m_ShopMenuModel;
  HeroInfoModel m_HeroInfoModel;
  SideKickInfoModel m_SideKickInfoModel;
  OnboardingModel m_OnboardingModel;
  InventoryModel m_InventoryModel;
  ConsumableDropRateModel m_DropRateModel;
  QuickBuyHeroModel m_QuickBuyHeroModel;
  QuickBuySidekickModel m_QuickBuySidekickModel;
  CrowdModel m_CrowdModel;
  IdleAbilityModel m_IdleAbilityModel;
  BuffPopupModel m_BuffPopupModel;
  CallToActionModel m_CallToActionModel;
  OptionsModel m_OptionsModel;
  StatTrackingModel m_StatTrackingModel;
  TelemetryModel m_TelemetryModel;
  ABTestingModel m_ABTestingModel;
  DailyDungeonModel m_DailyDungeonModel;
  GameplayModel m_GameplayModel;
  EraTransitionModel m_EraTransitionModel;
  NotificationModel m_NotificationModel;
  TournamentModel m_TournamentModel;
  TournamentGhostRecordingModel m_GhostModel;
  LeaderboardModel m_LeaderboardModel;
  StoreAchievementModel m_StoreAchievementModel;

  /// <summary>
  /// Init fills these per-item lists in the order of their config lists. The perk and variation
  /// lists flatten several config lists into one.
  /// </summary>
  List<SkillModel> m_SkillModelList = new List<SkillModel>();
  List<SidekickModel> m_SidekickModelList = new List<SidekickModel>();
  List<PerkModel> m_PerkModelList = new List<PerkModel>();
  List<ConsumableModel> m_ConsumableModelList = new List<ConsumableModel>();
  List<MainHeroProgressSkillModel> m_MainHeroProgressSkillModelList = new List<MainHeroProgressSkillModel>();
  List<VariationModel> m_VariationModelList = new List<VariationModel>();
  List<AchievementModel> m_AchievementModelList = new List<AchievementModel>();

  public EnemyModel enemyModel { get { return m_EnemyModel; } }
  public HeroModel heroModel { get { return m_HeroModel; } }
  public ProgressionModel progressionModel { get { return m_ProgressionModel; } }
  public CurrencyModel currencyModel { get { return m_CurrencyModel; } }
  public IdleFarmModel idleFarmModel { get { return m_IdleFarmModel; } }
  /// <summary>
  /// Returns the internal list itself, not a copy, so callers share it and can change it; the other
  /// list properties behave the same way.
  /// </summary>
  public List<SkillModel> skillModelList { get { return m_SkillModelList; } }
  public List<SidekickModel> sidekickModelList { get { return m_SidekickModelList; } }
  public List<PerkModel> perkModelList { get { return m_PerkModelList; } }
  public List<ConsumableModel> consumableModelList { get { return m_ConsumableModelList; } }
  public List<MainHeroProgressSkillModel> mainHeroProgressSkillModelList { get { return m_MainHeroProgressSkillModelList; } }
  public RiftModel riftModel { get { return m_RiftModel; } }
  public AdModel adModel { get { return m_AdModel; } }
  public InterstitialAdModel interstitialAdModel { get { return m_InterstitialAdModel; } }
  public CollectableManagerModel collectableManagerModel { get { return m_CollectableManagerModel; } }
  public SidekickMenuModel sidekickMenuModel { get { return m_SidekickMenuModel; } }
  public MainHeroMenuModel mainHeroMenuModel { get { return m_MainHeroMenuModel; } }
  public RewindMenuModel rewindMenuModel { get { return m_RewindMenuModel; } }
  public ConsumableMenuModel shopMenuModel { get { return m_ShopMenuModel; } }
  public HeroInfoModel heroInfoModel { get { return m_HeroInfoModel; } }
  public SideKickInfoModel sideKickInfoModel { get { return m_SideKickInfoModel; } }
  public OnboardingModel onboardingModel { get { return m_OnboardingModel; } }
  public InventoryModel inventoryModel { get { return m_InventoryModel; } }
  public ConsumableDropRateModel dropRateModel { get { return m_DropRateModel; } }
  public QuickBuyHeroModel quickBuyHeroModel { get { return m_QuickBuyHeroModel; } }
  public QuickBuySidekickModel quickBuySidekickModel { get { return m_QuickBuySidekickModel; } }
  public CrowdModel crowdModel { get { return m_CrowdModel; } }
  public IdleAbilityModel idleAbilityModel { get { return m_IdleAbilityModel; } }
  public BuffPopupModel buffPopupModel { get { return m_BuffPopupModel; } }
  public CallToActionModel callToActionModel { get { return m_CallToActionModel; } }
  public List<VariationModel> variationModelList { get { return m_VariationModelList; } }
  public OptionsModel optionsModel { get { return m_OptionsModel; } }
  public StatTrackingModel statTrackingModel { get { return m_StatTrackingModel; } }
  public TelemetryModel telemetryModel { get { return m_TelemetryModel; } }
  public ABTestingModel abTestingModel { get { return m_ABTestingModel; } }
  public List<AchievementModel> achievementModelList { get { return m_AchievementModelList; } }
  public DailyDungeonModel dailyDungeonModel { get { return m_DailyDungeonModel; } }
  public GameplayModel gameplayModel { get { return m_GameplayModel; } }
  public EraTransitionModel eraTransitionModel { get { return m_EraTransitionModel; } }
  public NotificationModel notificationModel { get { return m_NotificationModel; } }
  public TournamentModel tournamentModel { get { return m_TournamentModel; } }
  public TournamentGhostRecordingModel ghostModel { get { return m_GhostModel; } }
  public LeaderboardModel leaderboardModel { get { return m_LeaderboardModel; } }
  public StoreAchievementModel storeAchievementModel { get { return m_StoreAchievementModel; } }

  /// <summary>
  /// Keys name the saved entries, so changing a key string leaves that model without its earlier
  /// save. Each constructor receives this container while models built later in this method are
  /// still null, so moving a construction changes what a constructor can find.
  /// </summary>
  public void Init(IOnlineController onlineServices, ViewUpdateEvents updateEvents)
  {
    // The enemy model reads the "gameplay_model" entry, a different key from "gameplay_model_key",
    // which GameplayModel reads further down.
    PersistentData data = onlineServices.GetPersistentSavedDataValue("gameplay_model", true, false);
    m_EnemyModel = new EnemyModel(data, this, updateEvents);

    PersistentData heroData = onlineServices.GetPersistentSavedDataValue("hero_model", true, false);
    m_HeroModel = new HeroModel(heroData, this, updateEvents);

    PersistentData currencyData = onlineServices.GetPersistentSavedDataValue("currency_model", true, false);
    m_CurrencyModel = new CurrencyModel(currencyData, updateEvents, this);

    PersistentData idleData = onlineServices.GetPersistentSavedDataValue("idle_farm_model", true, false);
    m_IdleFarmModel = new IdleFarmModel(idleData, this, updateEvents);

    PersistentData progressData = onlineServices.GetPersistentSavedDataValue("progression_model", true, false);
    m_ProgressionModel = new ProgressionModel(progressData, this, updateEvents, onlineServices);

    PersistentData inventoryPersistentData = onlineServices.GetPersistentSavedDataValue("inventory_model", true, false);
    m_InventoryModel = new InventoryModel(this, updateEvents, inventoryPersistentData);

    PersistentData optionsPersistentData = onlineServices.GetPersistentSavedDataValue("options_model", true, false);
    m_OptionsModel = new OptionsModel(optionsPersistentData, updateEvents);

    PersistentData telemetryModelPersistentData = onlineServices.GetPersistentSavedDataValue("telemetry_model", true, false);
    m_TelemetryModel = new TelemetryModel(telemetryModelPersistentData, this);
    // The A/B entry is fetched here, but the A/B model is built only after the tournament model
    // and after the Houston test data arrive.
    PersistentData abTestingPersistentData = onlineServices.GetPersistentSavedDataValue("ab_testing_model", true, false);

    // Notifications start with no saved entry.
    m_NotificationModel = new NotificationModel();

    PersistentData tournamentData = onlineServices.GetPersistentSavedDataValue("tournament_persistent_data", true, false);
    m_TournamentModel = new TournamentModel(this, tournamentData, updateEvents);

    // Kept in the public field so InitModels can pass the same data again.
    abTestDataHouston = onlineServices.GetABTestingData();
    m_ABTestingModel = new ABTestingModel(abTestingPersistentData, this, abTestDataHouston);

    m_DropRateModel = new ConsumableDropRateModel(this);

    // Replaces the list made by the field initializer, so skill models always start from empty
    // before the loop below.
    m_SkillModelList = new List<SkillModel>();
    m_BuffPopupModel = new BuffPopupModel(updateEvents);

    string quickBuyPersistentDataKey = "quick_buy_persistent_data_key";
    PersistentData quickBuyData = onlineServices.GetPersistentSavedDataValue(quickBuyPersistentDataKey, true, false);
    // The quick-buy entry goes only to the sidekick quick-buy model; the hero quick-buy model gets
    // no saved data.
    m_QuickBuySidekickModel = new QuickBuySidekickModel(updateEvents, quickBuyData);
    m_QuickBuyHeroModel = new QuickBuyHeroModel(updateEvents);
    PersistentData idleAbilityData = onlineServices.GetPersistentSavedDataValue("idle_ability_model", true, false);
    m_IdleAbilityModel = new IdleAbilityModel(this, idleAbilityData, updateEvents);

    // The key suffix is the list position: the skill at index 2 reads "skill_model_2". Saved state
    // therefore follows position, so reordering or inserting into skillDataList makes a skill load
    // another slot's save.
    for (int i = 0; i < skillDataList.Count; ++i)
    {
      string key = "skill_model_" + i;
      PersistentData skillData = onlineServices.GetPersistentSavedDataValue(key, true, false);
      SkillModel skillModel = new SkillModel(i, skillData, this, updateEvents);
      m_SkillModelList.Add(skillModel);
    }

    // Sidekicks use the same position-based keys, and each model receives its index rather than
    // the SidekickData asset.
    for (int i = 0; i < sidekickDataList.Count; ++i)
    {
      string key = "sidekick_model_" + i;
      PersistentData sidekickData = onlineServices.GetPersistentSavedDataValue(key, true, false);
      SidekickModel sidekickModel = new SidekickModel(i, sidekickData, this, updateEvents);
      m_SidekickModelList.Add(sidekickModel);
    }

    m_PerkModelList = new List<PerkModel>();
    // perkIndex runs across all tiers, so perk keys are one flat sequence. With tiers of 3 and 2
    // perks, the keys run from perk_model_0 to perk_model_4, and tier 1's first perk reads
    // perk_model_3. Adding a perk to tier 0 shifts every later perk onto its neighbour's save.
    int perkIndex = 0;
    for (int tierIndex = 0; tierIndex < perkTiers.Count; tierIndex++)
    {
      for (int perkListIndex = 0; perkListIndex < perkTiers[tierIndex].m_Perks.Count; perkListIndex++)
      {
        string key = "perk_model_" + perkIndex;
        ++perkIndex;
        PersistentData perkPersistentData = onlineServices.GetPersistentSavedDataValue(key, true, false);
        // Unlike the index-based models, a perk model is given its perk and tier objects directly.
        PerkModel perkModel = new PerkModel(perkTiers[tierIndex].m_Perks[perkListIndex], perkTiers[tierIndex], perkPersistentData, this, updateEvents, onlineServices);
        m_PerkModelList.Add(perkModel);
      }
    }

    for (int i = 0; i < consumableData.Count; ++i)
    {
      // As with skills, the index suffix ties each consumable's save to its list position.
      string key = "consumable_model_persistent_data_key_" + i;
      PersistentData consumablePersistentData = onlineServices.GetPersistentSavedDataValue(key, true, false);
      m_ConsumableModelList.Add(new ConsumableModel(i, this, updateEvents, consumablePersistentData));
    }

    // These are built from their index alone, with no saved entry fetched here.
    for (int i = 0; i < mainHeroProgressSkillData.Count; ++i)
    {
      m_MainHeroProgressSkillModelList.Add(new MainHeroProgressSkillModel(i, this, updateEvents));
    }

    // All three part types share one list in the order bandana, guitar, body. With 4 bandanas and
    // 3 guitars, guitar 0 sits at index 4 and body 0 at index 7.
    for (int i = 0; i < bandanaVariationData.Count; ++i)
    {
      // Keys restart at 0 for each part type, and the distinct prefixes keep bandana 0, guitar 0
      // and body 0 apart.
      string key = "bandana_key_" + i;
      PersistentData persistentData = onlineServices.GetPersistentSavedDataValue(key, true, false);
      m_VariationModelList.Add(new VariationModel(bandanaVariationData[i], this, updateEvents, persistentData, onlineServices));
    }
    for (int i = 0; i < guitarVariationData.Count; ++i)
    {
      string key = "guitar_key_" + i;
      PersistentData persistentData = onlineServices.GetPersistentSavedDataValue(key, true, false);
      m_VariationModelList.Add(new VariationModel(guitarVariationData[i], this, updateEvents, persistentData, onlineServices));
    }
    for (int i = 0; i < bodyVariationData.Count; ++i)
    {
      string key = "body_key_" + i;
      PersistentData persistentData = onlineServices.GetPersistentSavedDataValue(key, true, false);
      m_VariationModelList.Add(new VariationModel(bodyVariationData[i], this, updateEvents, persistentData, onlineServices));
    }

    for (int i = 0; i < achievmentData.Count; ++i)
    {
      // Achievement saves are also keyed by list position.
      string key = "achievement_key_" + i;
      PersistentData persistentData = onlineServices.GetPersistentSavedDataValue(key, true, false);
      m_AchievementModelList.Add(new AchievementModel(i, this, persistentData, updateEvents));
    }

    PersistentData riftPersistentData = onlineServices.GetPersistentSavedDataValue("rift_model_persistent_data", true, false);
    m_RiftModel = new RiftModel(this, updateEvents, riftPersistentData);
    // The ad model gets no saved entry.
    m_AdModel = new AdModel(this, updateEvents);

    PersistentData interstitialAdPersistentData = onlineServices.GetPersistentSavedDataValue("interstitial_ad_model", true, false);
    m_InterstitialAdModel = new InterstitialAdModel(this, updateEvents, interstitialAdPersistentData);

    string sidekickMenuPersistentDataKey = "sidekick_menu_model_key";
    PersistentData sidekickMenuPersistentData = onlineServices.GetPersistentSavedDataValue(sidekickMenuPersistentDataKey, true, false);
    m_SidekickMenuModel = new SidekickMenuModel(this, updateEvents, sidekickMenuPersistentData);

    string mainHeroMenuPersistentDataKey = "main_hero_menu_model_key";
    PersistentData mainHeroMenuPersistentData = onlineServices.GetPersistentSavedDataValue(mainHeroMenuPersistentDataKey, true, false);
    m_MainHeroMenuModel = new MainHeroMenuModel(this, updateEvents, mainHeroMenuPersistentData);

    string rewindMenuPersistentDataKey = "rewind_menu_model_key";
    PersistentData rewindMenuPersistentData = onlineServices.GetPersistentSavedDataValue(rewindMenuPersistentDataKey, true, false);
    m_RewindMenuModel = new RewindMenuModel(this, updateEvents, rewindMenuPersistentData);

    string shopMenuPersistentDataKey = "shop_menu_model_key";
    PersistentData shopMenuPersistentData = onlineServices.GetPersistentSavedDataValue(shopMenuPersistentDataKey, true, false);
    // The store data is requested with the device's local time from DateTime.Now.
    m_ShopMenuModel = new ConsumableMenuModel(this, updateEvents, shopMenuPersistentData, onlineServices.GetStoreData(System.DateTime.Now));

    string onboardingPersistentDataKey = "onboarding_persistent_data";
    PersistentData onboardingPersistentData = onlineServices.GetPersistentSavedDataValue(onboardingPersistentDataKey, true, false);
    m_OnboardingModel = new OnboardingModel(this, onboardingPersistentData, updateEvents);

    string heroInfoModelKey = "hero_info";
    PersistentData heroInfoModelPersistentData = onlineServices.GetPersistentSavedDataValue(heroInfoModelKey, true, false);
    m_HeroInfoModel = new HeroInfoModel(this, updateEvents, heroInfoModelPersistentData);

    // These four models get only the update events, with no saved entry and no container.
    m_SideKickInfoModel = new SideKickInfoModel(updateEvents);

    m_CrowdModel = new CrowdModel(this, updateEvents);

    m_CallToActionModel = new CallToActionModel(this, updateEvents);

    m_CollectableManagerModel = new CollectableManagerModel(updateEvents);

    m_EraTransitionModel = new EraTransitionModel(updateEvents);

    string statTrackingModelKey = "stat_tracking_model_key";
    PersistentData statTrackingModelPersistentData = onlineServices.GetPersistentSavedDataValue(statTrackingModelKey, true, false);
    m_StatTrackingModel = new StatTrackingModel(this, statTrackingModelPersistentData, updateEvents);

    string dailyDungeonModelKey = "daily_dungeon_model_key";
    PersistentData dailyDungeonModelPersistentData = onlineServices.GetPersistentSavedDataValue(dailyDungeonModelKey, true, false);
    m_DailyDungeonModel = new DailyDungeonModel(this, dailyDungeonModelPersistentData, updateEvents);

    string gameplayModelKey = "gameplay_model_key";
    PersistentData gameplayModelPersistentData = onlineServices.GetPersistentSavedDataValue(gameplayModelKey, true, false);
    m_GameplayModel = new GameplayModel(this, gameplayModelPersistentData, updateEvents);

    string ghostRecordingModelKey = "ghost_model_key";
    PersistentData ghostRecordingModelPersistentData = onlineServices.GetPersistentSavedDataValue(ghostRecordingModelKey, true, false);
    m_GhostModel = new TournamentGhostRecordingModel(this, updateEvents, ghostRecordingModelPersistentData);

    // The leaderboard and store achievement models take the online services instead of a saved
    // entry.
    m_LeaderboardModel = new LeaderboardModel(this, onlineServices);
    
    m_StoreAchievementModel = new StoreAchievementModel(this, onlineServices);
  }

  /// <summary>
  /// Unity calls LateUpdate once per frame after all Update calls, so subscribers see the state
  /// left by that frame's gameplay updates.
  /// </summary>
  void LateUpdate()
  {
    // Invoking a delegate with no subscribers throws, hence the null check.
    if (onModelUpdate != null)
    {
      onModelUpdate();
    }
  }

  /// <summary>
  /// Relies on every field set in Init; calling this first throws a NullReferenceException on the
  /// A/B model.
  /// </summary>
  public void InitModels()
  {
    // The A/B model is initialised before the others, with the data stored during Init.
    m_ABTestingModel.InitModel(abTestDataHouston);
    m_CurrencyModel.Init();
    m_EnemyModel.Init();
    m_HeroModel.Init();
    m_InventoryModel.Init();
    m_CrowdModel.Init();
    m_ProgressionModel.Init();
    m_GameplayModel.Init();
    m_SidekickMenuModel.Init();
    // ForEach finishes Init on the whole sidekick list before the InitSkills pass starts, so each
    // sidekick's skills see every sidekick already initialised.
    m_SidekickModelList.ForEach((x) => x.Init());

    // Skill model needs access to Sidekick Model.
    m_SidekickModelList.ForEach((x => x.InitSkills()));
    m_VariationModelList.ForEach(x => x.Init());
    // Skill models are initialised after the sidekick skills and variations.
    m_SkillModelList.ForEach(x => x.Init());
    m_ConsumableModelList.ForEach(x => x.Init());
    m_DropRateModel.Init();
    // Perks are initialised after the drop-rate model and the consumables.
    m_PerkModelList.ForEach(x => x.Init());

    // Passes the state GameplayModel loaded to onGameplayStateChanged once, after the models above
    // are initialised.
    m_GameplayModel.onGameplayStateChanged(m_GameplayModel.currentState);
    m_OnboardingModel.Init();
    m_IdleFarmModel.Init();
    // The buff popup starts hidden.
    m_BuffPopupModel.HidePopup();
    m_CallToActionModel.UpdateNotifications();
    m_QuickBuySidekickModel.Init();
    m_StatTrackingModel.Init();
    m_TournamentModel.Init();
    m_TelemetryModel.Init();
  }

  /// <summary>
  /// The signature onModelUpdate uses: no parameters and no return value.
  /// </summary>
  public delegate void ModelUpdate();
}
