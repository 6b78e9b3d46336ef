/*
 * Builds a daily-dungeon popup with two modes: a start screen with confirm and cancel, and a claim
 * screen with a single claim button. SetupPopup fills the header, owned, come-back and days-to-go
 * texts from localization patterns, then walks the reward views in order. Views before the current
 * reward number show as completed, the one at that number is marked current, and later ones show
 * as upcoming with their day label, amount and icon. The caller picks the mode with
 * ShowStartScreen or ShowClaimScreen.
 */
using System;
using System.Collections.Generic;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class DailyDungeonStartPopup : PopupBaseView
	{
		[Serializable]
		public class DailyRewardView
		{
			public GameObject activeGameObjectRoot;
			public GameObject completedGameObjectRoot;
			public GameObject currentGameObjectRoot;
			public GameObject amountGameObjectRoot;
			public Image rewardIcon;
			public LocalizedText dayText;
			public LocalizedText currentDayText;
			public Text amountText;

			//empty constructor
			public DailyRewardView() {}

			/// <summary>
			/// Completed and active roots are switched opposite to each other, so only one is
			/// shown.
			/// </summary>
			public void SetCompleted(bool completed)
			{
				activeGameObjectRoot.SetActive(!completed);
				completedGameObjectRoot.SetActive(completed);
			}

			public void SetCurrent(bool isCurrent, string dayString, double amount, Sprite icon )
			{
				// Clears the completed state first, so a view that was shown as completed earlier
				// appears active again.
				SetCompleted(false);
				currentGameObjectRoot.SetActive(isCurrent);
				dayText.SetTemplateText(dayString);
				currentDayText.SetTemplateText(dayString);
				// The amount label is hidden for 1 or less, so 1 shows only the icon while 250
				// shows "250".
				amountGameObjectRoot.SetActive( amount > 1);
				amountText.text = amount.ToString();
				rewardIcon.sprite = icon;
			}
		}

		public GameObject startGameObjectRoot;
		public GameObject claimGameObjectRoot;

		public Button confirmButton;
		public Button cancelButton;
		public Button claimButton;
		public LocalizedText headerText;
		public LocalizedText comeBackText;
		public LocalizedText ownedText;
		public LocalizedText daysToGoText;

		public string maleHeaderLocString = "$[947]";
		public string femaleHeaderLocString = "$[947]";
		public string comeBackLocString = "$[949]";
		public string dayLocString = "$[950]";
		public string ownedLocString = "$[1024]";
		public string daysToGoLocString = "$[1026]";

		public List<DailyRewardView> rewardViews;

		/// <summary>
		/// This and ShowStartScreen set the same five objects to opposite states, so the two
		/// screens never overlap.
		/// </summary>
		public void ShowClaimScreen() {
			claimGameObjectRoot.gameObject.SetActive(true);
			startGameObjectRoot.gameObject.SetActive(false);
			confirmButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
			claimButton.gameObject.SetActive(true);
		}

		public void ShowStartScreen() {
			claimGameObjectRoot.gameObject.SetActive(false);
			startGameObjectRoot.gameObject.SetActive(true);
			confirmButton.gameObject.SetActive(true);
			cancelButton.gameObject.SetActive(true);
			claimButton.gameObject.SetActive(false);
		}

		public void SetupPopup(Data.DailyDungeonData dungeonData, List<Data.EventReward> rewardDataList, int rewardNumber, int hoursOrDaysRemaining) {

			// set popup text
			string headerString = dungeonData.isMale ? maleHeaderLocString : femaleHeaderLocString;
			// The name is taken from the first name entry of the last enemy in the list, so both
			// lists must be non-empty.
			string bandmateName = dungeonData.enemyDataList[dungeonData.enemyDataList.Count - 1].nameAndEraList[0].enemyName;
			// Each pattern has its placeholders expanded first, then string.Format fills {0} with
			// the name or the remaining count.
			string pattern = HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(headerString);
			headerText.SetTemplateText( string.Format(pattern, bandmateName));
			pattern = HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(ownedLocString); 
			ownedText.SetTemplateText( string.Format(pattern, bandmateName));
			pattern = HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(comeBackLocString); 
			comeBackText.SetTemplateText(string.Format(pattern, hoursOrDaysRemaining.ToString()));
			pattern = HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(daysToGoLocString); 
			daysToGoText.SetTemplateText(string.Format(pattern, hoursOrDaysRemaining.ToString()));

			//setup the reward views

			for(int i =0; i < rewardViews.Count; i++)
			{
				DailyRewardView view = rewardViews[i];
				// Indexed in step with rewardViews, so rewardDataList needs at least as many
				// entries as there are views.
				Data.EventReward reward = rewardDataList[i];
				// Days are numbered from 1, so the view at index 2 gets day 3.
				string dayString = string.Format(HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(dayLocString), (i+1));

				// With rewardNumber 2 and five views, views 0 and 1 are completed, view 2 is
				// current, and views 3 and 4 are upcoming.
				if(i < rewardNumber)
				{
					//acquired
					view.SetCompleted(true);
				}else{
					//not acquired yet
					view.SetCurrent(i == rewardNumber , dayString, 
						(reward.rewardType != default(Data.EEventRewardType) && reward.rewardType != Data.EEventRewardType.Fans) ? reward.rewardAmount : 1, 
						reward.icon);
				}
			}
		}
	}
}
