/*
 * A dialog for editing the player's avatar and nickname, with two modes chosen by RefreshLayout
 * and stored in isChangingUsername. In tutorial mode the avatar grid is hidden and the name is
 * editable; validating uploads the display name, then the username through PVPProxyManager, then
 * the icon and name together. Outside the tutorial the name field is read-only, and validating
 * uploads only the chosen icon with an empty name. strSelectPortraitID and inputUsername carry the
 * user's picks from the click and edit handlers into the upload coroutines. A successful upload
 * saves the profile and closes the dialog through HideDialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dobble.Net;
using Dobble;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIDialogEditPlayerInfo : UIBase
{
    #region members
    
    /// <summary>
    /// Caps the validated name length in StartValidate and the length of names built by
    /// GenerateUserName.
    /// </summary>
    const int MAX_USERNAME_LENGH = 18;
    const int MIN_USERNAME_LENGH = 3;
    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the upper bound, so suffixes run from 0 to
    /// 99998, which is one to five digits with no padding.
    /// </summary>
    const int SUFFIX_RANGE = 99999;

    [SerializeField] private RectTransform _rtfBg;
    [SerializeField] private RectTransform _rtfContentBg;
    [SerializeField] private RectTransform _rtfEditUsernameRoot;
    [SerializeField] private RectTransform _rtfChooseAvatarRoot;

    [Header("LayoutOwnInfo")]
    [SerializeField] Image _imgOwnportrait;
    [SerializeField] InputField _inputFieldOwnName;
    [SerializeField] Text _txtOwnName;
    [SerializeField] Text _txtBubbleText;

    [Header("LayoutOther")]
    [SerializeField] List<GameObject> _portraitList;
    [SerializeField] Button _btnValidate;
    [SerializeField] Button _btnClose;
    [SerializeField] RectTransform _rtfReward;
    [SerializeField] Text _txtRewardNum;

    [SerializeField] private CanvasGroup _canvasGroup;

    /// <summary>
    /// The sprite name of the chosen portrait, sent to the server as the icon ID.
    /// </summary>
    private string strSelectPortraitID;

    /// <summary>
    /// Text committed when the name field last ended editing; GenerateUserName builds suggested
    /// alternatives from it.
    /// </summary>
    private string inputUsername;

    /// <summary>
    /// True selects the display-name and username path in StartValidate. RefreshLayout overwrites
    /// it with its tutorial flag on every enable.
    /// </summary>
    private bool isChangingUsername = true;
    #endregion

    public	bool	closeButtonVisible { set { _btnClose.gameObject.SetActive(value); } }
    public	string	bubbleText { set { _txtBubbleText.text = value; } }

    /// <summary>
    /// The number text is written even when the badge is hidden. OnEnable hides the badge again, so
    /// this must be called after the dialog is enabled.
    /// </summary>
    public void SetReward(bool isShow, int num)
    {
        _rtfReward.gameObject.SetActive(isShow);
        _txtRewardNum.text = num.ToString();
    }

    #region initfunc
    /// <summary>
    /// InitPlayerInfo runs before the sprite name is read, so the initial selection matches the
    /// stored icon, or the default portrait if that lookup found nothing.
    /// </summary>
    private void Start()
    {
        InitPlayerInfo();
        strSelectPortraitID = _imgOwnportrait.sprite.name;
        foreach (var go in _portraitList)
        {
            InputListener _input = InputListener.Get(go);
            _input.onPointerClick += OnClickPortrait;
        }

        _btnValidate.onClick.AddListener(OnClickValidate);
        _btnClose.onClick.AddListener(OnClickClose);

        // Turns raycasts back on, which Update turned off while the field had focus.
        _inputFieldOwnName.onEndEdit.AddListener((str) => {
            _canvasGroup.blocksRaycasts = true;
            this.inputUsername = _inputFieldOwnName.text;
            Debugger.Log("_inputFieldOwnName.onEndEdit");
        });
    }

    /// <summary>
    /// While the name field has focus, the canvas group stops blocking raycasts, so taps meant for
    /// the keyboard don't press dialog buttons. The flag check makes this run once per focus.
    /// </summary>
    private void Update()
    {
        if (_inputFieldOwnName.isFocused && _canvasGroup.blocksRaycasts == true)
        {
            _canvasGroup.blocksRaycasts = false;
            Debugger.Log("_canvasGroup.blocksRaycasts = false");
        }
    }

    /// <summary>
    /// Runs each time the dialog is shown. RefreshLayout sets the mode before the field is
    /// refilled. The close button is hidden during the tutorial, so only a successful upload closes
    /// the dialog there.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        AudioManager.Instance.PlaySFX("SFX_Button", 1);
        RefreshLayout(TutorialManager.instance.IsInTutorial);
        InitPlayerInfo();
        _btnClose.gameObject.SetActive(!TutorialManager.instance.IsInTutorial);
        _rtfReward.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Drops focus so the on-screen keyboard doesn't outlive the dialog.
        _inputFieldOwnName.DeactivateInputField();
    }

    /// <summary>
    /// Left empty, so the back or escape key is ignored by this dialog.
    /// </summary>
    protected override void OnEscape()
    {
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_EDIT_PLAYER;
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Tells listeners the icon or name may have changed, then closes whichever dialog UIManager
    /// holds on top.
    /// </summary>
    private void HideDialog()
    {
        EventDispatcher.Instance.DispatchEvent("PlayerIconOrNameChanged", 0);
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        UIManager.instance.CloseTop();
    }
    #endregion

    /// <summary>
    /// Tutorial layout uses heights 861 and 515 with an editable name. The full layout uses heights
    /// 1378 and 1044, shows the avatar grid and locks the name field.
    /// </summary>
    public void	RefreshLayout(bool isTutorial)
    {
        isChangingUsername = isTutorial;

        if (isTutorial)
        {
            _rtfBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 861);
            _rtfContentBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 515);
            _rtfChooseAvatarRoot.gameObject.SetActive(false);
            _inputFieldOwnName.interactable = true;
        }
        else
        {
            _rtfBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1378);
            _rtfContentBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1044);
            _rtfChooseAvatarRoot.gameObject.SetActive(true);
            _inputFieldOwnName.interactable = false;
        }
    }

    void InitPlayerInfo()
    {
        _imgOwnportrait.sprite = ResourceManager.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId) ?? UserPortraitManager.instance.defaultPortrait;
        _inputFieldOwnName.text = UserProfile.current.userInfo.nickname;

        // Focuses the field so editing can start at once; Update then switches off raycast
        // blocking.
        _inputFieldOwnName.ActivateInputField();
    }

    /// <summary>
    /// Opens the dialog by its registered name and casts the result. The bubble shows the localized
    /// text for the given key.
    /// </summary>
    public static void ShowNameInputWindow(string bubbletext = "LOC_FRIEND_FIND")
    {
        UIDialogEditPlayerInfo dlg = (UIDialogEditPlayerInfo)UIManager.instance.Open("UIDialogEditPlayerInfo", null);
        dlg.bubbleText = LocalizationManager.Get(bubbletext);

        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_PROFILE, AnalyticsLogger.EScreenType.DIALOG_EDIT_PLAYER, AnalyticsLogger.ENavActionType.TUTORIAL);
    }
    #region OnClickFunc
    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1);
        HideDialog();
    }

    void OnClickValidate()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok", 1);
        StartCoroutine(StartValidate());
    }

    /// <summary>
    /// Checks run in order and each failure shows a hint and stops. For example, "ab" passes the
    /// empty and over-18 checks but fails the minimum of 3.
    /// </summary>
    IEnumerator StartValidate()
    {
        if (string.IsNullOrEmpty(_inputFieldOwnName.text))
        {
            Debug.Log(string.Format("<color=red>nick name should not be null!</color>"));
            GlobalUIHint.instance.ShowTextHint(LocalizationManager.Get("LOC_INVALID_NAME"));
            yield break;
        }
        if (_inputFieldOwnName.text.Length > MAX_USERNAME_LENGH)
        {
            GlobalUIHint.instance.ShowTextHint(LocalizationManager.Get("LOC_NAME_LENGTH"));
            yield break;
        }
        if (_inputFieldOwnName.text.Length < MIN_USERNAME_LENGH)
        {
            GlobalUIHint.instance.ShowTextHint(LocalizationManager.Get("LOC_NAME_MIN_CAP"));
            yield break;
        }


        if (isChangingUsername)
        {
            yield return StartCoroutine(StartUploadDisplayName(strSelectPortraitID, _inputFieldOwnName.text));
        }
        else
        {
            // The loading overlay is shown here because StartUploadIconAndName only updates and
            // hides it.
            LoadingManager.instance.ShowLoading();
            LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
            yield return StartCoroutine(StartUploadIconAndName(strSelectPortraitID, string.Empty));
            LoadingManager.instance.HideLoading();
        }
    }

    /// <summary>
    /// The clicked object must be a Component whose GameObject has an Image. Its sprite becomes the
    /// preview, and the sprite's name becomes the icon ID.
    /// </summary>
    void OnClickPortrait(object obj, PointerEventData eventdata)
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1);
        _imgOwnportrait.sprite = (obj as Component).gameObject.GetComponent<Image>().sprite;
        strSelectPortraitID = (obj as Component).GetComponent<Image>().sprite.name;
        Debug.Log("Change Portrait to:" + (obj as Component).gameObject.GetComponent<Image>().sprite.name);
    }
    #endregion
    #region UploadName
    /// <summary>
    /// Sends the icon ID and nickname in one request. On error the dialog stays open and the local
    /// profile is untouched. On success the icon is always stored, but the nickname only when
    /// non-empty, so the icon-only path keeps the existing nickname.
    /// </summary>
    IEnumerator StartUploadIconAndName(string iconid, string name)
    {
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        UploadSimplifiedPlayerInfoParameter param = new UploadSimplifiedPlayerInfoParameter();
        param.nickname = name;
        param.iconId = iconid;
        var upResult = NetworkManager.instance.SendMessage<IUploadSimplifiedPlayerInfo, UploadSimplifiedPlayerInfoParameter, UploadSimplifiedPlayerInfoResult>(param, null, null, true);
        yield return StartCoroutine(upResult);

        LoadingManager.instance.HideLoading();
        if (upResult.hasError)
        {
            Debug.Log(string.Format("<color=red>up simplified playerinfo failed!</color>"));
            yield break;
        }
        Debug.Log(string.Format("<color=green>up simplified playerinfo success!</color>"));
        UserProfile.current.userInfo.iconId = iconid;
        if (string.IsNullOrEmpty(name) == false)
        {
            UserProfile.current.userInfo.nickname = name;
        }
        UserProfileManager.instance.Save();
        HideDialog();
    }
    /// <summary>
    /// Three stages, each able to stop the coroutine: the local NameValidator, the title
    /// display-name upload, then the username update. Only success of all three reaches
    /// StartUploadIconAndName.
    /// </summary>
    IEnumerator StartUploadDisplayName(string iconid, string name)
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        // Completed by a message box's result callback so the coroutine can wait for the player to
        // dismiss it. It is Reset before reuse in the username stage.
        AsyncHandle handle = new AsyncHandle();
        string generatedUsername = name;

        // up displayname
        UploadTitleDisplayNameParameter param = new UploadTitleDisplayNameParameter();
        param.displayName = name;

        var batchValidator = new Dobble.Validator.BatchValidator(new Dobble.Validator.Validator[]{
                new Dobble.Validator.NameValidator(name)
            });

        if (!batchValidator.Validates())
        {
            MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), LocalizationManager.Get("LOC_INVALID_NAME"), MessageBox.MessageBoxType.MBOK, LocalizationManager.Get("LOC_OK"));
            LoadingManager.instance.HideLoading();
            Debug.Log(string.Format("<color=red>up displayname failed!</color>"));
            yield break;
        }

        var c = NetworkManager.instance;
        // Returns false exactly for the six codes that the error branch below answers with its own
        // message box, and true for every other code.
        var a = new NetworkManager.CustomErrorHandler((e) =>
        {
            return e.code != ErrorCode.InvalidParams
                && e.code != ErrorCode.NameNotAvailable
                && e.code != ErrorCode.UsernameNotAvailable
                && e.code != ErrorCode.InsufficientFunds
                && e.code != ErrorCode.ProfaneDisplayName
                && e.code != ErrorCode.InvalidPartnerResponse;
        });
        var upAsync = c.SendMessage<IUploadTitleDisplayName, UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult>(
            param, null, null, true, 0, false,
            a);
        yield return StartCoroutine(upAsync);
        if (upAsync.hasError)
        {

            Debug.Log(upAsync.error.code);
            if (upAsync.error.code == ErrorCode.InvalidParams 
                || upAsync.error.code == ErrorCode.NameNotAvailable 
                || upAsync.error.code == ErrorCode.UsernameNotAvailable
                || upAsync.error.code == ErrorCode.InsufficientFunds
                || upAsync.error.code == ErrorCode.ProfaneDisplayName
                || upAsync.error.code == ErrorCode.InvalidPartnerResponse)
            {
                // A suggested alternative is built from the last edited text, not from the name
                // that was sent.
                generatedUsername = GenerateUserName(inputUsername);
                handle.Reset();
                // NameNotAvailable shows the taken-name text with the suggestion.
                // ProfaneDisplayName shows the invalid-name text. The other four codes show the
                // invalid-username text.
                string messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_SAMENAME"), generatedUsername);
                if (upAsync.error.code == ErrorCode.NameNotAvailable)
                {
                    messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_SAMENAME"), generatedUsername);
                }
                else if (upAsync.error.code == ErrorCode.ProfaneDisplayName)
                {
                    messageContent = string.Format(LocalizationManager.Get("LOC_INVALID_NAME"));
                }
                else
                {
                    messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_USERNAME_ERROR_INVALID"));
                }

                MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), messageContent, MessageBox.MessageBoxType.MBOK, LocalizationManager.Get("LOC_OK"));
                LoadingManager.instance.HideLoading();
                mb.onResult = (box, btnId) =>
                {
                    handle.data = (object)btnId;
                    handle.finished = true;
                };
                yield return StartCoroutine(handle);

                // After OK, the field is prefilled with the suggestion for a taken name, or the
                // localized default nickname plus six digits. The player must validate again.
                if (handle.data != null)
                {
                    if (upAsync.error.code == ErrorCode.NameNotAvailable)
                    {
                        _inputFieldOwnName.text = generatedUsername;
                    }
                    else
                    {
                        string nickName = LocalizationManager.Get("LOC_PLAYER_NAME_DEFAULT");
                        nickName = string.IsNullOrEmpty(nickName) ? "Player" : nickName;
                        string displayName = string.Format("{0}{1}", nickName, GenerateRandSevenNum());
                        _inputFieldOwnName.text = displayName;
                    }
                }
            }

            // Every error ends the coroutine here; codes outside the six show no message box.
            Debug.Log(string.Format("<color=red>up displayname failed!</color>" + upAsync.error.code.ToString()));
            yield break;
        }

        handle.Reset();
        var errorCode = ErrorCode.None;
        Debug.Log(string.Format("<color=green>up displayname success!</color>"));

        // change username
        MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.UpdateUsername(name, onSuccess: () =>
        {
            MonoSingleton<LoginManager>.instance.accountInfo.userName = name;
            StartCoroutine(StartUploadIconAndName(iconid, name));
        },
           onError: (e) =>
           {
               errorCode = e;
               generatedUsername = GenerateUserName(inputUsername);
               var messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_SAMENAME"), generatedUsername);
               if (e == ErrorCode.InvalidParams)
               {
                   messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_USERNAME_ERROR_INVALID"));
               }
               else if (e == ErrorCode.UsernameNotAvailable)
               {
                   messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_SAMENAME"), generatedUsername);
               }
               else if (e == ErrorCode.InvalidUsername)
               {
                   messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_USERNAME_ERROR_INVALID"));
               }
               else if (e == ErrorCode.AccountAlreadyLinked)
               {
                   messageContent = string.Format(LocalizationManager.Get("LOC_PROFILE_USERNAME_ERROR_INVALID"));
               }
               MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), messageContent, MessageBox.MessageBoxType.MBOK, LocalizationManager.Get("LOC_OK"));
               LoadingManager.instance.HideLoading();
               mb.onResult = (box, btnId) =>
               {
                   handle.data = (object)btnId;
                   handle.finished = true;
               };
           }));
        // Only onError finishes the handle, so this wait ends only after an error's message box is
        // dismissed.
        yield return StartCoroutine(handle);

        if (handle.data != null)
        {
            // UsernameNotAvailable gets the suggestion, and any other error gets the default
            // nickname plus six digits.
            if (errorCode == ErrorCode.UsernameNotAvailable)
            {
                _inputFieldOwnName.text = generatedUsername;
            }
            else
            {
                string nickName = LocalizationManager.Get("LOC_PLAYER_NAME_DEFAULT");
                nickName = string.IsNullOrEmpty(nickName) ? "Player" : nickName;
                string displayName = string.Format("{0}{1}", nickName, GenerateRandSevenNum());
                _inputFieldOwnName.text = displayName;
            }
        }

    }
    #endregion
    /// <summary>
    /// Strips up to six trailing digits, then appends a random suffix truncated so the result fits
    /// 18 characters. For example, "Alice123" becomes "Alice", the suffix "48210" keeps min(13, 5)
    /// = 5 digits, and the result is "Alice48210".
    /// </summary>
    private string GenerateUserName(string username)
    {
        username = Regex.Replace(username, @"\d{0,6}$", string.Empty);
        var suiffix = UnityEngine.Random.Range(0, SUFFIX_RANGE).ToString();
        var offsetLength = Mathf.Min(MAX_USERNAME_LENGH - username.Length, suiffix.Length);
        var realSuiffix = suiffix.Substring(0, offsetLength);
        return string.Format(username + "{0}", realSuiffix);
    }

    /// <summary>
    /// Range excludes 999999, and D6 zero-pads, so the result is always exactly six digits, for
    /// example 42 becomes "000042".
    /// </summary>
    public static string GenerateRandSevenNum(){
        var suiffix = string.Empty;
        int randomNumber = UnityEngine.Random.Range(0, 999999);
        suiffix = string.Format("{0:D6}", randomNumber);
        return suiffix;
    }
}
