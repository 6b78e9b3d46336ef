// Stand-in for the Unity engine: immediate-mode GUI; labels drawn in a frame's OnGUI are kept in UnityHost.guiLabels.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = new Color(0, 0, 0);
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
            UnityHost.guiLabels.Add(text);
        }
    }
}
