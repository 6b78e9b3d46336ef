/*
 * Draws one row of the achievement list from an AchievementItemViewData: description, progress
 * text clamped to the threshold, level stars, reward amount, and a collect button that is enabled,
 * recoloured and relabelled once the threshold is met.
 */
using GameClient.Localization.UI;
using UI.Controllers;
using UI.Style;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    [RequireComponent(typeof(Image))]
    public class AchievementScreenItemView : MonoBehaviour
    {
        [SerializeField]
        LocalizedText m_DescriptionText;
        [SerializeField]
        private List<Image> m_ProgressStars; 
        [SerializeField]
        private Color m_UnlockedStarColor;
        [SerializeField]
        private Color m_LockedStarColor;
        [SerializeField]
        LocalizedText m_ProgressText;
        [SerializeField]
        LocalizedText m_RewardAmount;
        public LocalizedText buttonText;
        [SerializeField]
        Button m_CollectRewardButton;
        [SerializeField]
        ButtonColorizer m_RewardButtonColorizer;

        public string rewardString;
        public string claimString;
        public Sprite rewardBackground;
        public Sprite claimBackground;

        public Button collectRewardButton
        {
            get
            {
                return m_CollectRewardButton;
            }
        }

        Image m_BackgroundImage;
        int m_ID;

        public void Setup(AchievementItemViewData data, int index, AchievementScreenController.OnButtonClickedCallback callback)
        {
            // UpdateView uses the cached background Image, so Setup must run before any direct
            // UpdateView call.
            m_BackgroundImage = GetComponent<Image>();
            m_ID = index;
            // Each Setup call adds another listener, so calling it twice on the same row fires the
            // callback twice per click.
            m_CollectRewardButton.onClick.AddListener(() => callback(m_ID));
            UpdateView(data);
        }

        public void UpdateView(AchievementItemViewData data)
        {
            m_DescriptionText.SetTemplateText(data.description);

            // Example: progress of 150 against a threshold of 100 shows "100 / 100".
            double progressValue = Math.Min(data.progress, data.threshold);
            m_ProgressText.SetTemplateText(NumberStringGenerator.GetString(progressValue) + " / " + NumberStringGenerator.GetString(data.threshold));

            for (int i = 0; i < m_ProgressStars.Count; i++)
            {
                // Stars beyond numLevels are hidden, and stars below level use the unlocked
                // colour. Example: numLevels 3 and level 1 show one unlocked and two locked stars.
                m_ProgressStars[i].gameObject.SetActive(i < data.numLevels);
                m_ProgressStars[i].color = i >= data.level ? m_LockedStarColor : m_UnlockedStarColor;
            }

            m_RewardAmount.SetTemplateText(data.rewardAmount.ToString());

            m_CollectRewardButton.interactable = data.thresholdMet;
            m_RewardButtonColorizer.palletKey = data.thresholdMet ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive;
            m_BackgroundImage.overrideSprite = data.thresholdMet ? claimBackground : rewardBackground;
            buttonText.SetTemplateText(data.thresholdMet ? claimString : rewardString);

            // The button disappears once every level is collected.
            m_CollectRewardButton.gameObject.SetActive(data.level < data.numLevels);
        }
    }
}
