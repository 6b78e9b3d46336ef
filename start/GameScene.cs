using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Data;
using Gameplay;
using Gameplay.Views;
using HfxLocalization.UI;
using PrivoDex.Font;
using PrivoDex.TextMesh;
using Scripts;
using UI.Controllers;
using UI.Style;
using UI.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The host's part of the game: builds the scenes the game loads by name ("Permission", "LoadScreen",
    /// "Main", "ResetToLoadingScene") the way Unity would load them, runs frames on the stand-in's clock and
    /// carries out the typed commands (Command). The game itself starts from the permission scene, which
    /// loads the loading scene once the permission is granted: LoadingScreen loads the string table and then the "Main" scene, AppLayer wires the game.
    /// </summary>
    public class GameScene
    {
        public const float k_FrameTime = 1f / 30f;
        private const int k_SettleFrames = 3;
        private const string k_FontName = "Fonts/StringParticleFont";
        public const string k_Commands = "commands: tap [n], click <name>, slide <name> <value>, wait <seconds>, pause, resume, notify <payload>, key <key>, show, quit";
        /// <summary>
        /// The inventory slots on screen: the collectable manager flies consumables to three slot tags.
        /// </summary>
        private const int k_InventorySlots = 3;
        private const int k_CreditLines = 6;
        private const string k_PermissionGranter = "AndroidPermissionGranter";
        private const string k_PermissionPlugin = "com.valdemex.hfx.unityplugins.AndroidPermissionGranter";
        /// <summary>
        /// The scene's own links: the privacy policy and the contact address.
        /// </summary>
        private const string k_PrivacyUrl = "https://www.example.com/privacy";
        private const string k_ContactUrl = "mailto:support@example.com";

        /// <summary>
        /// Objects a scene's saved views carry beside their own component (by component type) or beside
        /// a field's component (by "Type.field"), because the code asks for them with GetComponent.
        /// </summary>
        private static readonly Dictionary<string, Type[]> s_Companions = new Dictionary<string, Type[]>
        {
            { "ConsumableView", new[] { typeof(Button) } },
            { "IdleGoldPopupView", new[] { typeof(Animator) } },
            { "BuffPopupView", new[] { typeof(Animator) } },
            { "DailyDungeonView", new[] { typeof(Animator) } },
            { "ConfirmPrestigePopupView", new[] { typeof(Animator) } },
            { "CrowdMemberView", new[] { typeof(Animator) } },
            { "AchievementScreenItemView", new[] { typeof(Image) } },
            { "CustomizationItemView", new[] { typeof(Image) } },
            { "SidekickMenuItemView", new[] { typeof(UnlockEffectView) } },
            { "SidekickView", new[] { typeof(HeroAttackEffect), typeof(SVGImporter.SVGRenderer) } },
            { "HeroView", new[] { typeof(SVGImporter.SVGRenderer) } },
            { "AdQueryPopupDialogView.yesButton", new[] { typeof(ButtonColorizer) } },
            { "PrestigeMenuView.purchasePerksButton", new[] { typeof(ButtonColorizer) } },
            { "SidekickMenuView.sidekickItemPrefab", new[] { typeof(UnlockEffectView), typeof(SidekickMenuItemView) } },
            { "LocalizedGameObject.m_DefaultObject", new[] { typeof(Button) } },
        };

        /// <summary>
        /// The objects the code shows or hides as a group ("Type.field"), and the fields of the same
        /// owner whose objects they hold.
        /// </summary>
        private static readonly Dictionary<string, string[]> s_Groups = new Dictionary<string, string[]>
        {
            { "SidekickMenuItemView.costRootObject", new[] { "upgradeCostText", "costImage" } },
            { "SidekickMenuItemView.activeContent", new[] { "lvlUpBtn", "heroBtn", "costRootObject", "dpsAddedText", "centeredText", "dpsText", "lvlText", "skillLevelUp", "heroGraphic", "burnoutX", "burnoutTimerText" } },
            { "HeroInfoView.shopOutfitSetObject", new[] { "shopOutfitSetButton", "shopOutfitSetValueText" } },
            { "PrestigeMenuView.purchasePopup", new[] { "perksForSaleContainer" } },
            { "PrestigeMomentView.resultsRoot", new[] { "pointsGainedText", "totalPointsText", "goldBonusText", "continueButton" } },
            { "CurrencyRewardComponents.root", new[] { "iconImage", "amountText" } },
            { "ConsumableRewardComponents.root", new[] { "iconImage", "nameText", "descriptionText" } },
            { "DailyDungeonStartPopup.startGameObjectRoot", new[] { "comeBackText" } },
            { "DailyDungeonStartPopup.claimGameObjectRoot", new[] { "daysToGoText" } },
            { "DailyRewardView.amountGameObjectRoot", new[] { "amountText" } },
            { "DailyRewardView.currentGameObjectRoot", new[] { "currentDayText" } },
            { "DailyRewardView.activeGameObjectRoot", new[] { "dayText", "rewardIcon", "amountGameObjectRoot", "currentGameObjectRoot" } },
            { "CustomizationItemView.costLabelParent", new[] { "actionButtonCost", "costImage" } },
            { "CustomizationItemView.actionButton", new[] { "actionButtonText", "costLabelParent" } },
            { "CustomizationItemView.equipedParent", new[] { "itemInfoTextEquiped" } },
            { "HeroMenuItemView.upgradeCostGameObjectRoot", new[] { "upgradeCostText" } },
            { "HeroMenuView.amountToggleBtn", new[] { "denominationText" } },
            { "HeroMenuView.variationNotifyIcon", new[] { "variationNotifyText" } },
            { "SkillView.skillCooldownIcon", new[] { "timerText" } },
            { "CustomizationTabView.notifyIcon", new[] { "notifyCountText" } },
            { "AchievementScreenItemView.m_CollectRewardButton", new[] { "buttonText" } },
        };

        /// <summary>
        /// Buttons the scene wires to a view's method in the editor (no field holds them).
        /// </summary>
        private static readonly string[] s_EditorWiredButtons =
        {
            "ConfirmPrestigePopupView.ConfirmedPressed", "ConfirmPrestigePopupView.CanceledPressed", "EventPopupView.EventClicked",
        };

        /// <summary>
        /// The views AppLayer finds under uiRoot, one of each.
        /// </summary>
        private static readonly Type[] s_UiViews =
        {
            typeof(GameplayView), typeof(MenuButtonsView), typeof(QuickBuyMainHeroView), typeof(QuickBuySidekickView),
            typeof(InventoryView), typeof(ActiveAbilityMasterView), typeof(HeroMenuView), typeof(SidekickMenuView),
            typeof(PrestigeMenuView), typeof(ShopMenuView), typeof(SidekickInfoView), typeof(HeroInfoView),
            typeof(DailyDungeonView), typeof(TournamentView), typeof(LeaderboardView), typeof(NotificationView),
            typeof(BuffPopupView), typeof(IdleGoldPopupView), typeof(AdDialogueView), typeof(RewardedAdview),
            typeof(InterstitialAdView), typeof(EraTransistionView), typeof(AchievementNotificationView),
            typeof(OnboardingView), typeof(OptionsMenuView), typeof(StatsScreenView), typeof(AchievementScreenView),
            typeof(AudioView),
        };

        /// <summary>
        /// Screens the scene saves closed, besides the popups; their controllers or views open them.
        /// </summary>
        private static readonly Type[] s_ClosedViews =
        {
            typeof(HeroInfoView), typeof(SidekickInfoView), typeof(StatsScreenView), typeof(EraTransistionView),
            typeof(AchievementNotificationView), typeof(BuffPopupView), typeof(IdleGoldPopupView),
            typeof(PrestigeMomentView), typeof(FakeAdView), typeof(CloseApplicationPopupDialogView),
        };

        private readonly string m_Resources;
        private readonly bool m_DebugMenu;
        /// <summary>
        /// The platform's state of the game's permission: granted, or asked of the player at the start.
        /// </summary>
        private bool m_PermissionGranted;
        private readonly List<GameObject> m_SceneRoots = new List<GameObject>();
        private DataContainer m_DataContainer;
        private GameplayView m_GameplayView;
        private bool m_Paused;
        private int m_ReportedExceptions;
        private int m_ReportedUrls;

        /// <summary>
        /// A fresh engine whose persistentDataPath is saveFolder and whose Resources are resourcesFolder;
        /// debugMenu builds the development scene, which also holds the debug menu.
        /// </summary>
        public GameScene(string resourcesFolder, string saveFolder, bool debugMenu = false, bool askPermission = false)
        {
            m_Resources = resourcesFolder;
            m_DebugMenu = debugMenu;
            m_PermissionGranted = !askPermission;
            Directory.CreateDirectory(saveFolder);
            UnityHost.Reset();
            UnityHost.SetFolders(Path.GetFullPath(saveFolder), resourcesFolder);
            UnityHost.sceneLoader = LoadScene;
        }

        public DataContainer dataContainer { get { return m_DataContainer; } }

        /// <summary>
        /// Loads the first scene and runs a second of frames: the game is up, unless the permission
        /// popup (when asked) or the privacy policy popup of a first run waits.
        /// </summary>
        public void Start()
        {
            LoadScene("Permission");
            UnityHost.AdvanceTime(1f, k_FrameTime);
        }

        /// <summary>
        /// The scene loader UnityHost calls for SceneManager.LoadScene.
        /// </summary>
        public void LoadScene(string name)
        {
            switch (name)
            {
                case "Permission":
                    BuildPermissionScene();
                    break;
                case "LoadScreen":
                    BuildLoadingScene();
                    break;
                case "Main":
                    BuildMainScene();
                    break;
                case "ResetToLoadingScene":
                    new GameObject(name).AddComponent<ResetToLoadingScene>();
                    break;
                default:
                    Debug.LogError("No scene named " + name);
                    break;
            }
        }

        /// <summary>
        /// The loading screen, the online services that outlive it, and the first-run privacy policy
        /// popup that starts the loading.
        /// </summary>
        private void BuildLoadingScene()
        {
            var filler = new SceneFiller(key => -1, s_Companions, new Dictionary<string, object> { { "PrivacyPolicyPopupView.privacyPolicyLink", k_PrivacyUrl } });
            filler.Share(NewRoot("LoadingScreen").AddComponent<LoadingScreen>());
            NewRoot("OnlineServiceFacade").AddComponent<OnlineServiceFacade>();
            var privacy = NewRoot("PrivacyPolicyPopupView").AddComponent<PrivacyPolicyPopupView>();
            filler.Fill(privacy, privacy.transform);
            ActivateRoots();
        }

        /// <summary>
        /// The first scene on Android: AndroidPermissionGranter asks the platform for the game's
        /// permission, shows its popups while it is refused and loads "LoadScreen" once granted. The
        /// platform's part is the host's: the plugin's answers (UnitySendMessage a frame later) and
        /// its permission dialog (allow, deny, deny and don't ask again, refused outright by a policy).
        /// </summary>
        private void BuildPermissionScene()
        {
            GameObject ui = NewRoot("PermissionUI");
            var filler = new SceneFiller(key => -1, s_Companions, new Dictionary<string, object>());
            filler.Fill(ui.AddComponent<PopupNavigationController>(), ui.transform);
            filler.Fill(NewRoot(k_PermissionGranter).AddComponent<AndroidPermissionGranter>(), ui.transform);
            var dialog = new GameObject("PermissionDialog");
            dialog.SetActive(false);
            AddOpener(dialog.transform, "allowButton", () => AnswerPermission(dialog, true, "PermissionRequestCallbackInternal"));
            AddOpener(dialog.transform, "denyButton", () => AnswerPermission(dialog, false, "PermissionRequestCallbackInternal"));
            AddOpener(dialog.transform, "neverAskAgainButton", () => AnswerPermission(dialog, false, "PermissionRequestDontAskAgainCallback"));
            AddOpener(dialog.transform, "deniedByPolicyButton", () => AnswerPermission(dialog, false, "PermissionRequestDeniedCallback"));
            UnityHost.SetJavaAnswer(k_PermissionPlugin, "checkPermissions", args => AnswerPermission(null, m_PermissionGranted, "CheckPermissionsCallback"));
            UnityHost.SetJavaAnswer(k_PermissionPlugin, "grantPermission", args => { dialog.SetActive(true); return null; });
            ActivateRoots();
        }

        private object AnswerPermission(GameObject dialog, bool granted, string callback)
        {
            dialog?.SetActive(false);
            m_PermissionGranted = granted;
            GameObject.Find(k_PermissionGranter).GetComponent<AndroidPermissionGranter>()
                .StartCoroutine(NativeCallback(callback, granted ? "PERMISSION_GRANTED" : "PERMISSION_DENIED"));
            return null;
        }

        private static System.Collections.IEnumerator NativeCallback(string method, string message)
        {
            yield return null;
            UnityHost.SendMessage(k_PermissionGranter, method, message);
        }

        private void BuildMainScene()
        {
            var filler = new SceneFiller(CountOf, s_Companions, SceneValues(), s_Groups);
            Camera camera = filler.Share(NewRoot("Main Camera").AddComponent<Camera>());
            camera.tag = "MainCamera";

            GameObject appObject = NewRoot("AppLayer");
            m_DataContainer = appObject.AddComponent<DataContainer>();
            GameDataLoader.Load(m_DataContainer, Path.Combine(m_Resources, "GameData.json"));
            var app = appObject.AddComponent<AppLayer>();
            app.dataContainer = m_DataContainer;
            app.viewUpdateEvents = appObject.AddComponent<ViewUpdateEvents>();
            app.mainCamera = camera;

            app.uiRoot = NewRoot("UIRoot");
            filler.Fill(app.uiRoot.AddComponent<PopupNavigationController>(), app.uiRoot.transform);
            var views = new List<Component>();
            foreach (Type type in s_UiViews)
            {
                views.Add(filler.Share(filler.Place(type, app.uiRoot.transform, type.Name)));
            }
            MakeMusic((AudioView)views.Last(), m_DataContainer.sidekickDataList.Count);
            if (m_DebugMenu)
            {
                var debug = filler.Place<DebugMenuView>(app.uiRoot.transform, "DebugMenuView");
                filler.Fill(debug, debug.transform);
                // Its sliders span every amount they show.
                debug.GetComponentsInChildren<Slider>(true).ToList().ForEach(slider => slider.maxValue = float.MaxValue);
                // Hidden until the development scene's button shows it through its controller.
                debug.gameObject.SetActive(false);
                AddOpener(app.uiRoot.transform, "debugMenuButton", () => ((DebugMenuController)typeof(AppLayer)
                    .GetField("m_DebugMenuController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app)).ShowView());
            }
            app.genericPopupView = filler.Share(filler.Place<PopupBaseView>(app.uiRoot.transform, "GenericPopupView"));
            filler.Share(MakeStringParticles(app.uiRoot.transform, camera));
            for (int i = 0; i < m_DataContainer.skillDataList.Count; i++)
            {
                filler.Add<SkillView>(app.uiRoot.transform, "SkillView" + i);
            }

            app.fullSceneGameplayObjects = NewRoot("Gameplay").transform;
            var stage = filler.Place<StageView>(app.fullSceneGameplayObjects, "StageView");
            foreach (int part in m_DataContainer.perkTiers.SelectMany(tier => tier.m_Perks).Select(perk => perk.stagePartNumber).Distinct())
            {
                var partObject = new GameObject(part.ToString("00") + "StagePart");
                partObject.transform.SetParent(stage.transform, false);
                partObject.AddComponent<SpriteRenderer>();
                partObject.AddComponent<TintFlash>();
                // Hidden until its perk is owned: PerkModel shows it then.
                partObject.SetActive(false);
            }
            views.Add(filler.Place<RiftView>(app.fullSceneGameplayObjects, "RiftView"));
            views.Add(filler.Place<CrowdView>(app.fullSceneGameplayObjects, "CrowdView"));
            // Its own root (AppLayer gets it by reference): the coins still fly while the boss scene hides the full scene.
            app.collectableManagerViews = filler.Place<CollectableManagerView>(NewRoot("Collectables").transform, "CollectableManagerView");
            views.Add(app.collectableManagerViews);
            for (int i = 0; i < m_DataContainer.skillDataList.Count; i++)
            {
                var cannon = filler.Add<CannonView>(app.fullSceneGameplayObjects, "CannonView" + i);
                // Off until its skill fires it; it stands on the stage part of its skill's perk (the
                // Shred Cannon, ShredCooldownReduction, for SkillShred); fires once for a skill without duration.
                cannon.firingEffect.SetActive(false);
                SkillData skill = m_DataContainer.skillDataList[i];
                cannon.stagePartNeeded = m_DataContainer.perkTiers.SelectMany(tier => tier.m_Perks).First(perk => ("Skill" + perk.m_Buff).StartsWith(skill.name)).stagePartNumber;
                cannon.isInstant = skill.baseDuration <= 0;
            }

            app.sidekickSpawnPoints = app.sidekickSpawn = NewRoot("SidekickSpawnPoints").transform;
            for (int i = 0; i < m_DataContainer.sidekickDataList.Count; i++)
            {
                var sidekick = filler.Add<SidekickView>(app.sidekickSpawnPoints, "SidekickView" + i);
                // The flash view sits on the character, above its art (its renderers).
                filler.Fill(sidekick.gameObject.AddComponent<CharacterFlashView>(), sidekick.transform);
                // Off stage until hired: SidekickController shows it then.
                sidekick.gameObject.SetActive(false);
            }
            app.fullSceneHeroSpawn = NewRoot("HeroSpawn").transform;
            var hero = filler.Add<HeroView>(app.fullSceneHeroSpawn, "HeroView");
            filler.Fill(hero.gameObject.AddComponent<CharacterFlashView>(), hero.transform);

            app.bossSceneGameplayObjects = NewRoot("BossScene").transform;
            var boss = filler.Share(filler.Place<BossSceneView>(app.bossSceneGameplayObjects, "BossSceneView"));
            boss.fullSceneGameObjects = app.fullSceneGameplayObjects.gameObject;
            // Not serialized: the boss's animator is handed to the view from outside it.
            boss.bossAnimator = filler.Add<Animator>(app.bossSceneGameplayObjects, "BossAnimator");
            views.Add(boss);

            m_GameplayView = (GameplayView)views[0];
            filler.Fill(m_GameplayView, m_GameplayView.transform);
            // Onboarding points at the gameplay screen's own fight boss button.
            views.OfType<OnboardingView>().First().fightBossButton = m_GameplayView.fightBossButton;
            views.ForEach(view => filler.Fill(view, view.transform));
            // The encore moment covers the whole screen, outside the encore menu that the encore closes.
            PrestigeMenuView prestige = views.OfType<PrestigeMenuView>().First();
            prestige.momentView.transform.SetParent(app.uiRoot.transform, false);
            // The idle ability cell sits in the hero menu's grid; onboarding points at it and at the encore menu's popups.
            var idleAbility = filler.Add<IdleAbilityView>(views.OfType<HeroMenuView>().First().transform, "IdleAbilityView");
            OnboardingView onboarding = views.OfType<OnboardingView>().First();
            onboarding.bonusMultiplierButton = idleAbility.startTimerButton.gameObject;
            onboarding.confirmPrestigePopupView = prestige.confirmPopup;
            onboarding.confirmFanSacrificePopupView = prestige.confirmFanSacrifice;
            // The boss scene's layers wait hidden until a boss fight starts its sequence.
            new[] { boss.stageAnimator, boss.bossAnimator, boss.heroAnimator, boss.flareAnimator }.ToList().ForEach(layer => layer.gameObject.SetActive(false));
            // The stage layer's clips call the trigger beside its animator: the intro brings the layers
            // in and hides the full scene, the outtro shows it again and ends the boss scene.
            boss.stageAnimator.gameObject.AddComponent<BossSceneTrigger>().m_MainView = boss;
            boss.stageAnimator.stateEvents["IntroAnimation"] = new List<(float, string, object)>
            {
                (0.2f, "TriggerAnimation", BossSceneView.EBossSceenSequence.BossIntro),
                (0.4f, "TriggerAnimation", BossSceneView.EBossSceenSequence.HeroIntro),
                (0.6f, "TriggerAnimation", BossSceneView.EBossSceenSequence.BurstFlare),
                (0.8f, "SwapFullScene", null),
            };
            boss.stageAnimator.stateEvents["Outtro"] = new List<(float, string, object)> { (0.5f, "SwapFullScene", null), (1f, "HideBossScene", null) };
            WireOptionsMenu(filler, (OptionsMenuView)views.First(v => v is OptionsMenuView));
            // The original scene's openers of the achievement screen and, on it, the stat screen.
            var achievements = (AchievementScreenView)views.First(v => v is AchievementScreenView);
            AddOpener(m_GameplayView.transform, "achievementsButton", achievements.OpenPopup);
            StatsScreenView stats = views.OfType<StatsScreenView>().First();
            AddOpener(achievements.transform, "statsButton", stats.OpenPopup);
            AddOpener(stats.transform, "closeButton", stats.ClosePopup);
            ShopMenuView shop = views.OfType<ShopMenuView>().First();
            shop.fullInventoryPopup.title.SetTemplateText("$[4022]");
            shop.fullInventoryPopup.bodyText.SetTemplateText("$[4060]");
            m_GameplayView.bossTimerText.transform.SetParent(m_GameplayView.bossTimerRoot.transform, false);
            m_GameplayView.bossTimerBar.transform.SetParent(m_GameplayView.bossTimerRoot.transform, false);
            m_GameplayView.softCurrencyText.tag = app.collectableManagerViews.scCollectionPointTag;
            m_GameplayView.hardCurrencyText.tag = app.collectableManagerViews.hcCollectionPointTag;
            List<ConsumableView> slots = app.uiRoot.GetComponentsInChildren<InventoryView>(true)[0].m_ConsumableViewList;
            slots[0].tag = app.collectableManagerViews.consummableCP0Tag;
            slots[1].tag = app.collectableManagerViews.consummableCP1Tag;
            slots[2].tag = app.collectableManagerViews.consummableCP2Tag;
            // The encore ticket's animator controller: the rip the confirm popup waits for ends in a
            // state tagged Complete.
            Animator ticket = app.uiRoot.GetComponentsInChildren<ConfirmPrestigePopupView>(true)[0].GetComponent<Animator>();
            ticket.triggerStates["StartTicketRip"] = "TicketRipped";
            ticket.stateTags["TicketRipped"] = "Complete";
            // The daily dungeon's states: its button shows while a run can start or resume, the timer
            // while the dungeon is open.
            Animator daily = app.uiRoot.GetComponentsInChildren<DailyDungeonView>(true)[0].GetComponent<Animator>();
            foreach (DailyDungeonView.EState state in Enum.GetValues(typeof(DailyDungeonView.EState)))
            {
                daily.parameterStates["State=" + (int)state] = state.ToString();
                daily.stateObjects[state.ToString()] = new Dictionary<string, bool>
                {
                    { "startDungeonButton", state == DailyDungeonView.EState.Avalible || state == DailyDungeonView.EState.Active },
                    { "timerText", state != DailyDungeonView.EState.Disabled },
                };
            }
            // The data assets the scene's views point at.
            FacebookPopupView facebook = ((HeroInfoView)views.First(v => v is HeroInfoView)).facebookPopup;
            facebook.facebookBandana = m_DataContainer.bandanaVariationData.Find(IsFacebookOutfit);
            facebook.facebookShirt = m_DataContainer.bodyVariationData.Find(IsFacebookOutfit);
            facebook.facebookGuitar = m_DataContainer.guitarVariationData.Find(IsFacebookOutfit);
            // The era transition's vehicle changes with each perk tier's first perk; the last once all are bought.
            var era = (EraTransistionView)views.First(v => v is EraTransistionView);
            era.transportationChangingPerks = m_DataContainer.perkTiers.Select(tier => tier.m_Perks[0]).ToList();
            era.transportationSprites = Enumerable.Range(0, era.transportationChangingPerks.Count + 1).Select(i => new Sprite { name = "Transport" + i }).ToList();
            foreach (string wired in s_EditorWiredButtons)
            {
                WireButtons(wired.Split('.')[0], wired.Split('.')[1]);
            }
            ActivateRoots();
        }

        /// <summary>
        /// What the original scene wired in the editor: the gameplay screen's options button, the
        /// credits screen and its button, the reset buttons and the platform groups of the buttons.
        /// </summary>
        private void WireOptionsMenu(SceneFiller filler, OptionsMenuView options)
        {
            AddOpener(m_GameplayView.transform, "optionsButton", options.OpenPopup);
            var credits = filler.Add<CreditsView>(options.transform, "CreditsView");
            // The menu's popups sit beside it: the popup navigation hides the menu while one is open.
            foreach (PopupBaseView popup in options.GetComponentsInChildren<PopupBaseView>(true).Where(p => p != options))
            {
                popup.transform.SetParent(options.transform.parent, false);
            }
            AddOpener(options.transform, "creditsButton", credits.OpenPopup);
            AddOpener(credits.transform, "creditsCloseButton", credits.ClosePopup);
            options.resetSaveButton.onClick.AddListener(() => options.SendMessage("OnResetSave"));
            options.resetConfirmationView.yesButton.onClick.AddListener(() => options.SendMessage("OnResetSaveConfirm"));
            options.resetConfirmationView.noButton.onClick.AddListener(options.resetConfirmationView.ClosePopup);
            options.restartAfterSaveView.okButton.onClick.AddListener(() => OnlineServiceFacade.instance.ResetSaveData());
            foreach (Button button in new[] { options.rateButton, options.gameCenterConnectButton, options.gameCenterConnectedButton })
            {
                button.transform.SetParent(options.otherPlatformParent.transform, false);
            }
            foreach (Button button in new[] { options.androidRateButton, options.gameServicesConnectButton, options.gameServicesDisonnectButton })
            {
                button.transform.SetParent(options.androidPlatformParent.transform, false);
            }
        }

        private static void AddOpener(Transform parent, string name, UnityEngine.Events.UnityAction open)
        {
            var button = new GameObject(name).AddComponent<Button>();
            button.transform.SetParent(parent, false);
            button.onClick.AddListener(open);
        }

        private static bool IsFacebookOutfit(HeroVariationData variation)
        {
            return variation.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook;
        }

        /// <summary>
        /// The settings the scene gives its views: the texts of the string table, the crowd's idle
        /// animation and the rarity labels.
        /// </summary>
        private static Dictionary<string, object> SceneValues()
        {
            var rarity = ScriptableObject.CreateInstance<RarityData>();
            rarity.rarityStrings = new List<string> { "$[4040]", "$[4041]", "$[4042]", "$[4043]" };
            return new Dictionary<string, object>
            {
                { "GameplayView.stagePrefix", "$[4000]" },
                { "SidekickMenuItemView.reviveLocString", "$[4001]" },
                { "AchievementScreenItemView.rewardString", "$[4002]" },
                { "AchievementScreenItemView.claimString", "$[4003]" },
                { "ConfirmPrestigePopupView.prestigeMessage", "$[4004]" },
                // The idle reminders' texts are used as they are: the scene holds them in the player's language.
                { "NotificationView.idleGoldNotificationMessage", TextLocalizationHelper.ExpandLocPlaceholders("$[4010]") },
                { "NotificationView.idleAbilityNotificationMessage", TextLocalizationHelper.ExpandLocPlaceholders("$[4011]") },
                { "NotificationView.hoursUntilIdleGoldNotifications", new[] { 2, 8 } },
                { "NotificationView.newTournamentNotificationMessage", "$[4012]" },
                { "NotificationView.endTournamentNotificationMessage", "$[4013]" },
                { "NotificationView.newDailyDungeonNotificationMessage", "$[4014]" },
                { "OnboardingView.consumablesPopupHeading", "$[4020]" },
                { "OnboardingView.consumablesPopupText", "$[4021]" },
                { "OnboardingView.maxInventoryPopupHeading", "$[4022]" },
                { "OnboardingView.maxInventoryPopupText", "$[4023]" },
                { "OnboardingView.stageUpgradePopupHeading", "$[4024]" },
                { "OnboardingView.stageUpgradePopupText", "$[4025]" },
                { "OnboardingView.failBossPopupHeading", "$[4026]" },
                { "OnboardingView.failBossPopupText", "$[4027]" },
                { "OnboardingView.sidekicksPopupHeading", "$[4028]" },
                { "OnboardingView.sidekicksPopupText", "$[4029]" },
                { "OnboardingView.idleGoldPopupHeading", "$[4030]" },
                { "OnboardingView.idleGoldPopupText", "$[4031]" },
                { "OnboardingView.idleGoldClaimText", "$[4032]" },
                { "OnboardingView.burnoutPopupHeading", "$[4033]" },
                { "OnboardingView.burnoutPopupText", "$[4034]" },
                { "OnboardingView.startTappingText", "$[4035]" },
                { "OptionsMenuView.notificationOnMessage", "$[4050]" },
                { "OptionsMenuView.notificationOffMessage", "$[4051]" },
                { "OptionsMenuView.privacyURL", k_PrivacyUrl },
                { "OptionsMenuView.contactUsURL", k_ContactUrl },
                { "HeroInfoView.facebookHCValue", 50 },
                { "FacebookPopupView.facebookLink", "https://www.example.com/follow" },
                { "FacebookPopupView.weiboLink", "https://www.example.com/follow-weibo" },
                { "ConfirmFanSacrificeView.purchaseMessage", "$[4061]" },
                { "ConfirmFanSacrificeView.upgradeMessage", "$[4062]" },
                { "SelectFanOrHCSacrificeView.upgradeMessage", "$[4063]" },
                { "CreditsView.creditsFile", "Credits" },
                { "CreditsView.scrollSpeed", 40f },
                { "CreditsView.threshHoldHeight", 200f },
                { "CreditsView.creditSpacing", 40f },
                { "CrowdView.m_IdleAnimationNames", new List<string> { "Idle" } },
                { "ShopMenuView.rarityData", rarity },
                // AudioView's Reset() values: a strum launches the guitar's volume, which falls back.
                { "AudioView.debugIntensity", -1 },
                { "AudioView.warmUpTime", 1.0 },
                { "AudioView.guitarLaunchVelocity", 1f },
                { "AudioView.guitarGravity", -1f },
                // CharacterFlashView's Reset() values: a white flash fading out over half a second.
                { "CharacterFlashView.m_FlashColor", Color.white },
                { "CharacterFlashView.m_FlashCurve", AnimationCurve.EaseInOut(0, 1, 1, 0) },
                { "CharacterFlashView.m_Duration", 0.5f },
            };
        }

        /// <summary>
        /// The count of an empty list field the scene fills from the data, or -1.
        /// </summary>
        private int CountOf(string field)
        {
            DataContainer d = m_DataContainer;
            switch (field)
            {
                case "InventoryView.m_ConsumableViewList": return k_InventorySlots;
                case "CreditsView.creditLines": return k_CreditLines;
                case "HeroView.bodyVariations": return d.bodyVariationData.Count;
                case "HeroView.guitarVariations": return d.guitarVariationData.Count;
                case "HeroView.bandanaVariations": return d.bandanaVariationData.Count;
                case "AudioView.sidekickClips": return d.sidekickDataList.Count;
                case "ShopMenuView.primaryStoreIcons": return MSDK.Store_PrimaryStore().Length;
                case "CrowdView.m_CrowdMemberList": return d.crowdData.crowdSizeThresholds.Count;
                case "DailyDungeonStartPopup.rewardViews": return d.dailyDungeonCommonData.rewards.Count;
                case "AchievementScreenItemView.m_ProgressStars": return d.achievmentData.Select(a => a.thresholds.Count).DefaultIfEmpty().Max();
                default: return -1;
            }
        }

        /// <summary>
        /// The particle object the damage and coin numbers fly on: the canvas renderer with the
        /// game's font, then the animator (its RequireComponent names the renderer's interface), set
        /// while the scene is inactive; numbers rise and fade over a second, crits twice the size.
        /// </summary>
        private static StringParticleManager MakeStringParticles(Transform parent, Camera camera)
        {
            var go = new GameObject("StringParticleManager", typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var spec = ScriptableObject.CreateInstance<PrivoDexSpec>();
            spec.OnInspectorChange(k_FontName, false);
            spec.textAssetName = k_FontName;
            spec.texture = new Texture { width = 256, height = 256 };
            var style = ScriptableObject.CreateInstance<MelnoliaTextStyle>();
            style.m_CharacterSize = 32;
            var renderer = go.AddComponent<CanvasStringParticleRenderer>();
            SetField(renderer, "m_FontSpec", spec);
            SetField(renderer, "m_FontStyle", style);
            renderer.m_Material = new Material(Shader.Find("UI/Default"));
            var animator = go.AddComponent<StringParticleAnimator>();
            animator.m_ParticleTypes = new[] { 1f, 2f, 1f, 1.5f }.Select(scale => new StringParticleAnimator.ParticleTypeData
            {
                m_XPositionTime = AnimationCurve.Linear(0, 0, 1, 0),
                m_YPositionTime = AnimationCurve.Linear(0, 0, 1, 100),
                m_XScaleTime = AnimationCurve.Linear(0, scale, 1, scale),
                m_YScaleTime = AnimationCurve.Linear(0, scale, 1, scale),
                m_ColorTime = Fade(),
                m_XScaleImpact = AnimationCurve.Linear(0, 1, 1, 2),
                m_YScaleImpact = AnimationCurve.Linear(0, 1, 1, 2),
                m_ColorImpact = new Gradient(),
                m_ParticleLife = 1f,
            }).ToArray();
            SetField(animator, "m_MaxStringLength", 16);
            SetField(animator, "m_MaxParticleCount", 32);
            var manager = go.AddComponent<StringParticleManager>();
            manager.damageParticleSpawnLocation = new Vector2(0.5f, 0.6f);
            manager.sceneCamera = camera;
            manager.uiCamera = camera;
            return manager;
        }

        /// <summary>
        /// The music: a blank guitar song, pitch tags at its start and end, and one blank band loop of
        /// the same length per sidekick (AudioView plays the loop of the last sidekick bought).
        /// </summary>
        private static void MakeMusic(AudioView audio, int bandLoops)
        {
            const int k_Frequency = 44100;
            const int k_LoopSeconds = 60;
            var song = ScriptableObject.CreateInstance<SongData>();
            song.song = AudioClip.Create("Song", k_LoopSeconds * k_Frequency, 1, k_Frequency, false);
            song.tags = new[] { new SongData.Tag { seconds = 0 }, new SongData.Tag { seconds = k_LoopSeconds } };
            audio.m_SongData.Add(song);
            audio.musicClips = Enumerable.Range(0, bandLoops).Select(i => AudioClip.Create("Band" + i, k_LoopSeconds * k_Frequency, 1, k_Frequency, false)).ToArray();
        }

        private static Gradient Fade()
        {
            var fade = new Gradient();
            fade.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });
            return fade;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// A button under each view of the type whose click calls the view's method.
        /// </summary>
        private void WireButtons(string typeName, string method)
        {
            foreach (GameObject root in m_SceneRoots)
            {
                foreach (MonoBehaviour view in root.GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.GetType().Name == typeName))
                {
                    var button = new GameObject(method).AddComponent<Button>();
                    button.transform.SetParent(view.transform, false);
                    MethodInfo m = view.GetType().GetMethod(method);
                    button.onClick.AddListener(() => m.Invoke(view, null));
                }
            }
        }

        /// <summary>
        /// A scene root, inactive until the whole scene is built, so every Awake sees its fields set.
        /// </summary>
        private GameObject NewRoot(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            m_SceneRoots.Add(go);
            return go;
        }

        private void ActivateRoots()
        {
            foreach (MonoBehaviour view in m_SceneRoots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)))
            {
                if (view is PopupBaseView || s_ClosedViews.Contains(view.GetType()))
                {
                    view.gameObject.SetActive(false);
                }
            }
            m_SceneRoots.ForEach(root => root.SetActive(true));
            m_SceneRoots.Clear();
        }

        // ---- the typed commands ----

        /// <summary>
        /// Carries out one typed command, writing what it shows; false once the game has quit.
        /// </summary>
        public bool Command(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            bool running = true;
            try
            {
                running = Run(words.Length > 0 ? words[0] : "", arg, output);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                output.WriteLine(k_Commands);
            }
            running = running && !UnityHost.quitRequested;
            if (!running)
            {
                UnityHost.ApplicationQuit();
            }
            foreach (string url in UnityHost.openedUrls.Skip(m_ReportedUrls))
            {
                output.WriteLine("opened: " + url);
            }
            m_ReportedUrls = UnityHost.openedUrls.Count;
            // One line per fault, however many frames repeated it.
            foreach (var fault in UnityHost.exceptions.Skip(m_ReportedExceptions).GroupBy(e => e.GetType().Name + ": " + e.Message + " "
                + ((e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => !l.StartsWith("at System.")) ?? "")))
            {
                output.WriteLine("exception" + (fault.Count() > 1 ? " (x" + fault.Count() + ")" : "") + ": " + fault.Key);
            }
            m_ReportedExceptions = UnityHost.exceptions.Count;
            return running;
        }

        /// <summary>
        /// The command's work; false for quit.
        /// </summary>
        private bool Run(string command, string arg, TextWriter output)
        {
            switch (command)
            {
                case "":
                    break;
                case "tap":
                    Tap(arg.Length > 0 ? int.Parse(arg) : 1, output);
                    break;
                case "click":
                    if (!Click(arg))
                    {
                        output.WriteLine("nothing active to click named " + arg);
                    }
                    break;
                case "slide":
                    if (!Slide(arg.Substring(0, arg.LastIndexOf(' ')), float.Parse(arg.Substring(arg.LastIndexOf(' ') + 1), System.Globalization.CultureInfo.InvariantCulture)))
                    {
                        output.WriteLine("nothing active to slide named " + arg);
                    }
                    break;
                case "wait":
                    Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "pause":
                    m_Paused = true;
                    UnityHost.ApplicationPause(true);
                    break;
                case "resume":
                    m_Paused = false;
                    UnityHost.ApplicationPause(false);
                    UnityHost.RunFrames(k_SettleFrames, k_FrameTime);
                    break;
                case "notify":
                    // The player opens the game from the notification: the payload arrives while the
                    // game is in the background, then it comes back.
                    if (!m_Paused)
                    {
                        Run("pause", "", output);
                    }
                    MSDK.StandIn_DeliverNotification(arg);
                    return Run("resume", "", output);
                case "key":
                    UnityHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    UnityHost.RunFrames(k_SettleFrames, k_FrameTime);
                    break;
                case "show":
                    Show().ForEach(output.WriteLine);
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine(k_Commands);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Taps on the enemy: a touch on the screen and on the tap area's trigger, a tenth of a second apart.
        /// </summary>
        public void Tap(int count, TextWriter output)
        {
            for (int i = 0; i < count; i++)
            {
                UnityHost.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
                if (m_GameplayView == null || !m_GameplayView.tapTrigger.gameObject.activeInHierarchy)
                {
                    output.WriteLine("the tap area is not on screen");
                    return;
                }
                Guarded(m_GameplayView.tapTrigger.Execute);
                UnityHost.RunFrames(k_SettleFrames, k_FrameTime);
            }
        }

        /// <summary>
        /// Clicks the active button whose object is named name (or whose path ends with it, e.g.
        /// "HeroMenuView/closeBtn"; "name#2" is the second of that name); an active touch trigger of
        /// that name is touched instead.
        /// </summary>
        public bool Click(string name)
        {
            int hash = name.LastIndexOf('#');
            int skip = hash > 0 ? int.Parse(name.Substring(hash + 1)) - 1 : 0;
            name = hash > 0 ? name.Substring(0, hash) : name;
            Button button = Find<Button>(name).Where(b => b.IsInteractable()).Skip(skip).FirstOrDefault();
            TouchTrigger trigger = Find<TouchTrigger>(name).Skip(skip).FirstOrDefault();
            bool found = button != null || trigger != null;
            Guarded(() =>
            {
                if (button != null)
                {
                    UnityHost.Click(button);
                }
                else
                {
                    trigger?.Execute();
                }
            });
            UnityHost.RunFrames(k_SettleFrames, k_FrameTime);
            return found;
        }

        /// <summary>
        /// Drags the active slider named name (or whose path ends with it) to the value: its listeners run.
        /// </summary>
        public bool Slide(string name, float value)
        {
            Slider slider = Find<Slider>(name).FirstOrDefault(s => s.IsInteractable());
            Guarded(() =>
            {
                if (slider != null)
                {
                    slider.value = value;
                }
            });
            UnityHost.RunFrames(k_SettleFrames, k_FrameTime);
            return slider != null;
        }

        /// <summary>
        /// Input reaches the game; as the engine does with input handlers, an exception is logged.
        /// </summary>
        private static void Guarded(Action input)
        {
            try
            {
                input();
            }
            catch (Exception e)
            {
                UnityHost.exceptions.Add(e);
                Debug.LogException(e);
            }
        }

        private static IEnumerable<T> Find<T>(string name) where T : Component
        {
            return UnityHost.Roots().SelectMany(root => root.GetComponentsInChildren<T>())
                .Where(c => c.name == name || PathOf(c.transform).EndsWith("/" + name));
        }

        /// <summary>
        /// Lets the seconds pass: frames on the stand-in's clock while the game runs; while it is
        /// paused (in the background) no frame runs and only the real clock moves, so the time is slept.
        /// </summary>
        public void Wait(float seconds)
        {
            if (m_Paused)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
            }
            else
            {
                UnityHost.AdvanceTime(seconds, k_FrameTime);
            }
        }

        /// <summary>
        /// The stand-in's screen: every active text with something in it, by its object path, then
        /// the names to click the active buttons by, and the active sliders with their values.
        /// </summary>
        public List<string> Show()
        {
            List<string> screen = UnityHost.Roots().SelectMany(root => root.GetComponentsInChildren<Text>())
                .Where(t => !string.IsNullOrEmpty(t.text))
                .Select(t => PathOf(t.transform) + ": " + t.text).ToList();
            IEnumerable<Button> buttons = UnityHost.Roots().SelectMany(root => root.GetComponentsInChildren<Button>()).Where(b => b.IsInteractable());
            screen.Add("buttons: " + string.Join(", ", buttons.Select(b => Find<Button>(b.name).Count() == 1 ? b.name : b.transform.parent.name + "/" + b.name)));
            List<Slider> sliders = UnityHost.Roots().SelectMany(root => root.GetComponentsInChildren<Slider>()).Where(s => s.IsInteractable()).ToList();
            if (sliders.Count > 0)
            {
                screen.Add("sliders: " + string.Join(", ", sliders.Select(s => s.name + " " + s.value.ToString(System.Globalization.CultureInfo.InvariantCulture))));
            }
            return screen;
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }
    }
}
