/*
 * Draws an immediate-mode Unity GUI panel that shows the real PlayFab device id next to the stored
 * substitute id, and lets the user edit, validate and save the substitute. Awake works out every
 * rectangle and font size from the screen width once, then loads the stored id. OnGUI redraws the
 * panel on each GUI event and picks view or edit controls from _isEditing. The button handlers
 * flip the three state flags exposed as read-only properties. Validation failures reach the user
 * through _message, which is drawn on the Message row.
 */
using PlayFab;
using UnityEngine;

public class FakeDeviceInfoEditor : MonoBehaviour
{
    /// <summary>
    /// Builds each style lazily on first use, copying from GUI.skin and reading the font-size
    /// fields at that moment. Awake must therefore set the font sizes before the first OnGUI, and
    /// later changes to those fields do not reach styles already built.
    /// </summary>
    public static class Styles
    {
        public static int labelFontSize;
        public static int buttonFontSize = 0;
        public static int titleFontSize;

        private static GUIStyle _titleBox;
        private static GUIStyle _box;
        private static GUIStyle _text;
        public static GUIStyle _background;
        public static GUIStyle _button;

        public static GUIStyle titleBox
        {
            get
            {
                if (_titleBox == null)
                {
                    _titleBox = new GUIStyle(GUI.skin.box);
                    _titleBox.fontSize = titleFontSize;
                    _titleBox.alignment = TextAnchor.MiddleCenter;

                    Debug.Log(_titleBox.padding);
                    Debug.Log(_titleBox.fontSize);
                }
                return _titleBox;
            }
        }

        public static GUIStyle box
        {
            get
            {
                if (_box == null)
                {
                    _box = new GUIStyle(GUI.skin.box);
                    _box.fontSize = labelFontSize;
                    _box.alignment = TextAnchor.MiddleCenter;

                    Debug.Log(_box.padding);
                    Debug.Log(_box.fontSize);
                }
                return _box;
            }
        }

        public static GUIStyle text
        {
            get
            {
                if (_text == null)
                {
                        _text = new GUIStyle(GUI.skin.box);
                        _text.fontSize = labelFontSize;
                        _text.alignment = TextAnchor.MiddleLeft;

                        Debug.Log(_text.padding);
                        Debug.Log(_text.fontSize);
                }
                return _text;
            }
        }

        public static GUIStyle background
        {
            get
            {
                if (_background == null)
                {
                    _background = new GUIStyle(GUI.skin.box);
                    _background.fontSize = labelFontSize;
                    _background.alignment = TextAnchor.MiddleCenter;
                }
                return _background;
            }
        }

        public static GUIStyle button
        {
            get
            {
                if (_button == null)
                {
                    _button = new GUIStyle(GUI.skin.button);
                    _button.fontSize = buttonFontSize;
                    _button.alignment = TextAnchor.MiddleCenter;
                }
                return _button;
            }
        }
    }

    private Rect _layoutBackground;
    private Rect _layoutTitle;
    private Rect _layoutDeviceIdTitle;
    private Rect _layoutDeviceIdValue;
    private Rect _layoutFakeIdTitle;
    private Rect _layoutFakeIdValue;
    private Rect _layoutMessageTitle;
    private Rect _layoutMessageValue;
    private Rect _layoutEditBtn;
    private Rect _layoutSaveBtn;
    private Rect _layoutCancelBtn;
    private Rect _layoutGotoBtn;

    private bool _isEditing;
    private bool _operating;
    private bool _changed;

    private string _deviceId = "12312312132";
    private string _tempDeviceId = string.Empty;
    private string _message = string.Empty;

