/*
 * Query variant of the ad reward popup: yes and no buttons plus the ad, static and glow images
 * that AdDialogueView toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class AdQueryPopupDialogView : AdRewardViewBase
    {
        public Button yesButton;
        public Button noButton;
        public Image  adWatchImage;
        public Image  staticImage;
        public Image  glowImage;
    }
}
