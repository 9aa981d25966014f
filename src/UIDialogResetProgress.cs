/*
 * Drives the settings dialog. Start wires every button once and fills the player ID, server ID,
 * version and volume labels. Each OnEnable pulls missed social rewards and refreshes the
 * linked-account labels and reward badges. The Facebook and PlayReal buttons either link or unlink
 * through the LinkAccountManager singleton, registering callbacks that clear themselves and
 * refresh the labels when a result or error comes back. Reset progress runs a server reset request
 * in a coroutine behind a loading screen, and on success wipes local profile data and loads the
 * login scene. The other buttons open Helpshift, the terms and credits dialogs, or external social
 * pages, and most of them log an analytics screen event.
 */
using System.Collections;
using System.Collections.Generic;

using Dobble;
using Dobble.Logs;
using Dobble.Net;
using Dobble.WelviNor;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings screen managed by UIManager; it closes itself through UIManager.Close rather than by
/// disabling its own GameObject.
/// </summary>
public class UIDialogResetProgress : UIBase
{
    /// <summary> 닫기 버튼 </summary>
    [SerializeField] Button _cancelBtn;

    /// <summary> 게임진행 초기화 버튼 </summary>
    [SerializeField] Button _cleanBtn;

    /// <summary> 로그 업로드 버튼 </summary>
    [SerializeField] Button _uploadLogs;

    /// <summary> 로그아웃 버튼 </summary>
    [SerializeField] Button _btnLogout;

    /// <summary> 크래딧  버튼 </summary>
    [SerializeField] Button _btnCredits;

    [SerializeField] Text _txtChannel;

    /// <summary> 관리자 계정 텍스트 </summary>
    [SerializeField] Text _txtInternal;

    /// <summary> 관리자 계정 버튼 </summary>
    [SerializeField] Button _btnInternal;

    /// <summary> 소셜 계정 텍스트 </summary>
    [SerializeField] Text _txtPlayReal;

    /// <summary> 링크 버튼 </summary>
    [SerializeField] Button _btnPlayReal;

    /// <summary> 소셜 계정 텍스트 </summary>
    [SerializeField] Text _txtFacebook;

    /// <summary> 링크 버튼 </summary>
    [SerializeField] Button _btnFacebook;

    /// <summary> 문의하기 버튼 </summary>
    [SerializeField] Button _contactUs;
    /// <summary>
    /// Serialized defaults; a value saved in the scene or prefab replaces these initializers when
    /// the object loads.
    /// </summary>
    [SerializeField] Vector3 pos_Contactus_l = new Vector3(-220, -1070, 0);
    [SerializeField] Vector3 pos_Contactus_m = new Vector3(0, -1070, 0);

    /// <summary> 도움말 & FAQ 버튼 </summary>
    [SerializeField] Button _helpFAQ;

    /// <summary> 작용약관 버튼 </summary>
    [SerializeField] Button _btnTermsOfUse;

    /// <summary> 개인정보취급방침 버튼 </summary>
    [SerializeField] Button _btnPrivacyPolicy;

    /// <summary> BGM 볼륨 토글 </summary>
    [SerializeField] Button _tglBGMVolume;

    /// <summary> SFX 볼륨 토글 </summary>
    [SerializeField] Button _tglSFXVolume;

    /// <summary> PlayFabID </summary>
    [SerializeField] Text _playFabId;
    [SerializeField] Text _playFabTitleId;

    [SerializeField] Text _version;

    [SerializeField] GameObject _goPlayRealReward;
    [SerializeField] Text _txtPlayRealRewardAmount;

    [SerializeField] GameObject _goFacebookReward;
    [SerializeField] Text _txtFacebookRewardAmount;

    [SerializeField] Button _btnSocalFacebook;
    [SerializeField] Button _btnSocalTwitter;
    [SerializeField] Button _btnSocalInstagram;
    [SerializeField] Button _btnSocalYoutube;

    /// <summary>
    /// Reassigned from HelpshiftSdk.getInstance on every contact or FAQ click, so it holds the last
    /// instance fetched rather than one cached at startup.
    /// </summary>
    private Helpshift.HelpshiftSdk _support;

