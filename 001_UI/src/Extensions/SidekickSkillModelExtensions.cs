using HfxLocalization.UI;
using UI.Models;
using UI.Views;

namespace Extensions
{
    public static class SidekickSkillModelExtensions
    {
        /// <summary>
        /// The skill's row in the sidekick info panel. The info text is filled with the buff as a
        /// percentage, as the popup shown on unlock has it.
        /// </summary>
        public static SidekickSkillView.ViewData ModelToView(this SidekickSkillModel model)
        {
            SidekickSkillView.ViewData viewData = new SidekickSkillView.ViewData();
            viewData.image = model.skillGraphic;
            viewData.skillName = model.skillName;
            viewData.skillInfo = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(model.skillData.info), NumberStringGenerator.GetStringWithDecimals(model.buffAmount * 100));
            viewData.unlockLevel = model.unlockLevel;
            viewData.isUnlocked = model.isUnlocked;
            return viewData;
        }
    }
}
