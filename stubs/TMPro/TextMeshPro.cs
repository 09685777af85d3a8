// Stand-in for TextMesh Pro (TMPro): text components that keep their text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }
}

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
        public Graphic placeholder { get; set; }
        /// <summary>
        /// Empty in this stub; TextMesh Pro moves the caret to the text's end, extending the
        /// selection when shift is true.
        /// </summary>
        public void MoveTextEnd(bool shift) { }

        internal override void BuildDefault()
        {
            base.BuildDefault();
            var label = Child(transform, "Placeholder");
            placeholder = label.GetComponent<TextMeshProUGUI>() ?? label.AddComponent<TextMeshProUGUI>();
        }
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center, Right }

    /// <summary>TextMesh Pro's text in the 3D world.</summary>
    public class TextMeshPro : Component
    {
        public string text { get; set; } = "";
        public TextAlignmentOptions alignment { get; set; }
        public float fontSize { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
