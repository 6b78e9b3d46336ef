/*
 * Claim variant of the ad reward popup; adds only the claim button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class AdClaimPopupDialogView : AdRewardViewBase
    {
        public Button claimButton;
    }
}
