// Stand-in for Unity's engine: UnityEngine.UI components that keep their state (texts, images, buttons, toggles, sliders, scroll views, input fields, dropdowns, layout).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font = new Font("Arial");
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        // A plain measure: half the font size a character, one font size a line.
        public float preferredWidth { get { return (text ?? "").Split('\n').Max(l => l.Length) * fontSize * 0.5f; } }
        public float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize * lineSpacing; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        float m_fillAmount = 1f;
        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public bool fillClockwise = true;
        public int fillOrigin;
        public bool preserveAspect;
        public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        public bool interactable = true;
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;
        public SpriteState spriteState;
        public ColorBlock colors;
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal readonly List<Toggle> m_toggles = new List<Toggle>();
        public IEnumerable<Toggle> ActiveToggles() { return m_toggles.Where(t => t.isOn); }
        public bool AnyTogglesOn() { return m_toggles.Any(t => t.isOn); }
        public void SetAllTogglesOff() { foreach (Toggle t in m_toggles.ToArray()) t.isOn = false; }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool m_isOn;
        ToggleGroup m_group;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group
        {
            get { return m_group; }
            set
            {
                if (m_group != null) m_group.m_toggles.RemoveAll(t => ReferenceEquals(t, this));
                m_group = value;
                if (m_group != null) m_group.m_toggles.Add(this);
            }
        }
        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value) return;
                if (!value && m_group != null && !m_group.allowSwitchOff && m_group.ActiveToggles().Count() == 1) return;
                m_isOn = value;
                if (value && m_group != null)
                    foreach (Toggle t in m_group.m_toggles.ToArray()) if (t != this) t.isOn = false;
                if (graphic != null) graphic.enabled = value;
                onValueChanged.Invoke(value);
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_value;
        public RectTransform fillRect;
        public RectTransform handleRect;
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return m_value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == m_value) return;
                m_value = v;
                onValueChanged.Invoke(v);
            }
        }
        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, m_value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 m_normalizedPosition = new Vector2(0f, 1f);
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 normalizedPosition
        {
            get { return m_normalizedPosition; }
            set { if (m_normalizedPosition == value) return; m_normalizedPosition = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get { return m_normalizedPosition.x; } set { normalizedPosition = new Vector2(value, m_normalizedPosition.y); } }
        public float verticalNormalizedPosition { get { return m_normalizedPosition.y; } set { normalizedPosition = new Vector2(m_normalizedPosition.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string m_text = "";
        bool m_focused;
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public string text
        {
            get { return m_text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_text) return;
                m_text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public bool isFocused { get { return m_focused; } }
        public void ActivateInputField() { m_focused = true; }
        public void DeactivateInputField() { m_focused = false; }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        protected internal class DropdownItem : MonoBehaviour
        {
            public Text text;
            public Image image;
            public RectTransform rectTransform;
            public Toggle toggle;
        }

        int m_value;
        GameObject m_list, m_blocker;
        public RectTransform template;
        public Text captionText;
        public Image captionImage;
        public Text itemText;
        public Image itemImage;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get { return m_value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (v == m_value) return;
                m_value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_value = 0; RefreshShownValue(); }
        public void RefreshShownValue()
        {
            OptionData data = m_value < options.Count ? options[m_value] : new OptionData();
            if (captionText != null) captionText.text = data.text ?? "";
            if (captionImage != null) captionImage.sprite = data.image;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }

        // Opens the list: a copy of the template with one item per option, over a blocker.
        public void Show()
        {
            if (m_list != null || template == null) return;
            m_list = CreateDropdownList(template.gameObject);
            m_list.transform.SetParent(transform, false);
            m_list.SetActive(true);
            DropdownItem itemTemplate = m_list.GetComponentInChildren<DropdownItem>(true);
            if (itemTemplate == null) { Debug.LogError("The dropdown template is not valid: it has no item."); return; }
            itemTemplate.gameObject.SetActive(false);
            for (int i = 0; i < options.Count; i++)
            {
                DropdownItem item = CreateItem(itemTemplate);
                item.gameObject.SetActive(true);
                item.transform.SetParent(itemTemplate.transform.parent, false);
                item.gameObject.name = "Item " + i + ": " + options[i].text;
                if (item.text != null) item.text.text = options[i].text;
                if (item.image != null) item.image.sprite = options[i].image;
                if (item.toggle != null)
                {
                    item.toggle.isOn = i == m_value;
                    int index = i;
                    item.toggle.onValueChanged.AddListener(on => { if (on) { value = index; Hide(); } });
                }
            }
            Canvas canvas = GetComponentInParent<Canvas>();
            m_blocker = CreateBlocker(canvas == null ? null : canvas.rootCanvas);
        }

        public void Hide()
        {
            if (m_list != null) DestroyDropdownList(m_list);
            if (m_blocker != null) DestroyBlocker(m_blocker);
            m_list = null;
            m_blocker = null;
        }

        protected virtual GameObject CreateDropdownList(GameObject template) { return Instantiate(template); }
        protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }
        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate) { return Instantiate(itemTemplate); }
        protected virtual void DestroyItem(DropdownItem item) { }
        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            GameObject blocker = new GameObject("Blocker");
            if (rootCanvas != null) blocker.transform.SetParent(rootCanvas.transform, false);
            return blocker;
        }
        protected virtual void DestroyBlocker(GameObject blocker) { Destroy(blocker); }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
        public bool childControlWidth = true;
        public bool childControlHeight = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1f, minHeight = -1f;
        public float preferredWidth = -1f, preferredHeight = -1f;
        public float flexibleWidth = -1f, flexibleHeight = -1f;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit;
        public FitMode verticalFit;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic = true;
    }

    public class RectMask2D : UIBehaviour { }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;
    }

    public class Outline : Shadow { }

    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics = true;
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;
    }
}
