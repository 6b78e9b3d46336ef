using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.Localization.UI
{
    /// <summary>
    /// Holds one version of an object per language (e.g. a button whose words are part of its art)
    /// and shows only the version for the loaded language, or the default one when that language
    /// has none.
    /// </summary>
    public class LocalizedGameObject : MonoBehaviour
    {
        [Serializable]
        public struct LocalizedObject
        {
            public ELocalization localization;
            public GameObject gameObject;
        }

        [SerializeField]
        private GameObject m_DefaultObject;
        [SerializeField]
        private List<LocalizedObject> m_LocalizedObjects = new List<LocalizedObject>();

        private void OnEnable()
        {
            GameObject current = GetLocalizedObject();
            m_DefaultObject.SetActive(m_DefaultObject == current);
            for (int i = 0; i < m_LocalizedObjects.Count; i++)
            {
                m_LocalizedObjects[i].gameObject.SetActive(m_LocalizedObjects[i].gameObject == current);
            }
        }

        public GameObject GetLocalizedObject()
        {
            for (int i = 0; i < m_LocalizedObjects.Count; i++)
            {
                if (m_LocalizedObjects[i].localization == LocalizationLoader.currentLocalization)
                {
                    return m_LocalizedObjects[i].gameObject;
                }
            }

            return m_DefaultObject;
        }
    }
}
