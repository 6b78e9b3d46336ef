/*
 * Shows the debug menu's current values. The caller fills a ViewData snapshot and passes it to
 * UpdateView, which writes each amount into its text label and slider and picks which ghost button
 * to show. The buttons and sliders are exposed as public fields and are read or wired from outside
 * this class.
 */
using UnityEngine.UI;
using UnityEngine;

namespace UI.Views
{
	public class DebugMenuView : MonoBehaviour 
	{
		/// <summary>
		/// Each numeric field feeds one label and one slider; isRecording only chooses between the
		/// two ghost buttons.
		/// </summary>
		public struct ViewData
		{
			public double scAmount;
			public int hcAmount;
			public int eventPoints;
			public int stage;
			public int fans;
			public int dailyDungeonsDone;
			public bool isRecording;
		}

		public Text softCurrencyText;
		public Slider softCurrencySlider;
		public Button increaseSCButton;
		public Button decreaseSCButton;

		public Slider hardCurrencySlider;
		public Text hardCurrencyText;
		public Button increaseHCButton;
		public Button decreaseHCButton;

		public Slider eventPointsSlider;
		public Text eventPointsText;
		public Button increaseEventPointsButton;
		public Button decreaseEventPointsButton;

		public Slider stageSlider;
		public Text stageText;
		public Button increaseStageButton;
		public Button decreaseStageButton;

		public Slider fansSlider;
		public Text fansText;
		public Button increaseFansButton;
		public Button decreaseFansButton;

		public Slider dailyDungeonsDoneSlider;
        public Text dailyDungeonsText;
		public Button resetDailyDungeonButton;

		public Button resetTournamentButton;
		public Button startNewTournamentButton;
		public Button startBurnoutButton;
		public Button finishBurnoutButton;

		public Button startRecordingGhostButton;
		public Button uploadGhostButton;

		public Button backButton;

		public void UpdateView(ViewData viewData)
		{
			//labels
			softCurrencyText.text = NumberStringGenerator.GetString(viewData.scAmount);
			hardCurrencyText.text = viewData.hcAmount.ToString();
			eventPointsText.text = viewData.eventPoints.ToString();
			stageText.text = viewData.stage.ToString();
			fansText.text = viewData.fans.ToString();
            dailyDungeonsText.text = viewData.dailyDungeonsDone.ToString();

			//buttons
			startRecordingGhostButton.gameObject.SetActive(!viewData.isRecording);
			uploadGhostButton.gameObject.SetActive(viewData.isRecording);

			//sliders: they show the amounts without sending them back as a drag would
			softCurrencySlider.SetValueWithoutNotify((float)viewData.scAmount);
			hardCurrencySlider.SetValueWithoutNotify(viewData.hcAmount);
			eventPointsSlider.SetValueWithoutNotify(viewData.eventPoints);
			stageSlider.SetValueWithoutNotify(viewData.stage);
			fansSlider.SetValueWithoutNotify(viewData.fans);
			dailyDungeonsDoneSlider.SetValueWithoutNotify(viewData.dailyDungeonsDone);
		}
	}
}
