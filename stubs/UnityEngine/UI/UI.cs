// Stand-in for the Unity engine's UI (UnityEngine.UI): the components keep their state and raise
// their events when code or a test sets them (set InputField.text, call button.onClick.Invoke()).
// A wired control, or one in a prefab, gets the children the editor's default control has (a
// Button its label Text), found by their names or made.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The controls only store what is set. isOn, text, value and normalizedPosition raise
    /// onValueChanged only when the stored value really changes, after any clamping, rounding or
    /// truncation. A toggle turned on switches off the other toggles registered in its group.
    /// BuildDefault gives a control the Image and the named children that a default control has,
    /// reusing a child of that name if one exists.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Image image { get { return GetComponent<Image>(); } }
        public SpriteState spriteState { get; set; }
        public Animator animator { get { return GetComponent<Animator>(); } }
        /// <summary>
        /// Does nothing here, whereas Unity makes this the EventSystem's selected object.
        /// </summary>
        public virtual void Select() { }

        internal override void BuildDefault() { if (GetComponent<Image>() == null) gameObject.AddComponent<Image>(); }

        /// <summary>The child of that name with its Text, made when there is none.</summary>
        internal Text AddLabel(string name) { return Child(transform, name).GetComponent<Text>() ?? Child(transform, name).AddComponent<Text>(); }

        internal static GameObject Child(Transform parent, string name)
        {
            var child = parent.Find(name);
            if (child != null) return child.gameObject;
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        internal override void BuildDefault() { base.BuildDefault(); AddLabel("Text"); }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup group_;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }

        public ToggleGroup group
        {
            get { return group_; }
            set { if (group_ != null) group_.toggles.Remove(this); group_ = value; if (value != null) value.toggles.Add(this); }
        }

        // As in Unity, an enabled toggle is a member of its group (a copy made by Instantiate too).
        void OnEnable() { if (group_ != null && !group_.toggles.Contains(this)) group_.toggles.Add(this); }
        void OnDisable() { if (group_ != null) group_.toggles.Remove(this); }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                // Turning a toggle off always succeeds here, whereas Unity keeps an active group's
                // last toggle on unless the group allows switching off.
                if (on && group_ != null) foreach (var t in group_.toggles.Where(t => t != this).ToList()) t.isOn = false;
                onValueChanged.Invoke(on);
            }
        }

        internal override void BuildDefault()
        {
            base.BuildDefault();
            var check = Child(transform, "Checkmark");
            graphic = check.GetComponent<Image>() ?? check.AddComponent<Image>();
            AddLabel("Label");
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
        public void SetAllTogglesOff() { foreach (var t in toggles.ToList()) t.isOn = false; }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public class OnChangeEvent : UnityEvent<string> { }
        string value = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public ContentType contentType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public int characterLimit { get; set; }
        public Graphic placeholder { get; set; }

        public string text
        {
            get { return value; }
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (this.value == v) return;
                this.value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Does nothing here, whereas Unity moves the caret to the end of the text.
        /// </summary>
        public void MoveTextEnd(bool shift) { }

        internal override void BuildDefault()
        {
            base.BuildDefault();
            placeholder = AddLabel("Placeholder");
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float value_;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue leaves value as it is here, whereas Unity clamps the value
        /// into the new range.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }

        public float value
        {
            get { return value_; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == value_) return;
                value_ = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        int value_;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();

        public int value
        {
            get { return value_; }
            set
            {
                var v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == value_) return;
                value_ = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions() { options.Clear(); value_ = 0; }
        public void AddOptions(List<string> texts) { options.AddRange(texts.Select(t => new OptionData(t))); }
        public void AddOptions(List<OptionData> data) { options.AddRange(data); }
    }

    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 normalized = new Vector2(0, 1);
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }
        public bool vertical { get; set; } = true;
        public bool horizontal { get; set; } = true;
        public Vector2 velocity { get; set; }
        public Vector2 normalizedPosition { get { return normalized; } set { if (normalized == value) return; normalized = value; onValueChanged.Invoke(value); } }
        public float verticalNormalizedPosition { get { return normalized.y; } set { normalizedPosition = new Vector2(normalized.x, value); } }
        public float horizontalNormalizedPosition { get { return normalized.x; } set { normalizedPosition = new Vector2(value, normalized.y); } }
        /// <summary>
        /// Does nothing here, whereas Unity scrolls the content by the event's scroll delta.
        /// </summary>
        public virtual void OnScroll(PointerEventData data) { }

        internal override void BuildDefault()
        {
            content = Selectable.Child(transform, "Content").AddComponent<RectTransform>();
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1;
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }
    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public class Outline : UIBehaviour { public Color effectColor { get; set; } public Vector2 effectDistance { get; set; } }
}

namespace UnityEngine
{

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