    /// <summary>
    /// Listeners are added in Start, which Unity runs once per object, so reopening the dialog
    /// through OnEnable does not register duplicate handlers.
    /// </summary>
    void Start ()
    {
        _cancelBtn.onClick.AddListener( OnClickCancelBtn );
        _cleanBtn.onClick.AddListener( OnClickCleanProgressBtn );
        _uploadLogs.onClick.AddListener( OnClickUploadLogsBtn );
        _btnLogout.onClick.AddListener( OnClickLogout );
        _btnCredits.onClick.AddListener( OnClickCredits );

        _btnInternal.onClick.AddListener( OnClickInternal );
        _btnPlayReal.onClick.AddListener( OnClickPlayReal );
        _btnFacebook.onClick.AddListener( OnClickFacebook );

        _contactUs.onClick.AddListener( OnClickContactUs );
        _helpFAQ.onClick.AddListener( OnClickHelpFAQ );

        _btnTermsOfUse.onClick.AddListener( OnClickTermsOfUse );
        _btnPrivacyPolicy.onClick.AddListener( OnClickPrivacyPolicy );

        _tglBGMVolume.onClick.AddListener( OnToggleBGMVolume );
        _tglSFXVolume.onClick.AddListener( OnToggleSFXVolume );

        _btnSocalFacebook.onClick.AddListener( OnClickSocialFacebook );
        _btnSocalTwitter.onClick.AddListener( OnClickSocialTwitter );
        _btnSocalInstagram.onClick.AddListener( OnClickSocialInstagram );
        _btnSocalYoutube.onClick.AddListener( OnClickSocialYoutube );

        // The localized string supplies the layout, with its {0} placeholder filled by the account
        // id; UserProfile.current must be non-null here.
        _playFabId.text = string.Format( LocalizationManager.Get( "LOC_SETTINGS_PlayfabID" ), UserProfile.current.account.id );
        _playFabTitleId.text = "TitleID: " + NetAPI.gameApiClient.serverId;
        _version.text = "V" + Application.version;
        // Brings the toggle sprites and labels in line with the AudioManager volumes before the
        // user touches them.
        UpdateVolumeToggles();
    }

    /// <summary>
    /// Runs on every show, and on the first show Unity calls it before Start, so account and reward
    /// info are already filled when Start sets the remaining labels.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        // The handler is set before GetMissedSocialRewards so that a completion reported during or
        // after that call reaches this dialog.
        MonoSingleton<LinkAccountManager>.instance.onGetSocialRewardFinish = OnGetSocialRewardFinish;
        MonoSingleton<LinkAccountManager>.instance.GetMissedSocialRewards();
        // Shows the current badge state at once; OnGetSocialRewardFinish refreshes it again after
        // the reward request finishes.
        RefreshSocialRewardInfo();
        RefreshAccountInfo();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// The back or escape key behaves exactly like the close button, including its analytics log
    /// and sound.
    /// </summary>
    protected override void OnEscape()
    {
        OnClickCancelBtn();
    }

    void Update ()
    {

    }

    /// <summary>
    /// The code treats -80 as muted and anything above it as on: a volume of 0 shows the pressed
    /// sprite and the ON label, while exactly -80 fails the check and shows the disabled sprite and
    /// OFF.
    /// </summary>
    void UpdateVolumeToggles()
    {
        if( AudioManager.Instance.BGMVolume > -80f )
        {
            (_tglBGMVolume.targetGraphic as Image).sprite = _tglBGMVolume.spriteState.pressedSprite;
            _tglBGMVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_ON" );
        }
        else
        {
            (_tglBGMVolume.targetGraphic as Image).sprite = _tglBGMVolume.spriteState.disabledSprite;
            _tglBGMVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_OFF" );
        }

        if( AudioManager.Instance.SFXVolume > -80f )
        {
            (_tglSFXVolume.targetGraphic as Image).sprite = _tglSFXVolume.spriteState.pressedSprite;
            _tglSFXVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_ON" );
        }
        else
        {
            (_tglSFXVolume.targetGraphic as Image).sprite = _tglSFXVolume.spriteState.disabledSprite;
            _tglSFXVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_OFF" );
        }
    }

    #region Logout

    /// <summary>
    /// Order: the top screen type is switched back to the main menu, the close action is logged,
    /// the back sound plays, and the dialog is closed last.
    /// </summary>
    void OnClickCancelBtn()
    {
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen( AnalyticsLogger.ENavActionType.CLICK_CLOSE );
        AudioManager.Instance.PlaySFX( "SFX_Back" );
        MonoSingleton<UIManager>.instance.Close( this );
    }

