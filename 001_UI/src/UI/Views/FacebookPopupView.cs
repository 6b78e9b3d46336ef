/*
 * Fills a popup that shows three reward items, a bandana, a shirt and a guitar. UpdateInfo copies
 * each item's name, menu sprite and effect text into its own slots. The confirm button is looked
 * up through a localized container.
 */
using GameClient.Localization;
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views{
	public class FacebookPopupView : PopupBaseView{
	
		public LocalizedGameObject confirmButtonContainer;
		/// <summary>
		/// Nothing is cached: each read asks the container for its localized object and fetches the
		/// Button on it.
		/// </summary>
		public Button confirmButton{ 
			get{
				return confirmButtonContainer.GetLocalizedObject().GetComponent<Button>();
			}
		}
	
		public string facebookLink;
		public string weiboLink;

		public LocalizedText bandanaNameText;
		public LocalizedText shirtNameText;
		public LocalizedText guitarNameText;

		public Image bandanaImage;
		public Image shirtImage;
		public Image guitarImage;

		public LocalizedText bandanaEffectText;
		public LocalizedText shirtEffectText;
		public LocalizedText guitarEffectText;

		public Data.BandanaVariationData facebookBandana;
		public Data.BodyVariationData facebookShirt;
		public Data.GuitarVariationData facebookGuitar ;

		public LocalizedText HCValueText;

		public void UpdateInfo(){
			bandanaNameText.SetTemplateText(facebookBandana.variationName);
			shirtNameText.SetTemplateText(facebookShirt.variationName);
			guitarNameText.SetTemplateText(facebookGuitar.variationName);

			bandanaImage.sprite = facebookBandana.menuSprite;
			shirtImage.sprite = facebookShirt.menuSprite;
			guitarImage.sprite = facebookGuitar.menuSprite;

			// Each effect string has its placeholders expanded and is then formatted with the
			// item's buffAmount as {0}.
			bandanaEffectText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(facebookBandana.effectString), facebookBandana.buffAmount ));
			shirtEffectText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(facebookShirt.effectString), facebookShirt.buffAmount ));
			guitarEffectText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(facebookGuitar.effectString), facebookGuitar.buffAmount ));

		}
	}
}
