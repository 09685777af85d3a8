// Stand-in for TextMesh Pro (TMPro): text components that keep their text.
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
        public void MoveTextEnd(bool shift) { }

        internal override void BuildDefault()
        {
            base.BuildDefault();
            var label = Child(transform, "Placeholder");
            placeholder = label.GetComponent<TextMeshProUGUI>() ?? label.AddComponent<TextMeshProUGUI>();
        }
    }
}
