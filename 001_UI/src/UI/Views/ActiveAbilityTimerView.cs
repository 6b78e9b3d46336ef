/*
 * One ability timer row: an icon sprite and a localized text readout, both set by the master view.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;
using GameClient.Localization.UI;

namespace UI.Views
{
    public class ActiveAbilityTimerView : MonoBehaviour
    {
        public Image            icon;
        public LocalizedText    timerReadout;

        public void SetImage(Sprite image)
        {
            icon.sprite = image;
        }

        public void SetTimer(string timer)
        {
            timerReadout.SetTemplateText(timer);
        }
    }
}