    private void Awake()
    {
        // Replaces the field initializer with PlayFab's real identifier, which the Real Id row
        // always shows.
        _deviceId = PlayFabSettings.RealUniqueIdentifier;

        // Every size scales with Screen.width. For a width of 1000, rows are 50 high, padding is
        // 5, the title and buttons are 200, and fonts are 30 for labels and 100 for buttons and
        // the title.
        var rectHeight = Mathf.RoundToInt(Screen.width * 0.05f);
        var padding = Mathf.RoundToInt(Screen.width * 0.05f * 0.1f);
        var titleHeight = Mathf.RoundToInt(Screen.width * 0.2f);

        var mainBtnHeight = Mathf.RoundToInt(Screen.width * 0.2f);

        Styles.labelFontSize = Mathf.RoundToInt(Screen.width * 0.05f * 0.6f);
        Styles.buttonFontSize = Mathf.RoundToInt(Screen.width * 0.2f * 0.5f);
        Styles.titleFontSize = Mathf.RoundToInt(Screen.width * 0.2f * 0.5f);

        var x = (float)padding;
        var y = (float)padding;
        var width = (float)Screen.width - padding * 2;
        // Sums two button rows, three label rows, the title and seven paddings. For a width of
        // 1000 that gives 400 + 150 + 200 + 35 = 785, so the Go button ends 5 above the
        // background's bottom edge.
        var height = mainBtnHeight * 2f + rectHeight * 3f + titleHeight + padding * 7f;
        _layoutBackground.Set(x, y, width, height);

        width -= padding * 2;
        x += padding;
        y += padding;
        _layoutTitle.Set(x, y, width, titleHeight);

        y += titleHeight + padding;

        // Label cells take a fifth of the inner width less one gap, and values fill the rest. For
        // an inner width of 980, labels are 195 wide, and values start at x 210 and are 780 wide.
        var titleWidth = Mathf.RoundToInt((width - padding) * 0.2f);
        var titleX = x;

        _layoutDeviceIdTitle.Set(titleX, y, titleWidth, rectHeight);
        float valueX = titleX + titleWidth + padding;
        float valueWidth = width - padding - titleWidth;
        _layoutDeviceIdValue.Set(valueX, y, valueWidth, rectHeight);

        y += rectHeight + padding;
        _layoutFakeIdTitle.Set(titleX, y, titleWidth, rectHeight);
        _layoutFakeIdValue.Set(valueX, y, valueWidth, rectHeight);

        y += rectHeight + padding;
        _layoutMessageTitle.Set(titleX, y, titleWidth, rectHeight);
        _layoutMessageValue.Set(valueX, y, valueWidth, rectHeight);

        y += rectHeight + padding;

        var btnWidth = Mathf.RoundToInt((width - padding) * 0.5f);
        valueX = titleX + btnWidth + padding;
        valueWidth = width - padding - btnWidth;

        // Edit spans the whole row, and Save and Cancel split the same row. Only one set is drawn
        // at a time, depending on _isEditing.
        _layoutEditBtn.Set(x, y, width, mainBtnHeight);
        _layoutSaveBtn.Set(titleX, y, btnWidth, mainBtnHeight);
        _layoutCancelBtn.Set(valueX, y, valueWidth, mainBtnHeight);

        y += mainBtnHeight + padding;
        _layoutGotoBtn.Set(x, y, width, mainBtnHeight);

        // Loads the stored substitute id into FakeDeviceInfo's static field so the Current row and
        // the first edit start from it.
        FakeDeviceInfo.Load();
    }

    public bool isEditing
    {
        get { return _isEditing; }
    }

    public bool operating
    {
        get { return _operating; }
    }

    public bool changed
    {
        get { return _changed; }
    }

    /// <summary>
    /// Clears all three flags whenever the component is enabled, so each showing of the panel
    /// starts in view mode.
    /// </summary>
    private void OnEnable()
    {
        _isEditing = false;
        _operating = false;
        _changed = false;
    }

