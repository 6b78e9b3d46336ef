/*
 * Drives the four main menu buttons (hero, sidekick, rewind, shop) and keeps their highlights and
 * notification badges in step with the menu models. A button click goes through
 * InterstitialAdModel.DisplayAd with the matching toggle as its callback, so the menu changes only
 * after the ad flow finishes, or at once when no ad is ready. Each toggle hides the other three
 * menus before toggling its own, records the page for telemetry when it opens, and then checks for
 * pending flashes. Flashes on perks and sidekicks are sent only while no menu is visible.
 */
using Assets.Scripts.Online.Controllers;

using UI.Models;
using UI.Views;

namespace UI.Controllers
{
	public class MenuButtonsController
	{
		MenuButtonsView m_MainView;
		DataContainer m_DataContainer;

		public MenuButtonsController(DataContainer dataContainer, MenuButtonsView menuBtnView) {
			m_DataContainer = dataContainer;
			if(null != menuBtnView) {
				m_MainView = menuBtnView;
			}

			// Each EMenuIndex value ties one view button, its highlight and its badge to one menu
			// model.
			m_MainView.SetButtonCallback(EMenuIndex.Hero, OnHeroMenuButtonClicked);
			m_MainView.SetButtonCallback(EMenuIndex.Sidekick, OnSidekickMenuButtonClicked);
			m_MainView.SetButtonCallback(EMenuIndex.Rewind, OnRewindMenuButtonClicked);
			m_MainView.SetButtonCallback(EMenuIndex.Shop, OnShopMenuButtonClicked);

			// Model toggle events become button highlights; each lambda fixes which button its
			// model controls.
			m_HeroMenuModel.onMenuToggleEvent += delegate (bool show) {
				OnMenuToggleChanged(EMenuIndex.Hero, show);
			};

			m_SidekickMenuModel.onMenuToggleEvent += delegate (bool show) {
				OnMenuToggleChanged(EMenuIndex.Sidekick, show);
			};

			m_RewindMenuModel.onMenuToggleEvent += delegate (bool show) {
				OnMenuToggleChanged(EMenuIndex.Rewind, show);
			};

			m_ShopMenuModel.onMenuToggleEvent += delegate (bool show) {
				OnMenuToggleChanged(EMenuIndex.Shop, show);
			};

			// Closing any menu may leave all four hidden, which is when queued flashes can be
			// sent.
			m_HeroMenuModel.onMenuClosedEvent += CheckPartFlash;
			m_SidekickMenuModel.onMenuClosedEvent += CheckPartFlash;
			m_RewindMenuModel.onMenuClosedEvent += CheckPartFlash;
			m_ShopMenuModel.onMenuClosedEvent += CheckPartFlash;

			m_CallToActionModel.onPerkNotify += SetRewindMenuNotification;
			m_CallToActionModel.onSidekickNotify += SetSidekickMenuNotification;
			m_CallToActionModel.onSkillNotify += SetHeroMenuNotification;

			// Only the sidekicks in the list at construction time are subscribed.
			m_SidekickModelList.ForEach(x=>x.onCheckBurnoutFX += CheckPartFlash);
		}

		MainHeroMenuModel m_HeroMenuModel { get { return m_DataContainer.mainHeroMenuModel; } }
		SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
		System.Collections.Generic.List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
		RewindMenuModel m_RewindMenuModel { get { return m_DataContainer.rewindMenuModel; } }
		ConsumableMenuModel m_ShopMenuModel { get { return m_DataContainer.shopMenuModel; } }
		FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
		HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
		CallToActionModel m_CallToActionModel { get { return m_DataContainer.callToActionModel; } }
		InterstitialAdModel m_InterstitialAdModel { get { return m_DataContainer.interstitialAdModel; } }
		System.Collections.Generic.List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }

		void SetHeroMenuNotification(int numPerks) {
			// A count of 3 shows "3"; zero or less clears the badge.
			m_MainView.SetNotification(EMenuIndex.Hero, numPerks > 0 ? "" + numPerks : "");
		}

		void SetSidekickMenuNotification(int numPerks) {
			// A burned-out sidekick the player can afford takes priority and shows "!"; otherwise
			// the badge shows numSidekicksNotified, for example "2", or nothing when it is zero.
			bool showGold = m_SidekickModelList.Exists(x=>x.isBurnedOut && x.canAfford);
			string numUnlocks = m_CallToActionModel.numSidekicksNotified > 0 ? "" + m_CallToActionModel.numSidekicksNotified : "";
			m_MainView.SetNotification(EMenuIndex.Sidekick, showGold ? "!" : "" + numUnlocks);
		}

