/*
 * Blocks the start of the game until an Android permission check, done through a Java plugin
 * class, succeeds. Awake asks the plugin to check permissions. The answer comes back as a string
 * in one of the callback methods. On a grant the loading scene loads; otherwise a popup opens
 * whose buttons ask again, open the system settings page, or quit. The object survives scene loads
 * and keeps a fixed name and a static instance.
 */
using UI.Views;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using SVGImporter;

namespace UI.Controllers
{
    public class AndroidPermissionGranter : MonoBehaviour
    {
        private const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
        private const string PERMISSION_DENIED = "PERMISSION_DENIED";

        /// <summary>
        /// Awake forces the GameObject to this name. The string-taking callbacks have no C# caller
        /// here, and they fit Unity's UnitySendMessage, which reaches a method by GameObject name
        /// and method name.
        /// </summary>
        private const string ANDROID_PERMISSION_GRANTER = "AndroidPermissionGranter";

        /// <summary>
        /// The scene is loaded by name with LoadSceneMode.Single once permission is granted, and it
        /// can be changed in the Inspector.
        /// </summary>
        public string levelToLoad = "LoadScreen";

        public PermissionRequestView m_RequestPermissionView;
        public PermissionNotGrantedView m_PermissionNotGrantedView;
        public PermissionMarkedView m_PermissionMarkedView;
        public CloseApplicationPopupDialogView m_CloseApplicationView;

        static AndroidPermissionGranter instance;
        static bool initialized = false;

        AndroidJavaClass androidPermissionGranterClass;
        AndroidJavaObject activity;

        public void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            if (name != ANDROID_PERMISSION_GRANTER)
                name = ANDROID_PERMISSION_GRANTER;

            androidPermissionGranterClass = new AndroidJavaClass("com.valdemex.hfx.unityplugins.AndroidPermissionGranter");
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // currentActivity is UnityPlayer's static field holding the running Android activity,
            // which each plugin call receives.
            activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            androidPermissionGranterClass.CallStatic("checkPermissions", activity, 0);
        }

        private void CheckPermissionsCallback(string message)
        {
            // Any message other than exactly PERMISSION_GRANTED counts as a refusal and leads to
            // the request popup.
            bool isSuccess = message == PERMISSION_GRANTED;

            if (isSuccess)
            {
                LoadLoadingScreen();
            }
            else
            {
                m_RequestPermissionView.okButton.onClick.AddListener(() =>
                {
                    RequestRequiredPermission();
                });

                m_RequestPermissionView.OpenPopup();
            }
        }

        /// <summary>
        /// AddComponent runs the new component's Awake right away, which sets instance, renames the
        /// object and starts another permission check.
        /// </summary>
        private static void initialize()
        {
            if (instance == null)
            {
                GameObject go = new GameObject();
                instance = go.AddComponent<AndroidPermissionGranter>();
                go.name = ANDROID_PERMISSION_GRANTER;
            }
        }

        private void RequestRequiredPermission()
        {

            // The static flag makes the instance check run at most once per process, not once per
            // request.
            if (!initialized)
            {
                initialize();
                initialized = true;
            }

            // The Java handles are fetched again before each call rather than reused from Awake.
            androidPermissionGranterClass = new AndroidJavaClass("com.valdemex.hfx.unityplugins.AndroidPermissionGranter");
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            m_RequestPermissionView.ClosePopup();

            androidPermissionGranterClass.CallStatic("grantPermission", activity, 0);
        }

        /// <summary>
        /// Both buttons end with the app quitting, because OpenApplicationSettingsPage also calls
        /// ExitApplication after opening settings.
        /// </summary>
        private void PermissionRequestDontAskAgainCallback(string message)
        {
            m_PermissionMarkedView.retryButton.onClick.AddListener(() =>
            {
                m_PermissionMarkedView.ClosePopup();
                OpenApplicationSettingsPage();
            });

            m_PermissionMarkedView.exitButton.onClick.AddListener(() =>
            {
                m_PermissionMarkedView.ClosePopup();
                ExitApplication();
            });

            m_PermissionMarkedView.OpenPopup();
        }

        private void PermissionRequestCallbackInternal(string message)
        {
            // As in the first check, only an exact PERMISSION_GRANTED counts as success.
            bool isSuccess = message == PERMISSION_GRANTED;

            if (isSuccess)
            {
                LoadLoadingScreen();
            }
            else
            {
                // Each denial replaces the buttons' listeners, so one retry asks once.
                m_PermissionNotGrantedView.retryButton.onClick.RemoveAllListeners();
                m_PermissionNotGrantedView.retryButton.onClick.AddListener(() =>
                {
                    m_PermissionNotGrantedView.ClosePopup();
                    RequestRequiredPermission();
                });

                m_PermissionNotGrantedView.exitButton.onClick.RemoveAllListeners();
                m_PermissionNotGrantedView.exitButton.onClick.AddListener(() =>
                {
                    m_PermissionNotGrantedView.ClosePopup();
                    ExitApplication();
                });


                m_PermissionNotGrantedView.OpenPopup();
            }
        }

        /// <summary>
        /// This popup offers only an exit.
        /// </summary>
        private void PermissionRequestDeniedCallback(string message)
        {
            m_CloseApplicationView.okButton.onClick.AddListener(() =>
            {
                ExitApplication();
            });

            m_CloseApplicationView.OpenPopup();
        }

        private void LoadLoadingScreen()
        {
            SceneManager.LoadScene(levelToLoad, LoadSceneMode.Single);
        }

        private void ExitApplication()
        {
            // The object is deactivated and the SVG atlas cache is cleared before
            // Application.Quit.
            gameObject.SetActive(false);
            SVGAtlas.ClearAll();
            Application.Quit();
        }

        private void OpenApplicationSettingsPage()
        {
            androidPermissionGranterClass = new AndroidJavaClass("com.valdemex.hfx.unityplugins.AndroidPermissionGranter");
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            androidPermissionGranterClass.CallStatic("goToSettings", activity);
            ExitApplication();
        }

        private void OnDestroy()
        {
            Destroy(gameObject);
        }
    }
}
