// Stand-in for the Unity engine: the player loop and the host's calls.
//
// Host calls (what Unity's player does; everything else here is internal):
//   UnityHost.Reset()                                   - destroy every object; clear clock, input, logs, screen size,
//                                                         reachability; reload PlayerPrefs (the folders stay)
//   UnityHost.SetFolders(string persistentDataPath, string resourcesFolder) - PlayerPrefs reload from the save folder
//   UnityHost.RunFrames(int frames, float deltaTime = 1/60f) - Start, Update, Invokes, coroutines, LateUpdate,
//                                                         OnPreRender, graphic rebuild, OnGUI, destroys, scene load
//   UnityHost.AdvanceTime(float seconds, float deltaTime = 0.1f) - runs frames until that much time has passed
//   UnityHost.PressKey(KeyCode key)                      - Input.GetKeyDown during the next frame
//   UnityHost.Tap(Vector2 position, int button = 0)      - mouse button down during the next frame
//   UnityHost.Click(Button button)                       - a click on an active, interactable button (onClick)
//   UnityHost.sceneLoader                                - Action<string> called by SceneManager.LoadScene
//   UnityHost.Roots()                                    - the scene's root GameObjects
//   UnityHost.NewPrefab(string name)                     - a GameObject kept out of the scene (Instantiate it)
//   UnityHost.ApplicationPause(bool paused) / ApplicationQuit() - OnApplicationPause / OnApplicationQuit to all
//   UnityHost.SendMessage(string objectName, string method, string message) - as a native plugin's UnitySendMessage
//   UnityHost.SetJavaAnswer(string className, string member, Func<object[], object> answer) - Android bridge table
//   UnityHost.RebuildGraphics()                          - rebuild the meshes of graphics marked dirty
//   read-outs: logs, exceptions, javaCalls, openedUrls, guiLabels, debugLines, quitRequested; silent (no stderr)
//   Host-settable engine values: Application.internetReachability/systemLanguage/bundleIdentifier,
//   Screen.width/height, SystemInfo.deviceType, Shader.renderQueue; an Animator's controller and clips
//   (triggerStates, stateTags, parameterStates, stateObjects, stateEvents).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class UnityHost
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
        }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Func<object[], object>> s_JavaAnswers = new Dictionary<string, Func<object[], object>>();
        static string s_PendingScene;

        public static Action<string> sceneLoader;
        public static bool silent;
        public static bool quitRequested;
        public static readonly List<string> logs = new List<string>();
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static readonly List<string> javaCalls = new List<string>();
        public static readonly List<string> openedUrls = new List<string>();
        public static readonly List<string> guiLabels = new List<string>();
        public static readonly List<string> debugLines = new List<string>();

        public static void Reset()
        {
            foreach (GameObject go in Roots())
            {
                DestroyNow(go);
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_JavaAnswers.Clear();
            s_PendingScene = null;
            sceneLoader = null;
            quitRequested = false;
            logs.Clear();
            exceptions.Clear();
            javaCalls.Clear();
            openedUrls.Clear();
            guiLabels.Clear();
            debugLines.Clear();
            Time.Reset();
            Input.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Resources.s_Cache.Clear();
            PlayerPrefs.Load();
        }

        public static void SetFolders(string persistentDataPath, string resourcesFolder)
        {
            Application.s_PersistentDataPath = persistentDataPath;
            Resources.s_Folder = resourcesFolder;
            Resources.s_Cache.Clear();
            PlayerPrefs.Load();
        }

        public static List<GameObject> Roots()
        {
            return s_Objects.FindAll(go => go.transform.parent == null && !go.m_IsAsset);
        }

        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.m_IsAsset = true;
            return go;
        }

        public static void PressKey(KeyCode key)
        {
            Input.s_PendingKeys.Add(key);
        }

        public static void Tap(Vector2 position, int button = 0)
        {
            Input.s_PendingTap = position;
            Input.s_PendingButton = button;
        }

        public static bool Click(Button button)
        {
            if (button == null || !button.IsInteractable() || !button.isActiveAndEnabled)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        public static void SendMessage(string objectName, string method, string message)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null)
            {
                Debug.LogError("SendMessage: no object named " + objectName);
                return;
            }
            go.SendMessage(method, message);
        }

        public static void SetJavaAnswer(string className, string member, Func<object[], object> answer)
        {
            s_JavaAnswers[className + "." + member] = answer;
        }

        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void ApplicationQuit()
        {
            // Only the message is sent; Unity's quit goes on to disable and destroy every object,
            // calling OnDisable and OnDestroy.
            Broadcast("OnApplicationQuit", null);
        }

        static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (b.m_Awoken && !b.m_Destroyed)
                {
                    Send(b, message, arg);
                }
            }
        }

        public static void AdvanceTime(float seconds, float deltaTime = 0.1f)
        {
            double end = Time.s_Time + seconds - 1e-6;
            while (Time.s_Time < end)
            {
                Frame((float)Math.Min(deltaTime, end + 1e-6 - Time.s_Time));
            }
        }

        public static void RunFrames(int frames, float deltaTime = 1.0f / 60.0f)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame(deltaTime);
            }
        }

        static void Frame(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            debugLines.Clear();
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (!b.m_Started && Alive(b))
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
            // No FixedUpdate pass runs; Unity calls FixedUpdate on its fixed timestep before
            // Update.
            Pass("Update");
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.due <= Time.s_Time + 1e-6 && s_Invokes.Contains(inv))
                {
                    if (inv.rate < 0)
                    {
                        s_Invokes.Remove(inv);
                    }
                    else
                    {
                        inv.due += Math.Max(inv.rate, 1e-6);
                    }
                    Call(inv.owner, inv.method, null);
                }
            }
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && c.m_StartFrame != Time.frameCount && (c.m_WaitFor == null || c.m_WaitFor.m_Done) && c.m_ResumeAt <= Time.s_Time + 1e-6)
                {
                    Step(c);
                }
            }
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Animator animator && Alive(animator) && !go.isAsset)
                    {
                        animator.Tick(dt);
                    }
                }
            }
            Pass("LateUpdate");
            foreach (GameObject go in s_Objects.ToArray())
            {
                Camera cam = go.GetComponent<Camera>();
                if (cam != null && cam.isActiveAndEnabled)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour b && Alive(b))
                        {
                            Send(b, "OnPreRender");
                        }
                    }
                }
            }
            RebuildGraphics();
            guiLabels.Clear();
            // OnGUI runs once per frame here; Unity calls it at least twice a frame, for layout
            // and repaint, plus once per input event.
            Pass("OnGUI");
            Input.EndFrame();
            while (s_DestroyQueue.Count > 0)
            {
                Object o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (s_PendingScene != null)
            {
                LoadPendingScene();
            }
        }

        public static void RebuildGraphics()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Graphic g && g.m_VerticesDirty && g.isActiveAndEnabled)
                    {
                        g.Rebuild();
                    }
                }
            }
        }

        static void Pass(string message)
        {
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (b.m_Started && Alive(b))
                {
                    Send(b, message);
                }
            }
        }

        static bool Alive(Behaviour b)
        {
            return !b.m_Destroyed && b.isActiveAndEnabled;
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.activeInHierarchy && !go.isAsset)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        internal static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_PendingScene = sceneName;
            if (mode == LoadSceneMode.Single)
            {
                s_PendingScene = "\u0001" + sceneName;
            }
        }

        static void LoadPendingScene()
        {
            string scene = s_PendingScene;
            s_PendingScene = null;
            if (scene[0] == '\u0001')
            {
                scene = scene.Substring(1);
                foreach (GameObject go in Roots())
                {
                    if (!go.m_DontDestroyOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
            }
            Time.s_LevelLoadTime = Time.s_Time;
            if (sceneLoader == null)
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded: no scene loader set by the host");
                return;
            }
            sceneLoader(scene);
        }

        // ---- messages by name ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!s_Methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_Methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Calls the named method if the target has one; an exception is logged, as Unity does.</summary>
        internal static object Call(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                exceptions.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message; a message that returns IEnumerator (Start) runs as a coroutine.</summary>
        internal static void Send(object target, string name, object arg = null)
        {
            object result = Call(target, name, arg);
            // Any message whose method returns an IEnumerator starts a coroutine here, Update
            // included; Unity allows this for Start but reports an error for an Update written as
            // a coroutine.
            if (result is IEnumerator routine && target is MonoBehaviour b)
            {
                StartCoroutine(b, routine, name);
            }
        }

        internal static void Awaken(Component c)
        {
            if (c.m_Awoken)
            {
                return;
            }
            c.m_Awoken = true;
            if (c is MonoBehaviour b)
            {
                Send(b, "Awake");
                if (!b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnEnable");
                }
            }
        }

        /// <summary>go became active (Awake, OnEnable) or inactive (OnDisable, coroutines stop) in the hierarchy.</summary>
        internal static void Activate(GameObject go, bool active)
        {
            var nodes = new List<GameObject>();
            Subtree(go, nodes, true);
            foreach (GameObject node in nodes)
            {
                foreach (Component c in node.m_Components.ToArray())
                {
                    // An animator leaves its state on disable, as the engine's does by default.
                    if (!active && c is Animator animator)
                    {
                        animator.Rebind();
                    }
                    if (c.m_Destroyed || !(c is MonoBehaviour b))
                    {
                        continue;
                    }
                    if (active)
                    {
                        if (!b.m_Awoken)
                        {
                            Awaken(b);
                        }
                        else if (b.enabled)
                        {
                            Send(b, "OnEnable");
                        }
                    }
                    else if (b.m_Awoken)
                    {
                        if (b.enabled)
                        {
                            Send(b, "OnDisable");
                        }
                        StopCoroutines(b, r => true);
                    }
                }
            }
        }

        static void Subtree(GameObject go, List<GameObject> nodes, bool activeOnly)
        {
            nodes.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (!activeOnly || child.gameObject.m_ActiveSelf)
                {
                    Subtree(child.gameObject, nodes, activeOnly);
                }
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !s_DestroyQueue.Contains(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var nodes = new List<GameObject>();
                Subtree(go, nodes, false);
                if (go.activeInHierarchy && !go.isAsset)
                {
                    Activate(go, false);
                }
                foreach (GameObject node in nodes)
                {
                    foreach (Component c in node.m_Components.ToArray())
                    {
                        DestroyComponent(c, false);
                    }
                }
                go.transform.Detach();
                foreach (GameObject node in nodes)
                {
                    s_Objects.RemoveAll(o => ReferenceEquals(o, node));
                    node.m_Destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
                c.gameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    Send(obj, "OnDisable");
                    Send(obj, "OnDestroy");
                }
                obj.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool disable)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (c is MonoBehaviour b && b.m_Awoken)
            {
                if (disable && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnDisable");
                }
                Send(b, "OnDestroy");
                StopCoroutines(b, r => true);
                s_Invokes.RemoveAll(i => i.owner == (object)b);
            }
            c.m_Destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Name = name, m_StartFrame = Time.frameCount };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == (object)owner && match(c))
                {
                    c.m_Done = true;
                    s_Coroutines.Remove(c);
                }
            }
        }

        static void Step(Coroutine c)
        {
            c.m_WaitFor = null;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    Debug.LogException(e);
                    more = false;
                    c.m_Stack.Clear();
                    c.m_Stack.Push(top);
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        c.m_Done = true;
                        s_Coroutines.Remove(c);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                // Only nested IEnumerators, WaitForSeconds and Coroutine yields get special
                // handling; anything else, WaitForEndOfFrame included, resumes in the next frame's
                // coroutine pass, whereas Unity resumes WaitForEndOfFrame later in the same frame,
                // after rendering.
                if (y is WaitForSeconds w)
                {
                    c.m_ResumeAt = Time.s_Time + w.m_Seconds;
                }
                else if (y is Coroutine other)
                {
                    c.m_WaitFor = other;
                }
                return;
            }
        }
    }
}
