// Stand-in for UnityEngine's immediate-mode GUI and Gizmos: nothing is drawn and no button is ever pressed (engine not available).
namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    /// <summary>
    /// Plain public fields here. Unity exposes these as properties and adds horizontal and vertical
    /// sums.
    /// </summary>
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return false; }
    }

    public class GUILayout
    {
        public static bool Button(string text) { return false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
