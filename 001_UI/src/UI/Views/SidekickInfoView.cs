/*
 * Shows the detail panel for one sidekick and lets the owner react when the panel is shown or
 * hidden. Init stores two callbacks that OnEnable and OnDisable invoke, so ShowView and HideView
 * trigger them through activation. UpdateView fills the text fields from a ViewData, then rebuilds
 * the list of skill cards from scratch and scrolls the list back to the top.
 */
namespace UI.Views
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using GameClient.Localization.UI;
	using UI.Models;

	public class SidekickInfoView : MonoBehaviour
	{
		public delegate void Callback();

		/// <summary>
		/// A struct, so each UpdateView call receives its own copy. The list inside it is still
		/// shared by reference.
		/// </summary>
		public struct ViewData
		{
			public string sidekickName;
			public string level;
			public string damage;
			public string damagePercentage;
			public string instrumentName;
			public string infoText;
			public Sprite sidekickImage;
			public List<SidekickSkillView.ViewData> sidekickAbilityViewDataList;
		}

		public LocalizedText sidekickNameText;
		public LocalizedText sidekickLevelText;
		public LocalizedText sidekickDmgText;
		public LocalizedText sidekickDmgPercentageText;
		public LocalizedText instrumentNameText;
		public LocalizedText bandmateDescriptionText;
		public Button closeViewBtn;
		public Image sidekickImage;
		public RectTransform scrollContent;
		public SidekickSkillView abilityViewPrefab;
		public ScrollRect scrollView;

		/// <summary>
		/// NonSerialized keeps Unity from saving this runtime list into the scene or prefab.
		/// </summary>
		[System.NonSerialized]
		public List<SidekickSkillView> sidekickAbilityViewList = new List<SidekickSkillView>();

		private Callback m_OnEnabledCB;
		private Callback m_OnDisabledCB;

		/// <summary>
		/// Initialize the Sidekick Info View
		/// </summary>
		/// <returns>Void.</returns>
		public void Init(Callback enableCb, Callback disableCB)
		{
			// The callbacks are stored before the checks, so they stay registered even when
			// elements are reported missing.
			m_OnEnabledCB = enableCb;
			m_OnDisabledCB = disableCB;

			bool error = false;

			if(null == sidekickNameText)
			{
				error = true;
				Debug.LogWarning("No Sidekick Name Text");
			}

			if(null == sidekickLevelText)
			{
				error = true;
				Debug.LogWarning("No Sidekick Level Text");
			}

			if(null == sidekickDmgText)
			{
				error = true;
				Debug.LogWarning("No Sidekick DMG Text");
			}

			if(null == sidekickDmgPercentageText)
			{
				error = true;
				Debug.LogWarning("No Sidekick DMG Percentage Text");
			}

			if(null == instrumentNameText)
			{
				error = true;
				Debug.LogWarning("No Costume Name Text");
			}

			if(null == closeViewBtn)
			{
				error = true;
				Debug.LogWarning("No Close Button");
			}

			// Missing fields are only logged. Init has nothing after this point to skip, and a
			// later UpdateView would fail on a null text.
			if(error)
			{
				Debug.LogError("Sidekick Info View has some missing elements. Check warning");
				return;
			}
		}

		/// <summary>
		/// Shows the view.
		/// </summary>
		/// <returns>Void.</returns>
		public void ShowView()
		{
			this.gameObject.SetActive(true);
		}

		/// <summary>
		/// Hides the view.
		/// </summary>
		/// <returns>Void.</returns>
		public void HideView()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unity calls this whenever the object becomes active. Before Init, the callback is null
		/// and the check skips it.
		/// </summary>
		void OnEnable()
		{
			if(m_OnEnabledCB != null)
			{
				m_OnEnabledCB();
			}
		}

		void OnDisable()
		{
			if(m_OnDisabledCB != null)
			{
				m_OnDisabledCB();
			}
		}
		
		/// <summary>
		/// Update the Sidekick Info View
		/// </summary>
		/// <returns>Void.</returns>
		public void UpdateView(ViewData viewData)
		{
			sidekickNameText.SetTemplateText(viewData.sidekickName);
			sidekickLevelText.SetTemplateText(viewData.level);
			sidekickDmgText.SetTemplateText(viewData.damage);
			sidekickDmgPercentageText.SetTemplateText(viewData.damagePercentage);
			sidekickImage.sprite = viewData.sidekickImage;
			instrumentNameText.SetTemplateText(viewData.instrumentName);
			bandmateDescriptionText.SetTemplateText(viewData.infoText);

			// Unity's Destroy takes effect at the end of the frame, so the old cards remain
			// visible during this frame. Clearing the list right after keeps them out of future
			// passes.
			sidekickAbilityViewList.ForEach((x) => 
			{
				Destroy(x.gameObject);
			});
			
			sidekickAbilityViewList.Clear();
			
			// Iterate through skill desc array
			for(int i = 0; i < viewData.sidekickAbilityViewDataList.Count; i++) 
			{
				// create new card
				SidekickSkillView cardView = GameObject.Instantiate(abilityViewPrefab);
				cardView.UpdateView(viewData.sidekickAbilityViewDataList[i]);
				
				// parent card to scrollcontent
				cardView.transform.SetParent(scrollContent, false);
				// Resets scale after reparenting so the card is not distorted by the container.
				cardView.transform.localScale = Vector3.one;
				
				// Add card to list of skill surrounders
				sidekickAbilityViewList.Add(cardView);
			}

			// In a ScrollRect, a vertical normalized position of 1 is the top. The horizontal
			// position is left unchanged.
			scrollView.normalizedPosition = new Vector2(scrollView.normalizedPosition.x, 1.0f);
		}
	}
}
