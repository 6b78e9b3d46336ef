using System.Collections;
using GameClient.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI.Views
{
    /// <summary>
    /// The loading scene's screen: loads the string table for the device's language, then the game
    /// scene, and stays up over it until AppLayer has wired the game and removes it.
    /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        /// <summary>
        /// The screen that is up, or null once it has been removed.
        /// </summary>
        public static LoadingScreen current;

        [SerializeField]
        private string m_GameSceneName = "Main";

        private void Awake()
        {
            current = this;
            // Kept alive through the scene load so it covers the game scene while it starts.
            DontDestroyOnLoad(gameObject);
        }

        public void StartLoading()
        {
            StartCoroutine(LoadingProcedure());
        }

        public IEnumerator LoadingProcedure()
        {
            LocalizationLoader.LoadBestLocalization();
            // One frame for the screen to show before the game scene loads.
            yield return null;
            SceneManager.LoadScene(m_GameSceneName);
        }

        public void RemoveLoadingScreen()
        {
            current = null;
            Destroy(gameObject);
        }
    }
}
