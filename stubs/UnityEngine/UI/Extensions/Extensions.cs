// Stand-in for the Unity UI Extensions package (UnityEngine.UI.Extensions): text with inline icons,
// the table layout and the scroll helper.
using System;

namespace UnityEngine.UI.Extensions
{
    public class TextPic : Text
    {
        [Serializable]
        public struct IconName
        {
            public string name;
            public Sprite sprite;
        }

        public IconName[] inspectorIconList;
    }

    public class TableLayoutGroup : LayoutGroup
    {
    }

    public static class ScrollRectExtensions
    {
        public static void ScrollToTop(this ScrollRect scrollRect) { scrollRect.normalizedPosition = new Vector2(0, 1); }
    }
}
