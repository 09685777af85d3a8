// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI): nothing is drawn and
// nobody types or clicks here, so a text field keeps its text and a button is not pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static string TextField(Rect position, string text, int maxLength) { return text.Length > maxLength ? text.Substring(0, maxLength) : text; }
        public static bool Button(Rect position, string text) { return false; }
    }
}
