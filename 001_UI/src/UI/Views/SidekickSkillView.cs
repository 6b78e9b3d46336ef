/*
 * Shows one sidekick skill entry from a plain ViewData struct. Each call switches between the
 * locked and unlocked object groups and writes the icon, name, description and unlock level.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
    public class SidekickSkillView : MonoBehaviour
    {
        public struct ViewData
        {
            public Sprite image;
            public string skillName, skillInfo;
            public int unlockLevel;
            public bool isUnlocked;
        }

        public Image skillIcon;
        public LocalizedText skillName;
        public LocalizedText skillInfo;
        public LocalizedText unlockLevel;
        public GameObject lockedObjects;
        public GameObject unlockedObjects;

        public void UpdateView(ViewData viewData)
        {
            // After every call exactly one of the two groups is active.
            lockedObjects.SetActive(!viewData.isUnlocked);
            unlockedObjects.SetActive(viewData.isUnlocked);
            // This sets overrideSprite, which Image draws in place of its sprite while it is set.
            skillIcon.overrideSprite = viewData.image;
            skillName.SetTemplateText(viewData.skillName);
            skillInfo.SetTemplateText(viewData.skillInfo);
            unlockLevel.SetTemplateText(viewData.unlockLevel.ToString());
        }
    }
}
