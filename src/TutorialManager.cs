using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Leads the player through the tutorials of TutorialConfig. On the main menu, an unfinished tutorial resumes at its
// saved step, else the first unfinished tutorial without a trigger starts; one with a trigger starts when its trigger
// fires. A step calls its TutorialActions by name, then waits for its trigger, its TutorialConditions flag, or nothing.
// Its overlay (mask, dialogue, arrow, hand, skip button) is what the actions draw.
public class TutorialManager : MonoSingleton<TutorialManager>
{
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private RectTransform _mask;
    [SerializeField] private RectTransform _circleMask;
    [SerializeField] private Image _imgForeground;
    [SerializeField] private Text _txtContent;
    [SerializeField] private GameObject _contentOutline;
    [SerializeField] private Transform _arrow;
    [SerializeField] private Transform _hand;
    [SerializeField] private Button _btnSkipTutorial;

    public TutorialProgressBar tutorialProgressBar;
    public ParticleSystem tutorialGo;

    public TutorialInfo currentTutorial;
    public bool isFadeFinished = true;
    public bool intendToGotoNextStep { get; set; }

    private bool _isInTutorial;
    private bool _isStopped;
    private int _stepIndex;
    private int _stepCount;
    private Coroutine _showMaskRoutine;

    public bool IsInTutorial
    {
        get { return _isInTutorial; }
    }

    public GameObject SkipTutorialLinkButton
    {
        get { return _btnSkipTutorial.gameObject; }
    }

    void Awake()
    {
        _btnSkipTutorial.onClick.AddListener(TutorialActions.SkipTutorial);
        HideOverlay();
    }

    void Update()
    {
        if (!_isInTutorial)
        {
            TryStartTutorial();
            return;
        }
        TutorialStepInfo step = currentTutorial.steps[_stepIndex];
        if (intendToGotoNextStep)
        {
            intendToGotoNextStep = false;
            SkipCurrentStep();
        }
        else if (step.condition != null && IsConditionMet(step.condition))
        {
            SkipCurrentStep();
        }
    }

    private void TryStartTutorial()
    {
        if (_isStopped || UserProfile.current == null || Application.loadedLevelName != "MainScenes"
            || MonoSingleton<UIManager>.instance.TopFormID != "UISceneMainMenu")
        {
            return;
        }
        TutorialInfo tutorial;
        int resumeId = TutorialProgressRecorder.inProgressTutorialId;
        if (TutorialConfig.sTutorialDict.TryGetValue(resumeId, out tutorial) && !TutorialProgressRecorder.IsTutorialCompleted(resumeId))
        {
            StartTutorial(tutorial, Mathf.Max(0, TutorialProgressRecorder.inProgressStepId));
            return;
        }
        foreach (TutorialInfo info in TutorialConfig.sTutorialDict.Values)
        {
            if (info.trigger == null && !TutorialProgressRecorder.IsTutorialCompleted(info.tutorialId))
            {
                StartTutorial(info, 0);
                return;
            }
        }
    }

    // A trigger fired: the current step waiting on it goes on, or, out of a tutorial, the tutorial it starts begins.
    public void OnTrigger(Type trigger, object data = null)
    {
        string dataText = data == null ? null : data.ToString();
        if (_isInTutorial)
        {
            TutorialStepInfo step = currentTutorial.steps[_stepIndex];
            if (IsTriggerMatched(step.trigger, step.triggerData, trigger, dataText))
            {
                SkipCurrentStep();
            }
            return;
        }
        if (_isStopped)
        {
            return;
        }
        foreach (TutorialInfo info in TutorialConfig.sTutorialDict.Values)
        {
            if (IsTriggerMatched(info.trigger, info.triggerData, trigger, dataText) && !TutorialProgressRecorder.IsTutorialCompleted(info.tutorialId))
            {
                StartTutorial(info, 0);
                return;
            }
        }
    }

    private static bool IsTriggerMatched(string name, string expectedData, Type trigger, string data)
    {
        return name == trigger.Name && (expectedData == null || string.Equals(expectedData, data, StringComparison.OrdinalIgnoreCase));
    }

    private static bool IsConditionMet(string condition)
    {
        FieldInfo field = typeof(TutorialConditions).GetField(condition, BindingFlags.Public | BindingFlags.Static);
        if (field != null)
        {
            return (bool)field.GetValue(null);
        }
        return (bool)typeof(TutorialConditions).GetMethod(condition, BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
    }

    private void StartTutorial(TutorialInfo tutorial, int stepIndex)
    {
        Debugger.Log("TutorialManager: start tutorial " + tutorial.tutorialId + " at step " + stepIndex);
        currentTutorial = tutorial;
        _isInTutorial = true;
        RunStep(stepIndex);
    }

    private void RunStep(int stepIndex)
    {
        if (stepIndex >= currentTutorial.steps.Count)
        {
            TutorialProgressRecorder.UpdateInProgressTutorial(-1, -1);
            ReSetTutorialState();
            return;
        }
        _stepIndex = stepIndex;
        int stepCount = ++_stepCount;
        TutorialStepInfo step = currentTutorial.steps[stepIndex];
        foreach (TutorialActionInfo action in step.actions)
        {
            MethodInfo method = typeof(TutorialActions).GetMethod(action.name, BindingFlags.Public | BindingFlags.Static);
            method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[] { action.parameters });
            if (!_isInTutorial || stepCount != _stepCount)
            {
                return;
            }
        }
        if (step.trigger == null && step.condition == null)
        {
            RunStep(stepIndex + 1);
        }
    }

