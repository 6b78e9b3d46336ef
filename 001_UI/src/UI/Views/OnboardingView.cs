/*
 * Drives the tutorial overlay: a pointer placed over whichever button the player should press
 * next, a "start tapping" hint, and tutorial and rate-game popups. DisplayPointer picks a target
 * from the highlight kind and the menus currently open, then UpdateLocation moves the pointer onto
 * that target's edge. The popup methods hand back button click events so the caller can subscribe
 * and continue the tutorial flow. SetIdleGoldAmount stores the amount that the idle gold popup
 * later formats.
 */
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UI.Models;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class OnboardingView : MonoBehaviour
    {
        public GameObject       pointerObj;
        public TutorialPopupDialogView    tutorialPopupView;
        public float            popupButtonDelay;

        public string           consumablesPopupHeading;
        public string           consumablesPopupText;
        public string           maxInventoryPopupHeading;
        public string           maxInventoryPopupText;
        public string           stageUpgradePopupHeading;
        public string           stageUpgradePopupText;
        public string           failBossPopupHeading;
        public string           failBossPopupText;
        public string           sidekicksPopupHeading;
        public string           sidekicksPopupText;
        public string           idleGoldPopupHeading;
        public string           idleGoldPopupText;
        public string           idleGoldClaimText;
        public Sprite           goldIcon;
        public string           burnoutPopupHeading;
        public string           burnoutPopupText;

        public LocalizedText    startTappingObject;
        public string           startTappingText;

        public MenuButtonsView          menuButtonsView;
        public HeroMenuView             heroMenuView;
        public SidekickMenuView         sidekickMenuView;
        public PrestigeMenuView         rewindMenuView;
        public ShopMenuView             shopMenuView;
        public OptionsMenuView          optionsMenuView;
        public StatsScreenView          statScreenView;
        public AchievementScreenView    achievementScreenView;

        public QuickBuyMainHeroView     quickBuyHeroView;
        public QuickBuySidekickView     quickBuySidekickView;
        public Button                   fightBossButton;
        public RateGamePopupView        rateGamePopup;
        public GameObject               bonusMultiplierButton;

        private GameObject                      m_PointerTarget;
        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills exactly four corners. Because it is
        /// static, all instances share it.
        /// </summary>
        private static readonly Vector3[]       s_FourCorners = new Vector3[4];

        public ConfirmPrestigePopupView         confirmPrestigePopupView;
        public ConfirmFanSacrificeView          confirmFanSacrificePopupView;

        /// <summary>
        /// Set by DisplayPointer and read by UpdateLocation. When true, the pointer is flipped
        /// upside down and aims at the target's bottom edge instead of its top edge.
        /// </summary>
        private bool                            m_IsInverted;
        private double                          m_IdleGoldAwarded;

        /// <summary>
        /// True while any of the six listed menu roots is itself active; several pointer targets
        /// are hidden in that case.
        /// </summary>
        public bool anyMenuOpen
        {
            get
            {
                return heroMenuView.gameObject.activeSelf ||
                    sidekickMenuView.gameObject.activeSelf ||
                    rewindMenuView.gameObject.activeSelf ||
                    shopMenuView.gameObject.activeSelf ||
                    optionsMenuView.gameObject.activeSelf ||
                    achievementScreenView.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Shows the pointer, flips it when invert is set, chooses the target and then positions
        /// it. A target inside a menu falls back to that menu's tab button while the menu is
        /// closed, so the player is led to open the menu first.
        /// </summary>
        public void DisplayPointer(EOnboardingHighlightTarget target, bool invert = false)
        {
            pointerObj.gameObject.SetActive(true);
            m_IsInverted = invert;
            pointerObj.transform.localScale = new Vector3(1, m_IsInverted ? -1 : 1, 1);

            switch (target)
            {
                case EOnboardingHighlightTarget.HeroUpgrade:
                    m_PointerTarget = heroMenuView.gameObject.activeSelf ? heroMenuView.upgradeButton.gameObject : menuButtonsView.GetButtonGameObject(EMenuIndex.Hero);
                    break;
                case EOnboardingHighlightTarget.HeroQuickbuy:
                    // Quick-buy and bonus targets sit outside the menus, so the pointer is hidden
                    // while any menu is open. The target is then null, and UpdateLocation does
                    // nothing.
                    if (anyMenuOpen)
                    {
                        HidePointer();
                        break;
                    }
                    m_PointerTarget = quickBuyHeroView.gameObject;
                    break;
                case EOnboardingHighlightTarget.SidekickUpgrade:
                    // Uses the first sidekick entry's level-up button, so the list needs at least
                    // one entry while the menu is open.
                    m_PointerTarget = sidekickMenuView.gameObject.activeSelf ? sidekickMenuView.sidekickViewList[0].lvlUpBtn.gameObject : menuButtonsView.GetButtonGameObject(EMenuIndex.Sidekick);
                    break;
                case EOnboardingHighlightTarget.SidekickQuickbuy:
                    if (anyMenuOpen)
                    {
                        HidePointer();
                        break;
                    }
                    m_PointerTarget = quickBuySidekickView.gameObject;
                    break;
                case EOnboardingHighlightTarget.HeroAbility:
                    m_PointerTarget = heroMenuView.gameObject.activeSelf ? heroMenuView.heroSkillItemList[0].upgradeButton.gameObject : menuButtonsView.GetButtonGameObject(EMenuIndex.Hero);
                    break;
                case EOnboardingHighlightTarget.EncoreButton:
                    m_PointerTarget = rewindMenuView.gameObject.activeSelf ? rewindMenuView.prestigeBtn.gameObject : menuButtonsView.GetButtonGameObject(EMenuIndex.Rewind);
                    break;
                case EOnboardingHighlightTarget.FightButton:
                    m_PointerTarget = fightBossButton.gameObject;
                    break;
                case EOnboardingHighlightTarget.BonusMultiplierButton:
                    if (anyMenuOpen)
                    {
                        HidePointer();
                        break;
                    }
                    m_PointerTarget = bonusMultiplierButton.gameObject;
                    break;
                case EOnboardingHighlightTarget.StageUpgrade:
                    // Works in three steps. It points at the Rewind tab while that menu is closed,
                    // then at the perks button, then at the first perk's buy button once the
                    // purchase popup is open.
                    if (!rewindMenuView.gameObject.activeSelf)
                    {
                        m_PointerTarget = menuButtonsView.GetButtonGameObject(EMenuIndex.Rewind);
                    }
                    else
                    {
                        m_PointerTarget = rewindMenuView.purchasePopup.gameObject.activeSelf ? rewindMenuView.perksForSale[0].purchaseButton.gameObject : rewindMenuView.purchasePerksButton.gameObject;
                    }

                    break;
                // Unhandled kinds clear the target and hide the pointer.
                default:
                    m_PointerTarget = null;
                    pointerObj.gameObject.SetActive(false);
                    break;  
            }

            UpdateLocation();
        }

        public void HidePointer()
        {
            m_PointerTarget = null;
            pointerObj.gameObject.SetActive(false);
        }

        public void ShowStartTapping()
        {
            startTappingObject.SetTemplateText(startTappingText);
            startTappingObject.gameObject.SetActive(true);
        }

        public void HideStartTapping()
        {
            startTappingObject.gameObject.SetActive(false);
        }

        /// <summary>
        /// Aims the pointer at the horizontal centre of the target's rectangle and at its top edge,
        /// or its bottom edge when inverted, keeping the pointer's own z. For world corners at x 0,
        /// 100, 100, 0 and y 0, 0, 40, 40, the target is (50, 40), or (50, 0) when inverted.
        /// Objects without a RectTransform use their transform position. In this class it runs only
        /// at the end of DisplayPointer, so the pointer does not follow a target that moves later.
        /// </summary>
        private void UpdateLocation()
        {
            if (null != m_PointerTarget)
            {
                Vector3 newPos = pointerObj.transform.position;
                Vector2 targetPos;

                RectTransform targetTransform = m_PointerTarget.GetComponent<RectTransform>();

                if (targetTransform != null)
                {
                    targetTransform.GetWorldCorners(s_FourCorners);

                    // Starts from the opposite extreme so the first corner always replaces it.
                    float edgeYPos = !m_IsInverted ? float.MinValue : float.MaxValue;
                    float xSum = 0;

                    for (int i = 0; i < s_FourCorners.Length; i++)
                    {
                        edgeYPos = m_IsInverted ? Mathf.Min(edgeYPos, s_FourCorners[i].y) : Mathf.Max(edgeYPos, s_FourCorners[i].y);

                        xSum += s_FourCorners[i].x;
                    }

                    targetPos = new Vector2(xSum / s_FourCorners.Length, edgeYPos);
                }
                else
                {
                    targetPos = m_PointerTarget.transform.position;
                }
             
                newPos.x = targetPos.x;
                newPos.y = targetPos.y;
                pointerObj.transform.position = newPos;
            }
        }

        /// <summary>
        /// Must be called before ShowTutorialPopup with IdleGold, which formats this stored amount
        /// into the popup text.
        /// </summary>
        public void SetIdleGoldAmount(double goldAwarded)
        {
            m_IdleGoldAwarded = goldAwarded;
        }

        /// <summary>
        /// Shows the heading and text pair for the popup kind and returns the Continue button's
        /// click event so the caller can attach the next step. Unhandled kinds show nothing and
        /// return null, so callers must check the result.
        /// </summary>
        public Button.ButtonClickedEvent ShowTutorialPopup(EOnboardingPopup popup)
        {
            switch (popup)
            {
                case EOnboardingPopup.FailBoss:
                    tutorialPopupView.ShowTutorialPopup(failBossPopupHeading, failBossPopupText);
                    break;
                case EOnboardingPopup.FirstEncore:
                    tutorialPopupView.ShowTutorialPopup(stageUpgradePopupHeading, stageUpgradePopupText);
                    break;
                case EOnboardingPopup.Consumables:
                    tutorialPopupView.ShowTutorialPopup(consumablesPopupHeading, consumablesPopupText);
                    break;        
                case EOnboardingPopup.MaxInventory:
                    tutorialPopupView.ShowTutorialPopup(maxInventoryPopupHeading, maxInventoryPopupText);
                    break;
                case EOnboardingPopup.Sidekicks:
                    tutorialPopupView.ShowTutorialPopup(sidekicksPopupHeading, sidekicksPopupText);
                    break;
                case EOnboardingPopup.IdleGold:
                    // The localized template gets the stored idle gold amount as its first format
                    // argument, already converted by NumberStringGenerator.
                    tutorialPopupView.ShowTutorialPopup(idleGoldPopupHeading, string.Format(TextLocalizationHelper.ExpandLocPlaceholders(idleGoldPopupText), NumberStringGenerator.GetString(m_IdleGoldAwarded)));
                    break;
                case EOnboardingPopup.SidekickBurnout:
                    tutorialPopupView.ShowTutorialPopup(burnoutPopupHeading, burnoutPopupText);
                    break;
                default:
                    return null;
            }

            return tutorialPopupView.continueButton.onClick;
        }

        /// <summary>
        /// Opens the rate popup and returns its confirm and decline events through the out
        /// parameters for the caller to subscribe to.
        /// </summary>
        public void ShowRateGamePopup(out Button.ButtonClickedEvent confirmClickEvent, out Button.ButtonClickedEvent declineClickEvent)
        {
            rateGamePopup.OpenPopup();
            confirmClickEvent = rateGamePopup.confirmClickEvent;
            declineClickEvent = rateGamePopup.declineClickEvent;
        }

        public void HideRateGamePopup()
        {
            rateGamePopup.ClosePopup();
        }

        public void HidePopup()
        {
            tutorialPopupView.ClosePopup();
        }
    }
}
