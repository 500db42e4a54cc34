// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUIUtility, TextEditor) and ColorUtility.
// No OnGUI pass is drawn here: GUI calls draw nothing and GUI.Button is never pressed. The copy
// buffer is kept in memory. Unity is not on this machine.
namespace UnityEngine
{
    public static class GUI
    {
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) => false;
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class GUIUtility
    {
        /// <summary>The system clipboard: kept here; the host prints what is copied.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        public string text = "";
        public void OnFocus() { }
        public void SelectAll() { }
        public void Copy() { GUIUtility.systemCopyBuffer = text; }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
        }
    }
}