		void SetRewindMenuNotification(int numPerks) {
			// Rewind shows only "!" rather than a count when any perk is pending.
			m_MainView.SetNotification(EMenuIndex.Rewind, numPerks > 0 ? "!" : "");
		}

		void OnMenuToggleChanged(EMenuIndex menu, bool show) {
			m_MainView.SetHighlight(menu, show);
		}

		public void ShowView() {
			// The activeSelf check skips SetActive when the object is already in the requested
			// state.
			if(!m_MainView.gameObject.activeSelf) {
				m_MainView.gameObject.SetActive(true);
			}
		}

		public void HideView() {
			if(m_MainView.gameObject.activeSelf) {
				m_MainView.gameObject.SetActive(false);
			}
		}

		void OnHeroMenuButtonClicked() {
			m_InterstitialAdModel.DisplayAd(ToggleHeroMenu);
		}

		void ToggleHeroMenu() {
			// Hiding the others first leaves at most this menu open after the toggle; GetVisible
			// then tells whether the toggle opened or closed it.
			m_SidekickMenuModel.HideMenu();
			m_RewindMenuModel.HideMenu();
			m_ShopMenuModel.HideMenu();
			m_HeroMenuModel.ToggleMenu();
			if(m_HeroMenuModel.GetVisible()) {
				m_DataContainer.telemetryModel.previousPage = "Player Menu";
			}
			CheckPartFlash();
		}

		void OnSidekickMenuButtonClicked() {
			m_InterstitialAdModel.DisplayAd(ToggleSideKickMenu);
		}

		void ToggleSideKickMenu() {
			m_HeroMenuModel.HideMenu();
			m_RewindMenuModel.HideMenu();
			m_ShopMenuModel.HideMenu();
			m_SidekickMenuModel.ToggleMenu();
			if(m_SidekickMenuModel.GetVisible()) {
				m_DataContainer.telemetryModel.previousPage = "Sidekick Menu";
			}
			CheckPartFlash();
		}

		void OnRewindMenuButtonClicked() {
			m_InterstitialAdModel.DisplayAd(ToggleRewindMenu);
		}

		void ToggleRewindMenu() {
			m_HeroMenuModel.HideMenu();
			m_SidekickMenuModel.HideMenu();
			m_ShopMenuModel.HideMenu();
			m_RewindMenuModel.ToggleMenu();
			if(m_RewindMenuModel.GetVisible()) {
				m_DataContainer.telemetryModel.previousPage = "Rewind Menu";
			}
			CheckPartFlash();
		}

		void OnShopMenuButtonClicked() {
			m_InterstitialAdModel.DisplayAd(ToggleShopMenu);
		}

		void ToggleShopMenu() {
			m_HeroMenuModel.HideMenu();
			m_SidekickMenuModel.HideMenu();
			m_RewindMenuModel.HideMenu();
			m_ShopMenuModel.ToggleMenu();
			if (m_ShopMenuModel.GetVisible())
			{
				m_DataContainer.telemetryModel.previousPage = "Shop Menu";
				// Shop visits are counted only when the toggle opens the shop, not when it closes
				// it.
				m_ShopMenuModel.IncrementShopVisits();
			}
			CheckPartFlash();
		}

		void CheckPartFlash() {
			// Flashes wait while any menu is open; models whose flashNeeded is still set get them
			// on a later call made with every menu closed.
			if(!m_HeroMenuModel.menuVisible && !m_SidekickMenuModel.menuVisible && !m_RewindMenuModel.menuVisible && !m_ShopMenuModel.menuVisible) {
				m_PerkModelList.FindAll(x => x.flashNeeded).ForEach(x => x.SendFlash());
				m_SidekickModelList.FindAll(x => x.flashNeeded).ForEach(x => x.SendFlash());
			}
		}

		public void CloseMenu() {
			// Only the first visible menu in the order hero, sidekick, rewind, shop is closed.
			if(m_HeroMenuModel.menuVisible) {
				m_HeroMenuModel.CloseMenu();
			} else if(m_SidekickMenuModel.menuVisible) {
				m_SidekickMenuModel.CloseMenu();
			} else if(m_RewindMenuModel.menuVisible) {
				m_RewindMenuModel.CloseMenu();
			} else if (m_ShopMenuModel.menuVisible) {
				m_ShopMenuModel.CloseMenu();
			}
		}
	}
}
