/*
 * Opens, stacks and closes UI forms, using an XML config that maps form IDs to assets, groups and
 * flags, and keeps a separate depth-sorted list of active UIBase components for Escape handling.
 * Initialize must run before any form is opened: it loads the config, finds the "UIManager"
 * GameObject and builds one root transform per group. OpenForm creates or reuses an instance under
 * its group root. Managed forms go into a linked list with the newest at the front, and Refresh
 * walks that list to pause or scene-pause everything covered by a newer form. Close removes forms
 * from these lists and runs Refresh again so the forms underneath resume.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using Lorvelin.PlayReal.UI;

public class UIManager : MonoSingleton<UIManager>
{
    private const string FORM_CONFIG_FILE = "UIFormConfig";

    /// <summary>
    /// Pairs a form with its GameObject and remembers the pause state that Refresh last applied to
    /// it.
    /// </summary>
    class UIFormInfo
    {
        private GameObject m_goForm;
        /// <summary>
        /// These flags only change inside Refresh, which compares them with the wanted state so
        /// that Pause/Resume and ScenePaused/SceneResume are sent only when the state changes, not
        /// on every refresh.
        /// </summary>
        private bool m_IsScenePaused;
        private bool m_Paused;
        private readonly IForm m_UIForm;

        public UIFormInfo(IForm uiForm, GameObject go)
        {
            if (uiForm == null)
            {
                throw new Exception("UI form is invalid.");
            }

            m_UIForm = uiForm;
            m_Paused = false;
            m_IsScenePaused = false;
            m_goForm = go;
        }

        public GameObject goForm
        {
            get { return m_goForm; }
        }

        public bool isScenePaused
        {
            get { return m_IsScenePaused; }
            set { m_IsScenePaused = value; }
        }

        public bool isPaused
        {
            get { return m_Paused; }
            set { m_Paused = value; }
        }

        public IForm UIForm
        {
            get { return m_UIForm; }
        }
    }
    /// <summary>
    /// _uiList is filled by Active/Deactive and sorted with this comparer; GetTopUI treats its last
    /// entry as the top UI.
    /// </summary>
    private UIBaseDepthComparer _uiDepthComparer;
    private List<UIBase> _uiList;

    /// <summary>
    /// No duplicate check: a UIBase added twice stays listed until Deactive has been called twice,
    /// since Remove drops only the first match.
    /// </summary>
    public void Active(UIBase ui)
    {
        this._uiList.Add(ui);
    }

    public void Deactive(UIBase ui)
    {
        this._uiList.Remove(ui);
    }

    /// <summary>
    /// Scans from the end and returns the first entry that is not null; destroyed Unity objects
    /// also compare equal to null. An empty or all-null list gives null.
    /// </summary>
    public UIBase GetTopUI()
    {
        UIBase top = null;
        
        for (int i = this._uiList.Count - 1; i >= 0; --i)
        {
            top = this._uiList[i];
            if (top != null)
            {
                break;
            }
        }

        return top;
    }

    /// <summary>
    /// Walks from the UI up to the scene root, prefixing each ancestor's name and sibling index.
    /// Example: "Btn" at index 2 under a root "Panel" at index 0 gives "[Panel-[0]/Btn-[2]".
    /// </summary>
    private string GetFullPath(UIBase ui)
    {
        string path = string.Format("{0}-[{1}]", ui.transform.name, ui.transform.GetSiblingIndex());

        for (Transform trans = ui.transform.parent; trans != null; trans = trans.parent)
        {
            path = string.Format("[{0}-[{1}]/{2}", trans.name, trans.transform.GetSiblingIndex(), path);
        }

        return path;
    }

    /// <summary>
    /// Does nothing while a level is loading or outside the scene named "MainScenes". Outside
    /// battle it re-sorts _uiList every frame, so GetTopUI stays current for the Escape key.
    /// </summary>
    private void Update()
    {
        if (Application.isLoadingLevel || Application.loadedLevelName != "MainScenes")
            return;

        bool bInTutorial = MonoSingleton<TutorialManager>.instance.IsInTutorial;
        bool bIsLoading = MonoSingleton<LoadingManager>.instance.isLoading;
        bool bInGame = (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME);
        if (!bInGame)
        {
            this.RefreshOrder();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (bInTutorial == false && bInGame == false)
            {
                UIBase top = GetTopUI();
                // While loading, Escape is still passed on if the top UI is one of the login or
                // sign-up forms listed here.
                if (bIsLoading == false || top is LoginSelectBox || top is PlayRealLoginUI || top is PlayRealSignUpUI || top is PlayRealSignUpConfirmUI)
                {
                    if (top != null)
                    {
                        // SendMessage calls OnClickEscapeRaw on every MonoBehaviour of the top
                        // UI's GameObject and by default needs at least one receiver.
                        top.SendMessage("OnClickEscapeRaw");
                    }
                }
            } 
        }
    }

    /// <summary>
    /// Clears only the tracked UIBase list; forms and their linked lists are left untouched.
    /// </summary>
    public void Reset()
    {
        this._uiList.Clear();
    }


    /// <summary>
    /// Recalculates the path only for entries whose canvas is null, then sorts; Refresh() below
    /// recalculates every entry.
    /// </summary>
    void RefreshOrder()
    {
        for (int i = 0; i < _uiList.Count; ++i)
        {
            UIBase ui = _uiList[i];
            if (ui == null)
            {
                continue;
            }

            if (ui.canvas == null)
            {
                ui.CalculatePath();
            }
        }

        this._uiList.Sort(_uiDepthComparer);
    }

    private void Refresh()
    {
        for (int i = 0; i < _uiList.Count; ++i)
        {
            UIBase ui = _uiList[i];
            if (ui == null)
            {
                continue;
            }

            ui.CalculatePath();
        }

        this._uiList.Sort(_uiDepthComparer);
    }

    private GameObject uiManager;

    public GameObject uiManagerRoot
    {
        get {

            return uiManager;
        }
    }

    private AnalyticsLogger.EScreenType _topScreenType;
    public AnalyticsLogger.EScreenType TopScreenType
    {
        get {
            return _topScreenType;
        }
        set
        {
            _topScreenType = value;
        }
    }

    /// <summary>
    /// Group of the front managed form, looked up in the config; an ID missing from the config
    /// falls back to the default DIALOG group.
    /// </summary>
    public EGroup TopGroup
    {
        get
        {
            if (m_manageFormInfos.First != null)
            {
                string id = m_manageFormInfos.First.Value.UIForm.FormID;
                return GetFormTemplateInfo(id).group;
            }

            return EGroup.NA;
        }
    }

    public string TopFormID
    {
        get
        {
            if (m_manageFormInfos.First != null)
            {
                string formID = m_manageFormInfos.First.Value.UIForm.FormID;
                return formID;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Walks from the front past DIALOG forms and returns the first other group. Example: [dialog
    /// X, MAIN Y] gives MAIN. If every form is a dialog it returns DIALOG; with no forms, NA.
    /// </summary>
    public EGroup curGroup
    {
        get
        {
            EGroup result = EGroup.NA;
            if (m_manageFormInfos.First != null)
            {
                LinkedListNode<UIFormInfo> formInfo = m_manageFormInfos.First;
                while (formInfo != null)
                {
                    LinkedListNode<UIFormInfo> preFormInfo = formInfo.Next;
                    string id = formInfo.Value.UIForm.FormID;
                    result = GetFormTemplateInfo(id).group;
                    if (result == EGroup.DIALOG)
                    {
                        formInfo = preFormInfo;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// m_allFormInfos holds every live instance, resident ones included even after Close.
    /// m_manageFormInfos holds only managed forms, newest first.
    /// </summary>
    private readonly List<UIFormInfo> m_allFormInfos;
    private readonly LinkedList<UIFormInfo> m_manageFormInfos;
    private Dictionary<EGroup, Transform> m_GroupDic;

    /// <summary>
    /// Static, so it is shared by every instance; ParseContent and Finialize both clear it.
    /// </summary>
    private static Dictionary<string, UIFormTemplateInfo> uiFormConfig = new Dictionary<string, UIFormTemplateInfo>();

    public UIManager()
    {
        m_allFormInfos = new List<UIFormInfo>();
        m_manageFormInfos = new LinkedList<UIFormInfo>();
        m_GroupDic = new Dictionary<EGroup, Transform>();

        this._uiDepthComparer = new UIBaseDepthComparer();
        this._uiList = new List<UIBase>();
    }

    /// <summary>
    /// Group roots are parented under the "UIManager" GameObject, so it must already be in the
    /// scene. Initialize creates the non-canvas groups in this order, and later siblings draw on
    /// top of earlier ones.
    /// </summary>
    public void Initialize()
    {
        LoadConfig();

        uiManager = GameObject.Find("UIManager");

        m_GroupDic.Clear();
        GetOrCreateGroupRoot(EGroup.BATTLE);
        GetOrCreateGroupRoot(EGroup.MAIN);
        GetOrCreateGroupRoot(EGroup.ARENA);
        GetOrCreateGroupRoot(EGroup.EVENT);
        GetOrCreateGroupRoot(EGroup.CHALLENGE);
        GetOrCreateGroupRoot(EGroup.GIFT);
        GetOrCreateGroupRoot(EGroup.FRIEND);
        GetOrCreateGroupRoot(EGroup.COLLECTION);
        GetOrCreateGroupRoot(EGroup.SHOP);
        GetOrCreateGroupRoot(EGroup.DECORATE);
        GetOrCreateGroupRoot(EGroup.DIALOG);
        GetOrCreateGroupRoot(EGroup.OPENBOX);
        GetOrCreateGroupRoot(EGroup.NOTIFY);
    }

    /// <summary>
    /// Does not close forms or destroy group roots. Because the config is cleared, Initialize must
    /// run again; otherwise every ID falls back to the default template.
    /// </summary>
    public void Finialize()
    {
        //字典里面存的是对象 释放这几个字典占用的内存
        m_allFormInfos.Clear();
        m_manageFormInfos.Clear();
        uiFormConfig.Clear();
        m_GroupDic.Clear();
    }

    /// <summary>
    /// Tries ResourceManager first, then Resources. If neither yields text, nothing is parsed and
    /// any previously loaded config stays as it is.
    /// </summary>
    private static void LoadConfig()
    {
        string assetName = FORM_CONFIG_FILE;
        string content = ResourceManager.instance.GetAssetDirectly<string>(assetName, true);
        if (content == null)
        {
            TextAsset t = Resources.Load<TextAsset>(assetName);
            if (t != null)
            {
                ParseContent(t.text);
            }
        }
        else
        {
            ParseContent(content);
        }
    }

    /// <summary>
    /// Expects a root element UIForm with Form children, each holding ID, AssetName, Group, IsPause
    /// and IsResident, plus an optional IsScene. Any exception is logged and stops parsing, so
    /// entries read before the bad node are kept and later ones are lost.
    /// </summary>
    private static void ParseContent(string content)
    {
        try
        {
            uiFormConfig.Clear();
            using (System.IO.StringReader reader = new System.IO.StringReader(content))
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops the parser from fetching external resources referenced by
                // the XML.
                doc.XmlResolver = null;
                doc.Load(reader);
                XmlNodeList nodeList = doc.SelectNodes("UIForm/Form");
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode node = nodeList[i];
                    UIFormTemplateInfo info = new UIFormTemplateInfo();
                    // A missing child element makes the indexer return null, so the InnerText
                    // access throws and ends the whole parse.
                    info.ID = node["ID"].InnerText;
                    info.assetName = node["AssetName"].InnerText;
                    // Enum.Parse is case-sensitive here and throws on a name that is not an EGroup
                    // member.
                    info.group = (EGroup)Enum.Parse(typeof(EGroup), node["Group"].InnerText);
                    // IsPause fills isManaged. A value TryParse cannot read sets the flag to
                    // false, overriding the default of true.
                    bool.TryParse(node["IsPause"].InnerText, out info.isManaged);
                    bool.TryParse(node["IsResident"].InnerText, out info.isResident);
                    if (node["IsScene"] != null)
                    {
                        bool.TryParse(node["IsScene"].InnerText, out info.isScene);
                    }
                    // A repeated ID overwrites the earlier entry.
                    uiFormConfig[info.ID] = info;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    /// <summary>
    /// Closes managed forms from the front until it reaches "UISceneMainMenu" and then opens the
    /// target. If that form is not in the list, every managed form is closed.
    /// </summary>
    public IForm Goto(string ID, object userData = null)
    {
        if (m_manageFormInfos.First != null)
        {
            {
                LinkedListNode<UIFormInfo> curFormInfo = m_manageFormInfos.First;
                LinkedListNode<UIFormInfo> nextFormInfo;

                while (curFormInfo != null)
                {
                    if (curFormInfo.Value.UIForm.FormID == "UISceneMainMenu")
                    {
                        break;
                    }
                    // Next is read before Close because Close can remove the node from the list,
                    // after which its Next is null.
                    nextFormInfo = curFormInfo.Next;
                    UIManager.instance.Close(curFormInfo.Value.UIForm);
                    curFormInfo = nextFormInfo;
                }
            }
        }

        return OpenForm(ID, userData);
    }

    public IForm Open(string ID, object userData = null)
    {
        return OpenForm(ID, userData);
    }

    /// <summary>
    /// Resident forms stay in m_allFormInfos so OpenForm can reuse the same instance. Pause forms
    /// leave the managed list, and Refresh then resumes whatever the closed form covered.
    /// </summary>
    public void Close(IForm uiForm, object userData = null)
    {
        if (uiForm == null)
        {
            Debug.LogError("UI form invalide");
            return;
        }

        UIFormInfo info = GetUIFormInfo(uiForm);
        if (!uiForm.isResident)
        {
            m_allFormInfos.Remove(info);
        }

        uiForm.Close();
        if (uiForm.isPauseForm)
        {
            Debug.Log(string.Format("<color=blue>Close:{0}</color>", uiForm.FormID));
            m_manageFormInfos.Remove(info);
            Refresh(m_manageFormInfos);
        }
    }

    /// <summary>
    /// Closes the newest instance with this ID. An unknown ID passes null on, which only logs an
    /// error.
    /// </summary>
    public void Close(string ID)
    {
        UIFormInfo info = UIManager.instance.GetUIFormInfo(ID);
        UIManager.instance.Close(info != null ? info.UIForm : null);
    }

    /// <summary>
    /// Closes the front-most managed form whose GameObject is active in the hierarchy, skipping
    /// hidden ones, and stops after one.
    /// </summary>
    public void CloseTop()
    {
        if ((m_manageFormInfos.First != null))
        {
            {
                LinkedListNode<UIFormInfo> curFormInfo = m_manageFormInfos.First;
                LinkedListNode<UIFormInfo> nextFormInfo;
                while (curFormInfo != null)
                {
                    nextFormInfo = curFormInfo.Next;
                    if (curFormInfo.Value.goForm.activeInHierarchy)
                    {
                        UIManager.instance.Close(curFormInfo.Value.UIForm);
                        break;
                    }

                    curFormInfo = nextFormInfo;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the newest instance with this ID; returns null if none exists.
    /// </summary>
    public T GetUIComponent<T>(string uiFormId) where T : Component
    {
        UIFormInfo info = GetUIFormInfo(uiFormId);
        if (info != null)
        {
            return info.goForm.GetComponent<T>();
        }

        return null;
    }

    public T GetUIComponentInChild<T>(string uiFormId) where T : Component
    {
        UIFormInfo info = GetUIFormInfo(uiFormId);
        if (info != null)
        {
            return info.goForm.GetComponentInChildren<T>();
        }

        return null;
    }

    /// <summary>
    /// Searches only the managed list, so forms opened without the managed flag always report
    /// false.
    /// </summary>
    public bool IsOpen(string uiFormId)
    {
        bool result = false;
        foreach (UIFormInfo formInfo in m_manageFormInfos)
        {
            if (formInfo.UIForm.FormID == uiFormId)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public event Callback OnOpenUIFormSuccess;
    public event Callback OnOpenUIFormFail;

    /// <summary>
    /// Looks up the template first; an unknown ID gets defaults (asset name equal to ID, DIALOG
    /// group, managed, not resident). Resident forms reuse an existing instance; others always
    /// create a new one. Managed opens print the stack.
    /// </summary>
    private IForm OpenForm(string id, object userData = null)
    {
        UIFormInfo info = null;
        UIFormTemplateInfo templateInfo = GetFormTemplateInfo(id);
        if (templateInfo.isResident)
        {
            info = GetUIFormInfo(id);
            if (info == null)
            {
                info = CreateUIForm(id, templateInfo.assetName, GetOrCreateGroupRoot(templateInfo.group), userData, templateInfo.isManaged, templateInfo.isResident, templateInfo.isScene);
            }
            else
            {
                // Reparenting keeps local layout, and moving to the last sibling draws the form
                // above the rest of its group.
                info.goForm.transform.SetParent(GetOrCreateGroupRoot(templateInfo.group), false);
                info.goForm.transform.SetAsLastSibling();
                // If this form is already the front managed form, it is only reopened, with no
                // reordering and no Refresh.
                if (TopFormID != id)
                {
                    if (templateInfo.isManaged)
                    {
                        // Remove does nothing when the form is not in the list, for example after
                        // an earlier Close, so the form is always re-added at the front.
                        m_manageFormInfos.Remove(info);
                        m_manageFormInfos.AddFirst(info);
                    }

                    info.UIForm.Open(userData);

                    if (templateInfo.isManaged)
                    {
                        Refresh(m_manageFormInfos);
                    }
                }
                else
                {
                    info.UIForm.Open(userData);
                }
            }
        }
        else
        {
            // A second open of a non-resident ID makes another instance; ID lookups then find the
            // newest one because they scan from the end.
            info = CreateUIForm(id, templateInfo.assetName, GetOrCreateGroupRoot(templateInfo.group), userData, templateInfo.isManaged, templateInfo.isResident, templateInfo.isScene);
        }

        if (templateInfo.isManaged)
        {
            // log
            Log();
        }

        return info.UIForm;
    }

    /// <summary>
    /// Instantiates the prefab, names it after the ID and places it last under the group root so it
    /// draws on top of its group.
    /// </summary>
    private UIFormInfo CreateUIForm(string uiFormId, string uiFormAssetName, Transform trfRoot, object userData, bool isPauseForm, bool isResident, bool isScene)
    {
        GameObject goUIForm = ResourceManager.instance.GetAsset<GameObject>(uiFormAssetName, true, true);
        if (goUIForm == null)
        {
            Debug.LogError("Can't find resource:" + uiFormAssetName);
        }
        GameObject goForm = GameObject.Instantiate(goUIForm) as GameObject;
        goForm.name = uiFormId;
        goForm.transform.SetParent(trfRoot, false);
        goForm.transform.SetAsLastSibling();

        // The form object is the UIBase on the prefab root, added if the prefab lacks one.
        IForm uiForm = goForm.GetOrAddComponent<UIBase>();
        UIFormInfo uiFormInfo = new UIFormInfo(uiForm, goForm);
        if (isPauseForm)
        {
            // Front of the list means top of the stack; Refresh relies on that order.
            m_manageFormInfos.AddFirst(uiFormInfo);
        }

        m_allFormInfos.Add(uiFormInfo);

        // Initialize sets the flags that Refresh reads (isPauseForm, isScene), so Refresh has to
        // run after it.
        uiForm.Initialize(uiFormId, userData, isPauseForm, isResident, isScene);
        uiForm.Open(userData);
        if (isPauseForm)
        {
            Refresh(m_manageFormInfos);
        }
        return uiFormInfo;
    }

    /// <summary>
    /// A missing ID gives a new default template on every call; it is never stored in uiFormConfig.
    /// </summary>
    private UIFormTemplateInfo GetFormTemplateInfo(string ID)
    {
        UIFormTemplateInfo info = null;
        if (!uiFormConfig.TryGetValue(ID, out info))
        {
            Debug.Log(string.Format("Can't find Form:{0} in config, using default asset", ID));
            info = new UIFormTemplateInfo();
            info.ID = ID;
            info.assetName = ID;
        }

        return info;
    }

    /// <summary>
    /// Scans backwards so the most recently created instance wins when several share an ID.
    /// </summary>
    private UIFormInfo GetUIFormInfo(string ID)
    {
        for (int i = m_allFormInfos.Count - 1; i >= 0; --i)
        {
            if (m_allFormInfos[i].UIForm.FormID == ID)
            {
                return m_allFormInfos[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches by reference and returns the first match, or null.
    /// </summary>
    private UIFormInfo GetUIFormInfo(IForm form)
    {
        foreach (UIFormInfo info in m_allFormInfos)
        {
            if (info.UIForm == form)
            {
                return info;
            }
        }

        return null;
    }


    /// <summary>
    /// Creates a group root on first request and caches it by group, so each group maps to a single
    /// transform until Initialize clears the cache.
    /// </summary>
    private Transform GetOrCreateGroupRoot(EGroup GroupName)
    {
        Transform trfRoot = null;

        // NA has no root of its own and shares the DIALOG root.
        if (GroupName == EGroup.NA)
            GroupName = EGroup.DIALOG;

        if (!m_GroupDic.TryGetValue(GroupName, out trfRoot))
        {
            GameObject goRoot = new GameObject("Group-" + GroupName.ToString());
            goRoot.transform.SetParent(this.uiManager.transform, false);

            // Anchors 0 to 1 with zero offsets stretch the root over its whole parent.
            RectTransform rect = goRoot.AddComponent<RectTransform>();
            rect.anchorMin = new Vector2(0, 0);
            rect.anchorMax = new Vector2(1, 1);
            rect.offsetMax = new Vector2(0, 0);
            rect.offsetMin = new Vector2(0, 0);

            // These three groups get their own canvas with sorting overridden on layer "PVE":
            // DIALOG 1000, OPENBOX 2000 and NOTIFY 3000. Notifications therefore draw above
            // open-box forms, which draw above dialogs, whatever the sibling order.
            if (GroupName == EGroup.DIALOG || GroupName == EGroup.OPENBOX || GroupName == EGroup.NOTIFY)
            {
                Canvas canvas = goRoot.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingLayerName = "PVE";
                if (GroupName == EGroup.DIALOG)
                {
                    canvas.sortingOrder = 1000;
                }
                else if (GroupName == EGroup.OPENBOX)
                {
                    canvas.sortingOrder = 2000;
                }
                else if (GroupName == EGroup.NOTIFY)
                {
                    canvas.sortingOrder = 3000;
                }
                // A nested canvas needs its own raycaster, or clicks on its forms are not
                // detected.
                goRoot.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            }
            else  
            {
            }

            m_GroupDic[GroupName] = goRoot.transform;
            trfRoot = goRoot.transform;
        }

        return trfRoot;
    }

    /// <summary>
    /// Walks from the front (top). Forms stay running until the first pause form; every form after
    /// it is paused. Among scene forms, only the first one runs and the rest are scene-paused.
    /// Example: [A pause, B, C scene, D scene] leaves A running, pauses B, C and D, and
    /// scene-pauses D only.
    /// </summary>
    private void Refresh(LinkedList<UIFormInfo> formList)
    {
        LinkedListNode<UIFormInfo> current = formList.First;
        bool pause = false;
        bool bScenePause = false;
        LinkedListNode<UIFormInfo> next;
        while (current != null)
        {
            next = current.Next;
            //处理层
            current.Value.UIForm.OnDepthChanged();

            //处理暂停
            if (pause)
            {
                // The isPaused flag guards against sending Pause twice to a form that is already
                // paused.
                if (!current.Value.isPaused)
                {
                    current.Value.isPaused = true;
                    current.Value.UIForm.Pause();
                }
            }
            else
            {
                if (current.Value.isPaused)
                {
                    current.Value.isPaused = false;
                    current.Value.UIForm.Resume();
                }
                // Forms above the first pause form, and that form itself, are resumed; everything
                // after it is paused.
                if (current.Value.UIForm.isPauseForm)
                {
                    pause = true;
                }
            }

            // 处理场景暂停
            if (current.Value.UIForm.isScene)
            {
                // Scene pausing is independent of the normal pause; non-scene forms never change
                // it.
                if (bScenePause)
                {
                    if (!current.Value.isScenePaused)
                    {
                        current.Value.isScenePaused = true;
                        current.Value.UIForm.ScenePaused();
                        Debug.Log(string.Format("<color=orange>Scene {0} covered</color>", current.Value.UIForm.FormID));
                    }
                }
                else
                {
                    if (current.Value.isScenePaused)
                    {
                        current.Value.isScenePaused = false;
                        current.Value.UIForm.SceneResume();
                        Debug.Log(string.Format("<color=orange>Scene {0} recovered</color>", current.Value.UIForm.FormID));
                    }
                    bScenePause = true;
                }
            }
            current = next;
        }
    }

    /// <summary>
    /// Walks from back to front, putting each ID in front of the text, so it prints top-first.
    /// Example: [A, B] gives "A_B_" between the marker strings.
    /// </summary>
    private void Log()
    {
        LinkedListNode<UIFormInfo> current = m_manageFormInfos.Last;
        string log = "%%%%%%%%%%%";
        string id = string.Empty;
        while (current != null)
        {
            id = current.Value.UIForm.FormID;
            log = id + "_" + log;
            current = current.Previous;
        }

        Debug.Log(string.Format("<color=orange>%%%%%%%%%%%{0}</color>", log));
    }
}
