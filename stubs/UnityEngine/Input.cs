// Stand-in for the Unity engine: Input, fed by UnityHost.PressKey and UnityHost.Tap for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        internal static Vector2? s_PendingTap;
        internal static int s_PendingButton;
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static int s_Button = -1;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>A key sent by the host is down (and held) during the one frame that follows.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_Keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Button == button;
        }

        public static bool GetMouseButton(int button)
        {
            // Unlike Unity, where GetMouseButton stays true for every frame the button is held,
            // this stub gives true only in the one frame after a tap, exactly like
            // GetMouseButtonDown.
            return s_Button == button;
        }

        internal static void BeginFrame()
        {
            s_Keys.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
            if (s_PendingTap.HasValue)
            {
                mousePosition = s_PendingTap.Value;
                s_Button = s_PendingButton;
                s_Keys.Add(KeyCode.Mouse0 + s_PendingButton);
                s_PendingTap = null;
            }
        }

        internal static void EndFrame()
        {
            s_Keys.Clear();
            s_Button = -1;
        }

        internal static void Reset()
        {
            EndFrame();
            s_PendingKeys.Clear();
            s_PendingTap = null;
            mousePosition = Vector3.zero;
        }
    }
}
