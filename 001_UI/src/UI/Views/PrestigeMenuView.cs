using System;
using System.Collections.Generic;
using Data;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The rewind (encore) menu: the fans an encore pays, the owned perks with their level-up
    /// buttons, the screen of perks for sale and the confirm and sacrifice popups.
    /// </summary>
    public class PrestigeMenuView : MonoBehaviour
    {
        public Button closeButton;
        public Button prestigeBtn;
        /// <summary>
        /// Shown while an encore would pay enough fans to be worth it.
        /// </summary>
        public GameObject prestigePulseObject;
        public Button purchasePerksButton;
        /// <summary>
        /// The sliding panel: it rises to the menu's max height while the purchase screen is open
        /// and sits at the min height otherwise.
        /// </summary>
        public Transform menuPanel;
        public LocalizedText prestigePointsText;
        public LocalizedText hardCurrencyText;
        public LocalizedText fansToEarnText;
        public LocalizedText goldBonusText;
        public LocalizedText upgradeDamageText;
        public GameObject ticketObject;

        public Transform purchasedPerksContainer;
        public PurchasedPerkItemView purchasedPerkPrefab;
        public Transform perksForSaleContainer;
        public PurchasePerkItemView perkForSalePrefab;

        public ConfirmPrestigePopupView confirmPopup;
        public ConfirmFanSacrificeView confirmFanSacrifice;
        public SelectFanOrHCSacrificeView selectFanOrHCSacrificeView;
        public PurchasePartPopupView purchasePopup;
        public PrestigeMomentView momentView;

        [NonSerialized]
        public List<PurchasedPerkItemView> purchasedPerks = new List<PurchasedPerkItemView>();
        [NonSerialized]
        public List<PurchasePerkItemView> perksForSale = new List<PurchasePerkItemView>();

        private float m_MaxHeight;
        private float m_MinHeight;

        public void Init(float maxHeight, float minHeight)
        {
            m_MaxHeight = maxHeight;
            m_MinHeight = minHeight;
            SetPanelHeight(m_MinHeight);
        }

        /// <summary>
        /// The encore button pulses once the reward reaches both the minimum and the given share of
        /// the fans already owned.
        /// </summary>
        public void SetPrestigePointsAndHC(int prestigePoints, int prestigeReward, float pulseRatio, int pulseMinimum, int hardCurrency)
        {
            string points = NumberStringGenerator.GetString(prestigePoints);
            prestigePointsText.SetTemplateText(points);
            purchasePopup.prestigePointText.SetTemplateText(points);
            hardCurrencyText.SetTemplateText(hardCurrency.ToString());
            prestigePulseObject.SetActive(prestigeReward >= pulseMinimum && prestigeReward >= pulseRatio * prestigePoints);
        }

        public void SetNumberOfFans(int fansToEarn, double goldBonusPercent)
        {
            fansToEarnText.SetTemplateText(NumberStringGenerator.GetString(fansToEarn));
            goldBonusText.SetTemplateText(NumberStringGenerator.GetString(goldBonusPercent) + "%");
        }

        public void setUpgradeDamage(string damageMultiplier)
        {
            upgradeDamageText.SetTemplateText("x" + damageMultiplier);
        }

        /// <summary>
        /// Rows are kept from call to call and only added or removed to match the count, so
        /// listeners added to a row stay on it.
        /// </summary>
        public void SetPurchasedPerks(List<PerkData> perks, List<int> levels, List<int> upgradeCosts, List<int> upgradeHCCosts)
        {
            SetRowCount(purchasedPerks, perks.Count, purchasedPerkPrefab, purchasedPerksContainer);
            for (int i = 0; i < perks.Count; i++)
            {
                purchasedPerks[i].SetPerk(perks[i].m_PerkName, levels[i], upgradeCosts[i], upgradeHCCosts[i]);
            }
        }

        public void SetPurchasedEnabled(int index, bool enabled)
        {
            purchasedPerks[index].SetEnabled(enabled);
        }

        /// <summary>
        /// Rows are kept like the purchased ones; each shows the perk's name, its price in fans and
        /// the damage multiplier its first level gives.
        /// </summary>
        public void SetPerksForSale(IList<PerkData> perks, List<int> costs)
        {
            SetRowCount(perksForSale, perks.Count, perkForSalePrefab, perksForSaleContainer);
            for (int i = 0; i < perks.Count; i++)
            {
                perksForSale[i].itemNameText.SetTemplateText(perks[i].m_PerkName);
                perksForSale[i].purchaseCostText.SetTemplateText(costs[i].ToString());
                perksForSale[i].damageText.SetTemplateText("x" + NumberStringGenerator.GetStringWithDecimals(perks[i].m_BaseDamageBonus));
            }
        }

        public void SetSellingEnabled(int index, bool enabled)
        {
            perksForSale[index].SetEnabled(enabled);
        }

        public void SetShowTicket(bool show)
        {
            ticketObject.SetActive(show);
        }

        public void ShowConfirmPopup()
        {
            confirmPopup.OpenPopup();
        }

        public void HideConfirmPopup()
        {
            confirmPopup.ClosePopup();
        }

        public void ShowFanSacrificePopup()
        {
            confirmFanSacrifice.OpenPopup();
        }

        public void HideFanSacrificePopup()
        {
            confirmFanSacrifice.ClosePopup();
        }

        public void ShowSelectSacrificePopup()
        {
            selectFanOrHCSacrificeView.OpenPopup();
        }

        public void HideSelectSacrificePopup()
        {
            selectFanOrHCSacrificeView.ClosePopup();
        }

        public void ShowPurchaseScreen()
        {
            SetPanelHeight(m_MaxHeight);
            purchasePopup.OpenPopup();
        }

        public void HidePurchaseScreen()
        {
            purchasePopup.ClosePopup();
            SetPanelHeight(m_MinHeight);
        }

        /// <summary>
        /// Adds rows of the prefab under the container, or removes the last ones, until there are count.
        /// </summary>
        private static void SetRowCount<T>(List<T> rows, int count, T prefab, Transform container) where T : Component
        {
            while (rows.Count < count)
            {
                T row = Instantiate(prefab);
                row.transform.SetParent(container, false);
                rows.Add(row);
            }
            while (rows.Count > count)
            {
                Destroy(rows[rows.Count - 1].gameObject);
                rows.RemoveAt(rows.Count - 1);
            }
        }

        private void SetPanelHeight(float height)
        {
            Vector3 position = menuPanel.localPosition;
            position.y = height;
            menuPanel.localPosition = position;
        }
    }
}
