/*
 * Collects timestamped log messages while IsDEBUG is set and echoes them to the Unity console. It
 * also shows them in an on-screen scrolling list and appends them to log.txt in persistentDataPath
 * when the object is destroyed. Log is static and goes through the singleton instance, whose Start
 * deletes the previous log file so each run writes a new one. OnGUI draws a toggle button and,
 * when it is on, the message list, sized by a DPI-based scale that Awake stores in the nested
 * Style class.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class Debugger : MonoSingleton<Debugger> {

    public static bool IsDEBUG;
    private List<string> _messages = new List<string>();
    private Vector2 _posScroll;
    private Rect _rectLogArea;
    int _maxLines = 20;

	private string logFilePath;

    /// <summary>
    /// Does nothing unless IsDEBUG is true and the message is non-empty. Each date and time part is
    /// zero-padded, e.g. hour 7 becomes "07", and the message follows the seconds after a colon.
    /// </summary>
    public static void Log(string message)
    {
        if (IsDEBUG == false) return;
        if (string.IsNullOrEmpty(message)) return;
        Debug.Log(message);
        System.DateTime now = System.DateTime.Now;
        System.Text.StringBuilder sb = new StringBuilder();
        sb.Append(now.Year.ToString()).Append("/")
            .Append(now.Month.ToString("D2")).Append("/")
            .Append(now.Day.ToString("D2")).Append(" ")
            .Append(now.Hour.ToString("D2")).Append(":")
            .Append(now.Minute.ToString("D2")).Append(":")
            .Append(now.Second.ToString("D2")).Append(":")
            .Append(message);

		Debugger.instance.Add (sb.ToString());
    }

    static private bool showDebug = true;
    static public bool ShowDebug
    {
        get { return showDebug; }
    }
    public int _scrollbarWidth { get; private set; }

    private void Awake()
    {
        // IsDEBUG must be set before this Awake runs, because it decides whether Unity's logger
        // stays enabled.
        Debug.logger.logEnabled = Debugger.IsDEBUG;
        // Scale is relative to 160 dpi: at 320 dpi it is 2, which gives a 100 px scrollbar and a
        // 32 pt log font.
        float scale = Screen.dpi / 160.0f;
        Style.scale = scale;
        
        _posScroll.Set(0, 0);
        _rectLogArea.Set(0, 0, Screen.width, Screen.height);
        _scrollbarWidth = Mathf.RoundToInt(scale * 50);
        Log(Screen.dpi.ToString());
    }

	// Use this for initialization
	void Start () {
        if (IsDEBUG == false) return;
		logFilePath = Path.Combine(Application.persistentDataPath, "log.txt");
		if(File.Exists(logFilePath))
		{
			File.Delete(logFilePath);
		}
	}

	void OnDestroy()
	{
        if (IsDEBUG == false) return;
		// Messages stay in memory until destruction; the file is reopened in append mode with
		// UTF-8 for each line.
		if (_messages.Count > 0) 
		{
			string[] tmps = _messages.ToArray ();
			foreach (string t in tmps) 
			{
				using (StreamWriter sw = new StreamWriter(logFilePath,true,Encoding.UTF8))
				{
					sw.WriteLine(t);
				}
			}
		}
	}

    private void Add(string message)
    {
        _messages.Add(message);
    }
    private void OnGUI()
    {
        if (IsDEBUG == false) return;
        Color c = GUI.color;
        GUI.color = Color.red;
        // The toggle sits in a 100 px square at the top-right corner and is drawn even while the
        // log is hidden.
        showDebug = GUI.Toggle(new Rect(Screen.width - 100, 0, 100, 100), showDebug, "DBG", "button");
        GUI.color = c;
        if (showDebug == false) return;
        // The shared skin's scrollbar widths are widened for this scroll view and restored
        // afterwards, so other GUI code sees the original values.
        float originalScrollbarWidth = GUI.skin.verticalScrollbar.fixedWidth;
        float originalThumbWidth = GUI.skin.verticalScrollbarThumb.fixedWidth;
        GUI.skin.verticalScrollbarThumb.fixedWidth = _scrollbarWidth;
        GUI.skin.verticalScrollbar.fixedWidth = _scrollbarWidth;
        // Labels are capped at the area width minus the scrollbar and the right padding, e.g. 1080
        // - 100 - 2 = 978.
        float maxWidth = (int)(_rectLogArea.width - _scrollbarWidth - Style.styleLogLabel.padding.right);
        GUILayout.BeginArea(_rectLogArea);
        _posScroll = GUILayout.BeginScrollView(_posScroll, false, true, GUIStyle.none, GUI.skin.verticalScrollbar, GUI.skin.scrollView);

        for (int i = 0; i < _messages.Count; i++)
        {
            GUILayout.Label(_messages[i], Style.styleLogLabel, GUILayout.MaxWidth(maxWidth));
        }

        GUILayout.EndScrollView();
        GUILayout.EndArea();
        GUI.skin.verticalScrollbar.fixedWidth = originalScrollbarWidth;
        GUI.skin.verticalScrollbarThumb.fixedWidth = originalThumbWidth;
    }



    /// <summary>
    /// GUIStyles are built lazily as copies of GUI.skin, which Unity allows only inside OnGUI, so
    /// the first access must come from there; once built, a style keeps the scale it was made with.
    /// </summary>
    public static class Style
    {
        public static float scale = 1.0f;
        public static float fontscale = 1.0f;

        public static int Width(int width)
        {
            return width;
        }

        public static int Height(int height)
        {
            return height;
        }

        private static int fontSize
        {
            get
            {
                return Mathf.RoundToInt(16 * scale);
            }
        }

        static GUIStyle _styleLargeButton = null;
        public static GUIStyle sytleLargeButton
        {
            get
            {
                if (_styleLargeButton != null) return _styleLargeButton;
                _styleLargeButton = new GUIStyle(GUI.skin.button);
                return _styleLargeButton;
            }
        }

        static GUIStyle _styleLogLabel = null;
        public static GUIStyle styleLogLabel
        {
            get
            {
                if (_styleLogLabel != null) return _styleLogLabel;
                _styleLogLabel = new GUIStyle(GUI.skin.box);
                _styleLogLabel.alignment = TextAnchor.UpperLeft;
                _styleLogLabel.padding = new RectOffset(2, 2, 2, 2);
                _styleLogLabel.margin = new RectOffset(1, 1, 1, 1);
                _styleLogLabel.fontSize = fontSize;
                _styleLogLabel.wordWrap = true;
                return _styleLogLabel;
            }
        }

        public static GUIStyle _styleSmallButton;
        public static GUIStyle sytleSmallButton
        {
            get
            {
                if (_styleSmallButton != null) return _styleSmallButton;
                _styleSmallButton = new GUIStyle(GUI.skin.button);
                return _styleSmallButton;
            }
        }
    }
}
