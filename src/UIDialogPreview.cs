/*
 * Shows a full-screen preview of a character card's awakening animation. PlayPreviewAnimation
 * fills in the background, title and description. It then starts a coroutine that loads the
 * preview asset bundle, instantiates its animation prefab under this dialog and, for an unlock,
 * may shift the layout. During an unlock preview the close, back and got-it buttons stay
 * non-interactable until Update sees the animation report finished, or until loading finds no file
 * or prefab. Closing or going back notifies an optional card-info dialog, fires OnClickGotIT and
 * closes through the UI manager; OnDestroy removes the spawned object and unloads the bundle named
 * by the same id rule.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 表示卡图喚醒预览画面
/// </summary>
public class UIDialogPreview : UIBase
{
    /// <summary>
    /// How the preview was opened; only Unlock changes behaviour here, locking the buttons at the
    /// start and allowing the alternate layout for two owned characters.
    /// </summary>
    public enum PreviewOpenBy
    {
        ProfilePreviewBtn,
        ProfileFirstEquip,
        Unlock
    }

    [SerializeField]
    private Image _bg;
    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private UIControlCardTitle _cardTitle;
    [SerializeField]
    private GameObject _goPreviewAnimBG;
    [SerializeField]
    private GameObject _goDesc;
    [SerializeField]
    private Text _desc;
    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private Button _btnGotIt;
    [SerializeField]
    private GameObject _goPromotion;

    /// <summary>
    /// Invoked from both the close and back paths, and got-it shares the close handler, so it fires
    /// however the dialog is dismissed by button or escape.
    /// </summary>
    public Callback OnClickGotIT;

    /// <summary>
    /// Card-info dialog that opened this preview, if any; when set, dismissing resets its message
    /// layer and logs the return to the details screen.
    /// </summary>
    private UIDialogDobbleCardInfo _dialogDobbleCardInfo = null;
    private Animator previewAnimator;
    private Text _skillName;
    private UIControlPreviewAnim _currentPreviewAnim;
    private GameObject _currentPreviewObject;
    private DobbleCharacterProperty _currentDobbleProperty;
    private PreviewOpenBy _currentPreviewOpenBy;

    private void Awake()
    {
        _btnClose.onClick.AddListener(OnCloseClick);
        _btnBack.onClick.AddListener(OnBackClick);
        // Got-it reuses the close handler, so it also closes the card-info dialog through its own
        // OnCloseClick.
        _btnGotIt.onClick.AddListener(OnCloseClick);
    }

    private void Update()
    {
        // The animation component exposes only a finished flag, so it is polled each frame; the
        // interactable check on got-it limits the unlock to the first frame after the animation
        // ends.
        if (_currentPreviewAnim != null)
        {
            if (_currentPreviewAnim.isAnimationFihished && !_btnGotIt.interactable)
            {
                _btnClose.interactable = _btnBack.interactable = _btnGotIt.interactable = true;
            }
        }
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        // Tags the top screen for analytics after the base class has opened the dialog.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DOBBLE_PREVIEW;
    }

    protected override void OnEscape()
    {
        OnCloseClick();
    }

    /// <summary>
    /// Swaps back for got-it; in the unlock layout both are moved to the same spot.
    /// </summary>
    public void DisplayGotItBtn()
    {
        _btnBack.gameObject.SetActive(false);
        _btnGotIt.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hide the quit button while necessary.
    /// </summary>
    public void HideQuitBtn()
    {
        _btnClose.gameObject.SetActive(false);
    }

    /// <summary>
    /// Call after Open; the visible fields are filled at once while the animation loads
    /// asynchronously. The defaults give a plain profile preview with no card-info dialog.
    /// </summary>
    public void PlayPreviewAnimation(DobbleCharacterProperty currentDobbleProperty, UIDialogDobbleCardInfo cardInfo = null, PreviewOpenBy openBy = PreviewOpenBy.ProfilePreviewBtn)
    {
        _currentDobbleProperty = currentDobbleProperty;
        _dialogDobbleCardInfo = cardInfo;
        _currentPreviewOpenBy = openBy;
        if (openBy == PreviewOpenBy.Unlock)
        {
            // Buttons stay locked until Update sees the animation finish or the loader gives up,
            // so an unlock animation cannot be dismissed midway.
            _btnClose.interactable = _btnBack.interactable = _btnGotIt.interactable = false;
        }

        _bg.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(currentDobbleProperty.loadingBG);

        // The title's star count and, later, the skill name come from the skill entry at the
        // character's power-up id and current level, not from the character itself.
        DobbleSkillProperty skillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(currentDobbleProperty.powerUpID, currentDobbleProperty.level);
        _cardTitle.Init(currentDobbleProperty.name, skillProperty.dobbleStar, currentDobbleProperty.level, true);

        _desc.text = currentDobbleProperty.previewDesc;

        StartCoroutine(PlayPreviewAnimationProcess(currentDobbleProperty, skillProperty));
    }

    private IEnumerator PlayPreviewAnimationProcess(DobbleCharacterProperty currentDobbleProperty, DobbleSkillProperty skillProperty)
    {
        //Load assetBundle
        string dobbleIndex = currentDobbleProperty.id.Substring(currentDobbleProperty.id.LastIndexOf('_') + 1);
        string assetBundleName = "preview/dobblepre" + dobbleIndex;
        string filename = MonoSingleton<ResourceManager>.instance.GetResourceFileName(assetBundleName);

        // No file for the bundle means no animation; the buttons are unlocked here so an unlock
        // preview can still be closed.
        if (string.IsNullOrEmpty(filename))
        {
            _btnClose.interactable = _btnBack.interactable = _btnGotIt.interactable = true;
            yield break;
        }

        List<string> filenames = new List<string>();
        filenames.Add(filename);

        IGetResourceFileResult result = MonoSingleton<ResourceManager>.instance.BeginGetResourceFiles(filenames, null, null);
        // Waits one frame at a time until the resource manager reports the request finished;
        // EndGetResourceFiles must follow before assets are fetched from it.
        while (!result.finished)
        {
            yield return null;
        }

        MonoSingleton<ResourceManager>.instance.EndGetResourceFiles(result);

        string prefabName = "PreviewAnim" + currentDobbleProperty.id;

        // The prefab name uses the full id, unlike the bundle name, which uses only the suffix.
        GameObject goPreviewAnimGO = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(prefabName);

        if (goPreviewAnimGO != null)
        {
            // The skill name is written on the loaded prefab itself before Instantiate, so the
            // copy starts with the localized text.
            _skillName = goPreviewAnimGO.transform.FindChild("TxtSkillName").GetComponentInChildren<LocalText>();
            _skillName.text = LocalizationManager.Get(skillProperty.name);

            GameObject previewAnim = GameObject.Instantiate(goPreviewAnimGO);
            _currentPreviewObject = previewAnim;
            previewAnim.name = prefabName;
            // Assigning transform.parent keeps the world position, so the local position and scale
            // are reset explicitly afterwards.
            previewAnim.transform.parent = this.transform;
            previewAnim.transform.localPosition = new Vector3(0, 27, 0);
            previewAnim.transform.localScale = Vector3.one;
            _currentPreviewAnim = previewAnim.GetComponent<UIControlPreviewAnim>();

            if(_currentPreviewOpenBy == PreviewOpenBy.Unlock)
            {
                // With exactly two characters in the player's list, the animation and its backdrop
                // move up and the description and buttons move down to make room for the promotion
                // block.
                if (UserProfile.current.gameInfo.dobbleInfos.Count == 2)
                {
                    previewAnim.transform.localPosition = new Vector3(0, 45, 0);
                    _goPreviewAnimBG.transform.localPosition = new Vector3(0, 45, 0);
                    _goDesc.transform.localPosition = new Vector3(0, -554, 0);
                    _btnBack.transform.localPosition = new Vector3(0, -725, 0);
                    _btnGotIt.transform.localPosition = new Vector3(0, -725, 0);
                    _goPromotion.SetActive(true);
                    _goPromotion.transform.localPosition = new Vector3(0, -835, 0);
                }
            }
        }
        else
        {
            // Prefab missing: unlock the buttons as on the missing-file path.
            _btnClose.interactable = _btnBack.interactable = _btnGotIt.interactable = true;
        }
    }

    private void OnCloseClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);

        // Only when opened from a card-info dialog: reset its message layer, log the return to the
        // details screen and close that dialog as well.
        if (_dialogDobbleCardInfo != null)
        {
            _dialogDobbleCardInfo.ResetMessageLayer();
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(
                    AnalyticsLogger.EScreenType.DIALOG_DOBBLE_PREVIEW,
                    AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS,
                    AnalyticsLogger.ENavActionType.CLOSE_DIALOG,
                    AnalyticsLogger.EScreenContextType.NA,
                    AnalyticsLogger.EScreenSubScreen.NA);

            _dialogDobbleCardInfo.OnCloseClick();
        }


        // The callback runs before this dialog is closed.
        CheckIfHasCallBack();
        MonoSingleton<UIManager>.instance.Close(this);
    }

    /// <summary>
    /// Differs from close only in leaving the card-info dialog open.
    /// </summary>
    private void OnBackClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);

        if (_dialogDobbleCardInfo != null)
        {
            _dialogDobbleCardInfo.ResetMessageLayer();
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(
                    AnalyticsLogger.EScreenType.DIALOG_DOBBLE_PREVIEW,
                    AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS,
                    AnalyticsLogger.ENavActionType.CLOSE_DIALOG,
                    AnalyticsLogger.EScreenContextType.NA,
                    AnalyticsLogger.EScreenSubScreen.NA);
        }

        CheckIfHasCallBack();
        MonoSingleton<UIManager>.instance.Close(this);
    }

    private void CheckIfHasCallBack()
    {
        if (OnClickGotIT != null)
        {
            OnClickGotIT();
            Debug.Log("OnClickGotIT------------------");
        }
    }

    /// <summary>
    /// Destroys the spawned animation and unloads the bundle derived from the same id rule as the
    /// loader, followed by unloading unused assets and a GC pass; this runs whenever a property was
    /// set, even if loading never finished.
    /// </summary>
    private void OnDestroy()
    {
        _currentPreviewAnim = null;
        if (_currentPreviewObject != null)
        {
            GameObject.Destroy(_currentPreviewObject);
        }

        if (_currentDobbleProperty != null)
        {
            string dobbleIndex = _currentDobbleProperty.id.Substring(_currentDobbleProperty.id.LastIndexOf('_') + 1);
            string assetBundleName = "preview/dobblepre" + dobbleIndex;
            MonoSingleton<ResourceManager>.instance.UnloadAssetBundle(assetBundleName);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