    public void SkipCurrentStep()
    {
        if (_isInTutorial)
        {
            RunStep(_stepIndex + 1);
        }
    }

    public void SkipToStep(int stepIndex)
    {
        if (_isInTutorial)
        {
            RunStep(stepIndex);
        }
    }

    public void SaveCurrentProgress()
    {
        TutorialProgressRecorder.UpdateInProgressTutorial(currentTutorial.tutorialId, _stepIndex);
    }

    // Ends the current tutorial; with canStartOthers false no other tutorial starts by itself any more.
    public void StopTutorial(bool canStartOthers)
    {
        ReSetTutorialState();
        _isStopped = !canStartOthers;
    }

    public void ReSetTutorialState()
    {
        _isInTutorial = false;
        currentTutorial = null;
        intendToGotoNextStep = false;
        ++_stepCount;
        HideOverlay();
    }

    private void HideOverlay()
    {
        HideMask();
        HideArrow();
        HideHand();
        SetForeground(string.Empty);
        SetContent(string.Empty);
        _btnSkipTutorial.gameObject.SetActive(false);
    }

    public void SetupMask(float x, float y, float width, float height, float delay, string flag)
    {
        _circleMask.gameObject.SetActive(false);
        PlaceMask(_mask, x, y, width, height, delay, flag);
    }

    public void SetupCircleMask(float x, float y, float width, float height, float delay, string flag)
    {
        _mask.gameObject.SetActive(false);
        PlaceMask(_circleMask, x, y, width, height, delay, flag);
    }

    private void PlaceMask(RectTransform mask, float x, float y, float width, float height, float delay, string flag)
    {
        mask.anchoredPosition = new Vector2(x, y);
        mask.sizeDelta = new Vector2(width, height);
        if (bool.Parse(flag))
        {
            _showMaskRoutine = StartCoroutine(DelayedShowMask(mask, delay));
        }
    }

    private IEnumerator DelayedShowMask(RectTransform mask, float delay)
    {
        yield return new WaitForSeconds(delay);
        mask.gameObject.SetActive(true);
        ShowMask();
    }

    public void ShowMask()
    {
        _canvasGroup.gameObject.SetActive(true);
        isFadeFinished = false;
        _canvasGroup.alpha = 0f;
        LeanTween.alphaCanvas(_canvasGroup, 1f, 0.3f).setOnComplete(() => isFadeFinished = true);
    }

    public void HideMask()
    {
        if (_showMaskRoutine != null)
        {
            StopCoroutine(_showMaskRoutine);
            _showMaskRoutine = null;
        }
        _canvasGroup.gameObject.SetActive(false);
        _mask.gameObject.SetActive(false);
        _circleMask.gameObject.SetActive(false);
        isFadeFinished = true;
    }

    public void SetForeground(string sprite)
    {
        _imgForeground.gameObject.SetActive(!string.IsNullOrEmpty(sprite));
        if (!string.IsNullOrEmpty(sprite))
        {
            _imgForeground.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(sprite);
        }
    }

    public void SetForegroundRect(Vector4 rect)
    {
        _imgForeground.rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
        _imgForeground.rectTransform.sizeDelta = new Vector2(rect.z, rect.w);
    }

    public void SetContent(string content)
    {
        _txtContent.text = content;
        _txtContent.gameObject.SetActive(!string.IsNullOrEmpty(content));
    }

    public void SetContentRect(Vector4 rect)
    {
        _txtContent.rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
        _txtContent.rectTransform.sizeDelta = new Vector2(rect.z, rect.w);
    }

    public void SetContentOutline(bool isOutline)
    {
        _contentOutline.SetActive(isOutline);
    }

    // direction: 1 left, 2 right, 3 up, 4 down (a fraction turns it part way).
    public void ShowArrow(Vector3 position, float direction)
    {
        _arrow.position = position;
        _arrow.localEulerAngles = new Vector3(0f, 0f, direction * 90f);
        _arrow.gameObject.SetActive(true);
    }

    public void HideArrow()
    {
        _arrow.gameObject.SetActive(false);
    }

    public void ShowHand(Vector3 position, bool clickable)
    {
        _hand.position = position;
        _hand.gameObject.SetActive(true);
    }

    public void HideHand()
    {
        _hand.gameObject.SetActive(false);
    }

    public void ShowPVPLoading(string rivalName, string rivalDobbleID, string playerName, string playerID)
    {
        UILayoutPVPLoading loading = (UILayoutPVPLoading)MonoSingleton<UIManager>.instance.Open("UILayoutPVPLoading", null);
        loading.InitRival(rivalName, rivalDobbleID);
        loading.InitPlayer(playerName, playerID);
    }

    public UIDialogDownloadProgress ShowAssetsBundleLoading()
    {
        return (UIDialogDownloadProgress)MonoSingleton<UIManager>.instance.Open("UIDialogDownloadProgress", null);
    }
}
