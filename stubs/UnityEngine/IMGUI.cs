// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): nothing
// is drawn and no button is ever clicked. The player loop here never sends OnGUI.
namespace UnityEngine
{
    public class GUIStyle { }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }

    public static class GUI
    {
        private static GUISkin current;
        public static GUISkin skin
        {
            get { if (current == null) current = ScriptableObject.CreateInstance<GUISkin>(); return current; }
            set { current = value; }
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text) { }
        public static void Label(string text, GUIStyle style) { }
        public static bool Button(string text) { return false; }
    }
}