    /// <summary>
    /// When offline, only the offline check coroutine runs and the reset request is never sent.
    /// </summary>
    void OnClickCleanProgressBtn()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        if( MonoSingleton<NetworkManager>.instance.offline )
        {
            StartCoroutine( MonoSingleton<NetworkManager>.instance.OfflineCheck() );
            return;
        }

        StartCoroutine( ResetPlayerProfileProcess() );
    }

    /// <summary>
    /// Coroutine that waits for the server reset before touching local data, so a failed request
    /// leaves the local profile intact and only hides the loading screen and closes the dialog.
    /// </summary>
    IEnumerator ResetPlayerProfileProcess()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress( "Reset profile" );

        var param = new ResetProfileParameter();
        // Only the current player's id is sent, so the reset covers just this account.
        param.playerIds.Add( UserProfile.current.account.id );

        var result = MonoSingleton<NetworkManager>.instance.SendMessage<IResetProfileAPI, ResetProfileParameter, ResetProfileResult>( param );

        // The request object is itself run as a coroutine; its hasError flag is meaningful only
        // after this yield completes.
        yield return StartCoroutine( result );

        if( result.hasError )
        {
            Debugger.Log( "<color=red>reset profile failed!</color>" );

            MonoSingleton<LoadingManager>.instance.HideLoading();

            MonoSingleton<UIManager>.instance.Close( this );

            yield break;
        }

        Debugger.Log( "<color=green>reset profile success.</color>" );
        // Local wipe happens only after server success; the loading hide and dialog close below
        // still run after this call returns.
        ResetLocalPlayerProfile();

        MonoSingleton<LoadingManager>.instance.HideLoading();

        MonoSingleton<UIManager>.instance.Close( this );
    }

    /// <summary>
    /// Order matters: tutorial progress, login record and saved profile are deleted, then the
    /// in-memory profile is dropped before logout and the login scene load. After this,
    /// UserProfile.current is null, so handlers here that read account.id must not run.
    /// </summary>
    private void ResetLocalPlayerProfile()
    {
        TutorialProgressRecorder.ClearProgress();
        LoginRecordManager.instance.Delete();
        UserProfileManager.instance.Delete();
        UserProfile.current = null;
        MonoSingleton<LoginManager>.instance.Logout();
        Application.LoadLevel( "LoginScene" );
    }


    /// <summary>
    /// Hands log upload to LogManager and closes the dialog straight away without waiting for any
    /// upload result.
    /// </summary>
    void OnClickUploadLogsBtn()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );
        LogManager.Instance.OnUploadLogButton();
        MonoSingleton<UIManager>.instance.Close( this );
    }

    void OnClickLogout()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        OnLogout();
    }

    /// <summary>
    /// Signs out of both the PlayReal and Facebook SDKs, shows the loading screen, resets resources
    /// and logs out, then loads the login scene asynchronously. Unlike the reset path, the saved
    /// profile and login record are not deleted.
    /// </summary>
    void OnLogout()
    {
        MonoSingleton<PlayRealSDK>.instance.Logout();
        Facebook.Unity.FB.LogOut();
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<ResourceManager>.instance.Reset();
        MonoSingleton<LoginManager>.instance.Logout();

        Application.LoadLevelAsync( "LoginScene" );
    }

    /// <summary>
    /// Only plays the click sound and writes a debug log.
    /// </summary>
    void OnClickInternal()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );
        Debugger.Log( "OnClickInternal" );
    }

    /// <summary>
    /// Unlinks only when a Facebook id is stored and the SDK session is active. If an id is stored
    /// but FB.IsLoggedIn is false, it takes the link path, matching the reconnect label that
    /// RefreshAccountInfo shows for that state. Callbacks are set before each call, and the
    /// analytics source is set only when linking.
    /// </summary>
    void OnClickFacebook()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        if( MonoSingleton<NetworkManager>.instance.offline )
        {
            StartCoroutine( MonoSingleton<NetworkManager>.instance.OfflineCheck() );
            return;
        }

        Debugger.Log( "OnClickFacebook" );

        if( !string.IsNullOrEmpty( LinkedAccountInfo.facebookId ) && Facebook.Unity.FB.IsLoggedIn )
        {
            MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = OnLinkFacebookResult;
            MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = OnLinkFacebookError;
            MonoSingleton<LinkAccountManager>.instance.UnlinkFacebookAccount();
            return;
        }

        MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = OnLinkFacebookResult;
        MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = OnLinkFacebookError;
        MonoSingleton<LinkAccountManager>.instance.from = AnalyticsLogger.ESocialNetworkConnectFrom.SETTINGS_SCREEN;
        MonoSingleton<LinkAccountManager>.instance.LinkFacebookAccount();
    }

    /// <summary>
    /// Same decision as the Facebook handler: unlink needs both a stored PlayReal id and an active
    /// SDK login; with an id but no login it relinks, matching the reconnect label.
    /// </summary>
    void OnClickPlayReal()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        if( MonoSingleton<NetworkManager>.instance.offline )
        {
            StartCoroutine( MonoSingleton<NetworkManager>.instance.OfflineCheck() );
            return;
        }

        Debugger.Log( "OnClickPlayReal" );

        if( !string.IsNullOrEmpty( LinkedAccountInfo.playrealId ) && MonoSingleton<PlayRealSDK>.instance.isLogedIn )
        {
            MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkResult = OnLinkPlayRealResult;
            MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkError = OnLinkPlayRealError;
            MonoSingleton<LinkAccountManager>.instance.UnlinkPlayRealAccount();
            return;
        }

        MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkResult = OnLinkPlayRealResult;
        MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkError = OnLinkPlayRealError;
        MonoSingleton<LinkAccountManager>.instance.from = AnalyticsLogger.ESocialNetworkConnectFrom.SETTINGS_SCREEN;
        MonoSingleton<LinkAccountManager>.instance.LinkPlayRealAccount();
    }

    /// <summary>
    /// Sets the Helpshift user identifier to the account id before opening the conversation, so the
    /// support thread is tied to this player.
    /// </summary>
    void OnClickContactUs()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        Debugger.Log( "Show Conversation clicked !!" );

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.SETTING,
            AnalyticsLogger.EScreenType.HELPSHIFT_FEEDBACK,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON,
            AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA
            );

        _support = Helpshift.HelpshiftSdk.getInstance();
        _support.setUserIdentifier( UserProfile.current.account.id );

        _support.showConversation();
    }

    /// <summary>
    /// Same Helpshift setup as contact, but opens the FAQ view and logs the FAQ screen instead.
    /// </summary>
    void OnClickHelpFAQ()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        Debugger.Log( "Show FAQs clicked !!" );

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.SETTING,
            AnalyticsLogger.EScreenType.SETTING_FAQ,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON,
            AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA
            );

        _support = Helpshift.HelpshiftSdk.getInstance();
        _support.setUserIdentifier( UserProfile.current.account.id );

        _support.showFAQs();
    }

    /// <summary>
    /// Opens the shared terms dialog and selects its content by key; the `as` cast gives null if
    /// the opened dialog is another type, so SetupContent relies on "UIDialogTerms" resolving to
    /// UIDialogTerms.
    /// </summary>
    void OnClickTermsOfUse()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        var terms = MonoSingleton<UIManager>.instance.Open( "UIDialogTerms" ) as UIDialogTerms;
        terms.SetupContent( "TermsOfUse" );
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SETTING_TERMS;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.SETTING,
            AnalyticsLogger.EScreenType.SETTING_TERMS,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON,
            AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA
            );
    }

    /// <summary>
    /// Uses the same dialog as the terms of use, only with the privacy key and the privacy
    /// analytics screen type.
    /// </summary>
    void OnClickPrivacyPolicy()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        var policy = MonoSingleton<UIManager>.instance.Open( "UIDialogTerms" ) as UIDialogTerms;
        policy.SetupContent( "PrivacyPolicy" );
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SETTING_PRIVACY;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.SETTING,
            AnalyticsLogger.EScreenType.SETTING_PRIVACY,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON,
            AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA
            );
    }

    /// <summary>
    /// Flips between the two levels that UpdateVolumeToggles recognises: muting stops the music
    /// before setting -80, and unmuting starts "m_menu" and sets 0, whichever music was playing
    /// before. The sprite and label updates repeat UpdateVolumeToggles for the new state.
    /// </summary>
    void OnToggleBGMVolume()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        if( AudioManager.Instance.BGMVolume > -80f )
        {
            AudioManager.Instance.StopBGM();
            AudioManager.Instance.BGMVolume = -80f;
            (_tglBGMVolume.targetGraphic as Image).sprite = _tglBGMVolume.spriteState.disabledSprite;
            _tglBGMVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_OFF" );
        }
        else
        {
            AudioManager.Instance.PlayBGM( "m_menu" );
            AudioManager.Instance.BGMVolume = 0f;
            (_tglBGMVolume.targetGraphic as Image).sprite = _tglBGMVolume.spriteState.pressedSprite;
            _tglBGMVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_ON" );
        }
    }

    /// <summary>
    /// Only the SFX volume level changes here; nothing is stopped or started. The click sound is
    /// requested before the change, so it plays under the old setting.
    /// </summary>
    void OnToggleSFXVolume()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );

        if( AudioManager.Instance.SFXVolume > -80f )
        {
            AudioManager.Instance.SFXVolume = -80f;
            (_tglSFXVolume.targetGraphic as Image).sprite = _tglSFXVolume.spriteState.disabledSprite;
            _tglSFXVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_OFF" );
        }
        else
        {
            AudioManager.Instance.SFXVolume = 0f;
            (_tglSFXVolume.targetGraphic as Image).sprite = _tglSFXVolume.spriteState.pressedSprite;
            _tglSFXVolume.GetComponentInChildren<Text>().text = LocalizationManager.Get( "LOC_SETTINGS_ON" );
        }
    }

    /// <summary>
    /// Each of the four link callbacks clears both the result and the error hooks for its service,
    /// so a later link call made from another screen does not route back into this dialog. It then
    /// refreshes the badges and labels to show the new link state.
    /// </summary>
    void OnLinkPlayRealResult( string message )
    {
        Debugger.Log( "OnLinkPlayRealResult" );
        MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkResult = null;
        MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkError = null;
        RefreshSocialRewardInfo();
        RefreshAccountInfo();
    }

    void OnLinkPlayRealError( string error )
    {
        Debugger.Log( "OnLinkPlayRealError" );
        MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkResult = null;
        MonoSingleton<LinkAccountManager>.instance.onPlayRealLinkError = null;
        RefreshSocialRewardInfo();
        RefreshAccountInfo();
    }

    void OnLinkFacebookResult( string message )
    {
        Debugger.Log( "OnLinkFacebookResult" );
        MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = null;
        MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = null;
        RefreshSocialRewardInfo();
        RefreshAccountInfo();
    }

    void OnLinkFacebookError( string error )
    {
        Debugger.Log( "OnLinkFacebookError" );
        MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = null;
        MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = null;
        RefreshSocialRewardInfo();
        RefreshAccountInfo();
    }

    /// <summary>
    /// The PlayReal badge is shown only when there is no linked Nordadex id and IsUnlocked is
    /// false. The Facebook badge is shown while the Facebook reward flag is false, with the config
    /// amount prefixed by a plus sign: a value of 50 displays "+50".
    /// </summary>
    void RefreshSocialRewardInfo()
    {
        if( !NordadexAccountDobbleUtility.HasLinkedNordadexId() && !NordadexAccountDobbleUtility.IsUnlocked() )
        {
            _goPlayRealReward.gameObject.SetActive( true );
        }
        else
        {
            _goPlayRealReward.gameObject.SetActive( false );
        }

        if( LinkedSocialRewardInfo.facebook )
        {
            _goFacebookReward.gameObject.SetActive( false );
        }
        else
        {
            _goFacebookReward.gameObject.SetActive( true );
            _txtFacebookRewardAmount.text = string.Format( "+{0}", GameConfig.GetValue<int>( "connect_facebook_reward_gem" ) );
        }
    }

    /// <summary>
    /// Clears itself first, so it runs at most once per enable, when OnEnable sets it again.
    /// </summary>
    private void OnGetSocialRewardFinish( string message )
    {
        MonoSingleton<LinkAccountManager>.instance.onGetSocialRewardFinish = null;
        Debugger.Log( "OnFinishGetSocialReward" );
        RefreshSocialRewardInfo();
    }

    /// <summary>
    /// ValidateLinkedInfo runs first so the LinkedAccountInfo fields read below are current. Each
    /// service has three states: no id gives connect, an id without an SDK login gives reconnect,
    /// and an id with a login gives disconnect. The display name falls back to the id when the
    /// stored name is empty.
    /// </summary>
    void RefreshAccountInfo()
    {
        MonoSingleton<LinkAccountManager>.instance.ValidateLinkedInfo();

        _txtInternal.text = string.Format( "PlayFabID: {0}", UserProfile.current.account.id );

        if( string.IsNullOrEmpty( LinkedAccountInfo.playrealId ) )
        {
            _txtPlayReal.text = LocalizationManager.Get( "LOC_LOGIN_CONNECT_PLAYREAL" );
        }
        else
        {
            if( !MonoSingleton<PlayRealSDK>.instance.isLogedIn )
            {
                // For PlayReal the fallback goes through PlayRealUtils.GetUserId on the stored id;
                // the Facebook branch below uses the stored id as it is.
                var id = PlayRealUtils.GetUserId( LinkedAccountInfo.playrealId );
                _txtPlayReal.text = string.Format( LocalizationManager.Get( "LOC_LOGIN_RECONNECT_PLAYREAL" ), string.IsNullOrEmpty( LinkedAccountInfo.playrealName ) ? id : LinkedAccountInfo.playrealName );
            }
            else
            {
                var id = PlayRealUtils.GetUserId( LinkedAccountInfo.playrealId );
                _txtPlayReal.text = string.Format( LocalizationManager.Get( "LOC_LOGIN_DISCONNECT_PLAYREAL" ), string.IsNullOrEmpty( LinkedAccountInfo.playrealName ) ? id : LinkedAccountInfo.playrealName );
            }
        }

        if( string.IsNullOrEmpty( LinkedAccountInfo.facebookId ) )
        {
            _txtFacebook.text = LocalizationManager.Get( "LOC_LOGIN_CONNECT_FACEBOOK" );
        }
        else
        {
            if( !Facebook.Unity.FB.IsLoggedIn )
            {
                _txtFacebook.text = string.Format( LocalizationManager.Get( "LOC_LOGIN_RECONNECT_FACEBOOK" ), string.IsNullOrEmpty( LinkedAccountInfo.facebookName ) ? LinkedAccountInfo.facebookId : LinkedAccountInfo.facebookName );
            }
            else
            {
                _txtFacebook.text = string.Format( LocalizationManager.Get( "LOC_LOGIN_DISCONNECT_FACEBOOK" ), string.IsNullOrEmpty( LinkedAccountInfo.facebookName ) ? LinkedAccountInfo.facebookId : LinkedAccountInfo.facebookName );
            }
        }
    }

    /// <summary>
    /// The four social page handlers open pages externally through Application.OpenURL; unlike the
    /// other buttons, they play no click sound and log no analytics screen.
    /// </summary>
    void OnClickSocialFacebook()
    {
        Debugger.Log( "OnClickSocialFacebook" );
        Debugger.Log( "https://www.facebook.com/example-game-page" );
        Application.OpenURL( "https://www.facebook.com/example-game-page" );
    }

    void OnClickSocialTwitter()
    {
        Debugger.Log( "OnClickSocialTwitter" );

        // The French app language gets its own account page; every other language uses the default
        // one.
        if( LocalizationManager.instance.AppLanguage == LocalizationManager.ELanguageType.French )
        {
            Debugger.Log( "https://twitter.com/example_game_fr" );
            Application.OpenURL( "https://twitter.com/example_game_fr" );
        }
        else
        {
            Debugger.Log( "https://twitter.com/example_game" );
            Application.OpenURL( "https://twitter.com/example_game" );
        }
    }

    void OnClickSocialInstagram()
    {
        Debugger.Log( "OnClickSocialInstagram" );
        Debugger.Log( "https://www.instagram.com/example.game/" );
        Application.OpenURL( "https://www.instagram.com/example.game/" );
    }

    void OnClickSocialYoutube()
    {
        Debugger.Log( "OnClickSocialYoutube" );
        Debugger.Log( "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID" );
        Application.OpenURL( "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID" );
    }

    /// <summary>
    /// Opens the credits dialog and makes it the top analytics screen before logging the navigation
    /// from settings.
    /// </summary>
    void OnClickCredits()
    {
        AudioManager.Instance.PlaySFX( "SFX_Button" );
        MonoSingleton<UIManager>.instance.Open( "UIDialogCredits" );
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.CREDITS;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.SETTING,
            AnalyticsLogger.EScreenType.CREDITS,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON,
            AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA
            );
    }

    #endregion
}