    private void OnGUI()
    {
        GUI.Box(_layoutBackground, string.Empty, Styles.box);
        GUI.Box(_layoutTitle, "DeviceInfo", Styles.titleBox);

        GUI.Box(_layoutDeviceIdTitle, "Real Id:", Styles.box);
        GUI.Box(_layoutDeviceIdValue, _deviceId, Styles.box);

        GUI.Box(_layoutFakeIdTitle, "Current:", Styles.box);

        // While editing, the text field's return value is stored back into _tempDeviceId each
        // pass, which keeps the typed text between frames. Otherwise the substitute id is shown,
        // or the real id when none is stored.
        if (_isEditing)
        {
            _tempDeviceId = GUI.TextField(_layoutFakeIdValue, _tempDeviceId, Styles.text);
        }
        else if (string.IsNullOrEmpty(FakeDeviceInfo.deviceId))
        {
            GUI.Box(_layoutFakeIdValue, _deviceId, Styles.box);
        }
        else
        {
            GUI.Box(_layoutFakeIdValue, FakeDeviceInfo.deviceId, Styles.box);
        }

        GUI.Box(_layoutMessageTitle, "Message:", Styles.box);
        GUI.Box(_layoutMessageValue, _message, Styles.box);

        if (_isEditing)
        {
            if (GUI.Button(_layoutSaveBtn, "Save", Styles.button))
            {
                OnClickSave();
            }

            if (GUI.Button(_layoutCancelBtn, "Cancel", Styles.button))
            {
                OnClickCancel();
            }
        }
        else
        {
            if (GUI.Button(_layoutEditBtn, "Edit", Styles.button))
            {
                OnClickEdit();
            }
        }

        // Disables Go while editing and then restores the previous GUI.enabled value, so controls
        // drawn after this one keep their state.
        var oldenabled = GUI.enabled;
        GUI.enabled = !_isEditing;
        if (GUI.Button(_layoutGotoBtn, "Go", Styles.button))
        {
            OnClickGo();
        }
        GUI.enabled = oldenabled;
    }

    private void OnClickEdit()
    {
        _operating = true;
        _isEditing = true;
        // Starts the edit from the stored substitute id, which may be empty, rather than from the
        // real id.
        _tempDeviceId = FakeDeviceInfo.deviceId;
    }

    private void OnClickSave()
    {
        // When validation fails, the panel stays in edit mode and _message keeps the reason for
        // the user to correct.
        if (IsValid(_tempDeviceId))
        {
            var previousId = FakeDeviceInfo.deviceId;
            FakeDeviceInfo.deviceId = _tempDeviceId;

            FakeDeviceInfo.Save();

            // Sets changed only when the saved id differs from the previous one, so saving the
            // same value again leaves it as it was.
            if (previousId != FakeDeviceInfo.deviceId)
                _changed = true;

            _isEditing = false;
        }
    }

    /// <summary>
    /// Drops the typed text without saving; the next Edit reloads it from the stored id.
    /// </summary>
    private void OnClickCancel()
    {
        _isEditing = false;
        _message = string.Empty;
    }

    /// <summary>
    /// Leaves edit mode and clears operating; the changed flag is kept.
    /// </summary>
    private void OnClickGo()
    {
        _isEditing = false;
        _operating = false;
    }

    /// <summary>
    /// Checks run in order and the first failure sets _message and returns false: empty, length
    /// other than 12, leading '0', then a long.Parse attempt. For example, "012345678901" fails on
    /// the leading zero before parsing is tried.
    /// </summary>
    private bool IsValid(string deviceId)
    {
        if (string.IsNullOrEmpty(deviceId))
        {
            _message = "DeviceId is null or empty!";
            return false;
        }

        if (deviceId.Length != 12)
        {
            _message = "DeviceId length must be 12!";
            return false;
        }

        if (deviceId[0] == '0')
        {
            _message = "DeviceId can only start with number > 0!";
            return false;
        }

        try
        {
            long i = long.Parse(deviceId);
        }
        catch (System.Exception e)
        {
            Debugger.Log(e.Message);
            _message = "DeviceId can only contain numbers!";
            return false;
        }

        return true;
    }
}
