/*
 * Shows an update prompt chosen by a version code and sends the player either on to loading or to
 * the store and out of the game. Continue starts the loading screen's coroutine and tears down the
 * popup and the current EventSystem. Update opens the store page, hides both screens, clears the
 * SVG atlas, unloads unused assets and quits once the unload finishes.
 */
using System.Collections;
using Assets.Scripts;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI.Views
{
    public class NewVersionPopupView : MonoBehaviour
    {
        public LoadingScreen loadScreen;

        public Button continueButton;
        public Button updateButton;
        public GameObject popupRoot;
        public LocalizedText versionText;   
        public OnlineServiceFacade onlineservice;

        [Multiline]
        public string[] updateMessages;

        public string storeDomain;
        public string storeAddress;
        public float moveUpdateButton;

        public void ShowPopup(int versionInt)
        {
            storeDomain = "https://play.google.com/";
            storeAddress = "store/apps/details?id=com.valdemex.rockgods";

            // Codes 0 and 1 pick a message from updateMessages. Code 0 also offers Continue and
            // shifts the Update button sideways by moveUpdateButton, while code 1 leaves only
            // Update. Any other code skips the popup and continues.
            if (versionInt >= 0 && versionInt < 2)
            {
                versionText.SetTemplateText(updateMessages[versionInt]);

                if (versionInt == 0)
                {
                    continueButton.onClick.AddListener(ContinueClicked);
                    continueButton.gameObject.SetActive(true);
                    updateButton.transform.localPosition += transform.right * moveUpdateButton;
                }

                updateButton.onClick.AddListener(UpdateClicked);
                gameObject.SetActive(true);
            }
            else
            {
                ContinueClicked();
            }
        }

        private void ContinueClicked()
        {
            loadScreen.StartCoroutine(loadScreen.LoadingProcedure());
            Destroy(popupRoot);
            Destroy(EventSystem.current.gameObject);
        }
        private void UpdateClicked()
        {
            OpenStorePage();

            loadScreen.gameObject.SetActive(false);
            gameObject.SetActive(false);

            SVGImporter.SVGAtlas.ClearAll();
            AsyncOperation asyncUnload = Resources.UnloadUnusedAssets();
            // Started on the online service object because this one was just deactivated, and
            // Unity cannot start coroutines on an inactive GameObject.
            onlineservice.StartCoroutine(QuitGame(asyncUnload));
        }

        private void OpenStorePage()
        {
            Application.OpenURL(storeDomain + storeAddress);
        }

        private IEnumerator QuitGame(AsyncOperation op)
        {
            while (!op.isDone)
            {
                yield return null;
            }

            Application.Quit();
        }
    }
}
