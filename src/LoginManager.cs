/*
 * Runs the game's startup sequence: a device-id login to the game server, an optional silent or
 * user-chosen social login, then loading profile, player data, shop, mail and assets before
 * switching to the main scene. Awake wraps each step coroutine in a named Task, and Connect and
 * LoadGame wire those Tasks into two dependency graphs through StartWhenSuccess; each step reports
 * back by calling Success or Error on its Task. Connect ends with the check-account step, whose
 * stop handler OnConnectFinish either picks an account found silently or shows login options whose
 * buttons run the Facebook, PlayReal or guest coroutines. Any accepted AccountInfo goes through
 * OnLoginFinished into LoadGame, whose final step loads MainScenes and leads to onGameLoaded. The
 * phase flags, the candidate AccountInfo fields and _accountInfo are shared by all steps, so
 * LoadGame's tasks rely on Connect having run first, and Logout clears everything through Reset.
 */
using Dobble;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayFab.ClientModels;

using Hashtable = System.Collections.Hashtable;
using LoginResult = Dobble.Net.LoginResult;
using AccessToken = Facebook.Unity.AccessToken;
using Dobble.Net;
using Dobble.Net.PlayFabImpl.Game;

using Facebook.Unity;
using PlayFab;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Text;
using System;
using Dobble.WelviNor;
using LitJson;

/// <summary>
/// A MonoSingleton, so other code reaches it as LoginManager.instance (InitProfileTask does so
/// too), and the StartCoroutine calls inside the steps run on this component; StopAllCoroutines in
/// Reset therefore halts them.
/// </summary>
public class LoginManager : MonoSingleton<LoginManager>
{

    /// <summary>
    /// Raised from OnLoadFinished when the navigate-to-main-scene task stops; WaitForMainScene is
    /// started in that same call, so the loaded property may not be true yet when handlers run.
    /// </summary>
    public event System.Action onGameLoaded;
    /// <summary>
    /// Creates one Task per step, each wrapping a coroutine method of this class that receives its
    /// Task and ends by calling Success or Error on it. The Task objects are built once and reused
    /// by every later Login, which is why ResetAllTasks resets them rather than replacing them.
    /// NetAPI is initialized here so it is ready before Login sends the first network message.
    /// </summary>
    private void Awake()
    {
        LocalizationManager localizationManager = LocalizationManager.instance;
        NotificationManager notificationManager = NotificationManager.instance;
        NotificationManager.instance.Initialize();
        NetAPI.Initialize();

        _connectServerTask = new Task(ConnectServerTask);
        _connectServerTask.name = "ConnectServer";

        _initializeSocialSdkTask = new Task(InitializeSocialSdkTask);
        _initializeSocialSdkTask.name = "InitializeSocialSdk";

        _loginWithSocialAccountTask = new Task(LoginWithSocialAccountTask);
        _loginWithSocialAccountTask.name = "LoginWithSocialAccount";

        _checkAccountTask = new Task(CheckAccountTask);
        _checkAccountTask.name = "CheckAccount";

        _initProfileTask = new Task(InitProfileTask);
        _initProfileTask.name = "InitProfile";

        _downloadXmlFromCdnTask = new Task(DownloadXmlFromCdnTask);
        _downloadXmlFromCdnTask.name = "DownloadXmlFromCdn";

        _downloadIapItemsTask = new Task(DownloadIapItemInfosTask);
        _downloadIapItemsTask.name = "DownloadIapItemInfos";

        _initializePlayerInfoTask = new Task(InitializePlayerInfoTask);
        _initializePlayerInfoTask.name = "InitializePlayerInfo";

        _socialRewardTask = new Task(SocialRewardTask);
        _socialRewardTask.name = "SocialReward";

        _initializeLocalizationTask = new Task(InitializeLocalizationTask);
        _initializeLocalizationTask.name = "InitializeLocalization";

        _initializeIapTask = new Task(InitializeIapTask);
        _initializeIapTask.name = "InitializeIap";

        _downloadShopActivitiesTask = new Task(DownloadShopActivitiesTask);
        _downloadShopActivitiesTask.name = "DownloadShopActivities";

        _downloadMailInfosTask = new Task(DownloadMailInfosTask);
        _downloadMailInfosTask.name = "DownloadMailInfos";

        _uploadNicknameTask = new Task(UploadNicknameTask);
        _uploadNicknameTask.name = "UploadNickname";

        _checkAssetBundleTask = new Task(CheckAssetBundleTask);
        _checkAssetBundleTask.name = "CheckAssetBundle";

        _navigateToMainSceneTask = new Task(NavigateToMainSceneTask);
        _navigateToMainSceneTask.name = "NavigateToMainScene";

        _checkSkipRewardTask = new Task(CheckSkipRewardTask);
        _checkSkipRewardTask.name = "CheckSkipReward";

        _getFacebookInviteRewardTask = new Task(GetFacebookInviteRewardTask);
        _getFacebookInviteRewardTask.name = "GetFacebookInviteRewardTask";

        _retryOpenboxTask = new Task(RunRetryOpenInventoryBox);
        _retryOpenboxTask.name = "retryOpenboxTask";

    }
    private void Start()
    {

    }
    private void OnEnable()
    {

    }
    private void OnDisable()
    {

    }
    /// <summary>
    /// Starts a fresh attempt: _connecting makes processing true at once, and both stopwatches are
    /// reset before starting because a Stopwatch keeps accumulating across Start calls. _watch runs
    /// until WaitForMainScene stops it, giving the total login time, while _severSyncWatch is
    /// stopped when the navigate task begins, giving the server-sync share.
    /// </summary>
    public void Login()
    {
        _connecting = true;
        _watch.Reset();
        _watch.Start();
        _severSyncWatch.Reset();
        _severSyncWatch.Start();
        Connect();
    }
    /// <summary>
    /// Reset runs first so login coroutines and steps are stopped and account state cleared, then
    /// daily mission state is cleared. The CrossPromo object is looked up before its plugin logic
    /// is disposed and the plugin's static event manager nulled, and it is destroyed only if the
    /// lookup found it, since a missing object tests false.
    /// </summary>
    public void Logout()
    {
        Reset();
        DailyMissonController.instance.Reset();

        var crossPromoObject = GameObject.Find("CrossPromo");
        NordadexDigital.CrossPromo.Plugin.View.CrossPromoView.Instance.CrossPromoLogic.Dispose();
        NordadexDigital.Common.Plugin.Manager.Event.EventManager.Instance = null;

        if (crossPromoObject)
            Destroy(crossPromoObject);
    }

    /// <summary>
    /// True from Login until loading ends: _connecting covers the server connection, _logining
    /// stays set from OnConnectFinish until an account is accepted (including while the login
    /// options wait for a button), and _loading covers LoadGame's tasks until the main scene is in
    /// place.
    /// </summary>
    public bool processing
    {
        get
        {
            return _connecting || _logining || _loading;
        }
    }

    /// <summary>
    /// Set true by WaitForMainScene or NavigateToMainSceneTask once MainScenes is loaded, and false
    /// again after Reset.
    /// </summary>
    public bool loaded
    {
        get
        {
            return _loaded;
        }
    }

    /// <summary>
    /// Null until OnConnectFinish or one of the login coroutines picks an account. The LoadGame
    /// steps read it without null checks; LoadGame is reached only through OnLoginFinished with a
    /// non-null account.
    /// </summary>
    public AccountInfo accountInfo
    {
        get { return _accountInfo; }
    }

    /// <summary>
    /// Fetched from this GameObject on first use and added if absent, then cached;
    /// ConnectServerTask enables it only when Debugger.IsDEBUG is set and waits until it stops
    /// operating.
    /// </summary>
    public FakeDeviceInfoEditor fakeDeviceInfoEditor
    {
        get
        {
            if (_fakeDeviceInfoEditor == null)
            {
                _fakeDeviceInfoEditor = GetComponent<FakeDeviceInfoEditor>();
                if (_fakeDeviceInfoEditor == null)
                {
                    _fakeDeviceInfoEditor = gameObject.AddComponent<FakeDeviceInfoEditor>();
                }
            }
            return _fakeDeviceInfoEditor;
        }
    }

    /// <summary>
    /// Looked up with FindObjectOfType and cached only once found, so while the login scene is not
    /// loaded every access searches again and returns null. NavigateToMainSceneTask clears the
    /// cache after destroying the login UI, so a later login finds the new instance.
    /// </summary>
    public UISceneLogin login
    {
        get
        {
            if (_login == null)
            {
                _login = FindObjectOfType<UISceneLogin>();
            }
            return _login;
        }
    }

    /// <summary>
    /// Filled by GetFacebookInviteRewardTask with one entry per distinct reward item id, counts
    /// merged; Item1 holds the uid of the matching inventory entry, or stays empty when none
    /// matched.
    /// </summary>
    public List<Tuple<string, ItemInfo>> facebookInviteRewardItems { get { return _facebookInviteRewardItems; } }

    /// <summary>
    /// One entry per reward box opened by GetFacebookInviteRewardTask that yielded items: the
    /// dobble ids and power ids newly present after the open, and the items received.
    /// </summary>
    public List<Tuple<List<string>, List<string>, List<ItemInfo>>> facebookInviteOpenRewardBoxInfos { get { return _facebookInviteOpenRewardBoxInfos; } }

    /// <summary>
    /// Phase flags: _connecting spans Login to OnConnectFinish, _logining spans OnConnectFinish to
    /// an accepted account, _loading spans LoadGame to the main scene, and _loaded marks
    /// completion; Reset clears them all.
    /// </summary>
    private bool _connecting;
    private bool _connected;
    private bool _logining;
    private bool _loggedIn;
    private bool _loading;
    private bool _loaded;

    /// <summary>
    /// Total time from Login until WaitForMainScene sees MainScenes loaded.
    /// </summary>
    private Stopwatch _watch = new Stopwatch();


    /// <summary>
    /// Time from Login until NavigateToMainSceneTask starts, logged and sent to analytics as the
    /// server_sync loading time.
    /// </summary>
    private Stopwatch _severSyncWatch = new Stopwatch();

    /// <summary>
    /// Time spent in the async load of MainScenes, sent to analytics as the local_assets loading
    /// time.
    /// </summary>
    private Stopwatch _localAssetWatch = new Stopwatch();

    private FakeDeviceInfoEditor _fakeDeviceInfoEditor;
    private UISceneLogin _login;



    /// <summary>
    /// The account chosen for this session; the LoadGame steps read it.
    /// </summary>
    private AccountInfo _accountInfo;

    /// <summary>
    /// Candidate accounts: the device account is set by ConnectServerTask, the other two by the
    /// silent social login or the button flows. Several paths assign the device account object
    /// itself to a candidate, so two fields can refer to the same instance and edits through one
    /// show in the other.
    /// </summary>
    private AccountInfo _deviceIdAccountInfo;
    private AccountInfo _facebookAccountInfo;
    private AccountInfo _playrealAccountInfo;

    /// <summary>
    /// Each Task field wraps the coroutine method of matching name; Awake creates them, Connect and
    /// LoadGame start them, ResetAllTasks rearms them.
    /// </summary>
    private Task _connectServerTask;

    private Task _initializeSocialSdkTask;

    private Task _loginWithSocialAccountTask;

    private Task _checkAccountTask;

    private Task _initProfileTask;

    private Task _downloadXmlFromCdnTask;

    private Task _downloadIapItemsTask;

    private Task _initializeLocalizationTask;

    private Task _initializePlayerInfoTask;

    private Task _socialRewardTask;

    private Task _initializeIapTask;

    private Task _downloadShopActivitiesTask;

    private Task _downloadMailInfosTask;

    private Task _uploadNicknameTask;

    private Task _checkAssetBundleTask;

    private Task _navigateToMainSceneTask;

    private Task _checkSkipRewardTask;

    private Task _acceptFacebookInviteTask;

    private Task _getFacebookInviteRewardTask;

    /// <summary>
    /// Created empty here and only cleared later, so the public getters never return null.
    /// </summary>
    private List<Tuple<string, ItemInfo>> _facebookInviteRewardItems = new List<Tuple<string, ItemInfo>>();

    private List<Tuple<List<string>, List<string>, List<ItemInfo>>> _facebookInviteOpenRewardBoxInfos = new List<Tuple<List<string>, List<string>, List<ItemInfo>>>();

    private Task _retryOpenboxTask;

    #region Login
    /// <summary>
    /// Called only from OnLoginFinished once _accountInfo is set. The profile step starts at once;
    /// the IAP catalog waits for CDN XML and the profile; player info and localization wait for CDN
    /// XML; most later steps wait for player info, which fills UserProfile.current from the server.
    /// IAP setup also waits for the catalog, the box retry waits for IAP and invite rewards, and
    /// the scene switch waits for ten steps that, through their own prerequisites, cover every
    /// other LoadGame step.
    /// </summary>
    private void LoadGame()
    {
        var login = FindObjectOfType<UISceneLogin>();
        // Swaps the login options for the loading layout before any step reports progress.
        login.ShowLoadingLayout();

        _initProfileTask.Start(this);

        // _downloadXmlFromCdnTask was started by Connect, so it may already have succeeded when
        // this dependency is declared.
        _downloadIapItemsTask.StartWhenSuccess(this, new List<Task>(){_downloadXmlFromCdnTask, _initProfileTask});

        _initializePlayerInfoTask.StartWhenSuccess(this, new List<Task>(){_downloadXmlFromCdnTask});

        _initializeLocalizationTask.StartWhenSuccess(this, new List<Task>(){_downloadXmlFromCdnTask});
        _socialRewardTask.StartWhenSuccess(this, new List<Task> {_initializePlayerInfoTask });

        _initializeIapTask.StartWhenSuccess(this, new List<Task>(){_initializePlayerInfoTask, _downloadIapItemsTask});

        _downloadShopActivitiesTask.StartWhenSuccess(this, new List<Task>(){_initializePlayerInfoTask});
        _uploadNicknameTask.StartWhenSuccess(this, new List<Task>(){_initializePlayerInfoTask});
        _downloadMailInfosTask.StartWhenSuccess(this, new List<Task>(){_initializePlayerInfoTask});
        _checkAssetBundleTask.StartWhenSuccess(this, new List<Task>(){_initializePlayerInfoTask});
        _getFacebookInviteRewardTask.StartWhenSuccess(this, new List<Task>() { _initializePlayerInfoTask});

        // The retry reads ShopDataManager's energy catalog and pack tables and calls IAPManager,
        // and the invite reward step opens reward boxes itself and updates the inventory that the
        // retry walks.
        _retryOpenboxTask.StartWhenSuccess(this,new List<Task>() { _initializeIapTask, _getFacebookInviteRewardTask  });

        _navigateToMainSceneTask.StartWhenSuccess(this, new List<Task>() {
            _initializeLocalizationTask,
            _initializeIapTask,
            _uploadNicknameTask,
            _downloadMailInfosTask,
            _checkAssetBundleTask,
            _socialRewardTask,
            _checkSkipRewardTask,
            _downloadShopActivitiesTask,
            _getFacebookInviteRewardTask,
            _retryOpenboxTask
        });
        // OnLoadFinished is subscribed after the dependencies are declared and receives the
        // navigate task when it stops.
        _navigateToMainSceneTask.onStop += OnLoadFinished;

        // Waits only on player info; it is also one of the ten steps the scene switch waits for.
        _checkSkipRewardTask.StartWhenSuccess(this, new List<Task>() {
            _initializePlayerInfoTask
        });
    }

    /// <summary>
    /// Rearms every Task that Awake created so the next Login can start them again; it runs from
    /// Reset after StopAllCoroutines, so no step coroutine of this component is still running when
    /// its Task is reset.
    /// </summary>
    private void ResetAllTasks()
    {
        _connectServerTask.Reset();
        _initializeSocialSdkTask.Reset();
        _loginWithSocialAccountTask.Reset();
        _checkAccountTask.Reset();
        _initProfileTask.Reset();
        _downloadXmlFromCdnTask.Reset();
        _downloadIapItemsTask.Reset();
        _initializePlayerInfoTask.Reset();
        _socialRewardTask.Reset();
        _initializeLocalizationTask.Reset();
        _initializeIapTask.Reset();
        _uploadNicknameTask.Reset();
        _downloadMailInfosTask.Reset();
        _checkAssetBundleTask.Reset();
        _navigateToMainSceneTask.Reset();
        _checkSkipRewardTask.Reset();
        _downloadShopActivitiesTask.Reset();
        _getFacebookInviteRewardTask.Reset();
        _retryOpenboxTask.Reset();
    }

    /// <summary>
    /// Clears flags first, then accounts and invite reward lists, then stops this component's
    /// coroutines before resetting Tasks and the UI manager. Because the device account is cleared
    /// too, a following Login must run ConnectServerTask again before OnConnectFinish can read it.
    /// </summary>
    void Reset()
    {
        _connected = false;
        _connecting = false;
        _logining = false;
        _loggedIn = false;
        _loading = false;
        _loaded = false;
        _accountInfo = null;
        _deviceIdAccountInfo = null;
        _playrealAccountInfo = null;
        _facebookAccountInfo = null;
        _facebookInviteRewardItems.Clear();
        _facebookInviteOpenRewardBoxInfos.Clear();
        StopAllCoroutines();
        ResetAllTasks();
        UIManager.instance.Reset();
    }

    /// <summary>
    /// Builds the connection graph: social SDK setup and the device-id server login start together;
    /// the CDN download waits for the server login, which initializes ResourceManager with the CDN
    /// config; the silent social login waits for both; the check-account step follows it.
    /// OnConnectFinish is subscribed before anything starts and unsubscribes itself, so repeated
    /// logins do not stack the handler.
    /// </summary>
    void Connect()
    {
        _connecting = true;
        _checkAccountTask.onStop += OnConnectFinish;

        _initializeSocialSdkTask.Start(this);

        _connectServerTask.Start(this);

        _downloadXmlFromCdnTask.StartWhenSuccess(this, new List<Task>() { _connectServerTask });

        _loginWithSocialAccountTask.StartWhenSuccess(this, new List<Task>() { 
            _initializeSocialSdkTask,
            _connectServerTask
        });

        _checkAccountTask.StartWhenSuccess(this, new List<Task>() {_loginWithSocialAccountTask});
    }




    /// <summary>
    /// Signs in silently with a stored PlayReal session and then a stored Facebook session, setting
    /// _accountInfo to each account it finds, so a Facebook account found second replaces a
    /// PlayReal one; with neither it falls back to the device account, then hands the result to
    /// finishHandle. Progress moves from 15 to 20 percent.
    /// </summary>
    IEnumerator AutoLogin(System.Action<AccountInfo> finishHandle)
    {
        // Defers the work by one frame.
        yield return null;


        // A non-null SDK user means a PlayReal session is held; its user id is mapped to the
        // custom id the server uses, and createAccount is false so an unknown id fails with
        // AccountNotFound instead of creating an account.
        if (PlayRealSDK.instance.user != null)
        {
            User user = PlayRealSDK.instance.user;
            string userId = user.userid;
            string playrealId = PlayRealUtils.GetCustomId(userId);

            LoginWithCustomIdParameter lwcParam = new LoginWithCustomIdParameter();
            lwcParam.customId = playrealId;
            lwcParam.createAccount = false;
            // The final argument is a predicate over the returned error; here it is false only for
            // AccountNotFound, the case the branch below handles itself.
            var lwcAsync = NetworkManager.instance.SendMessage<ILoginWithCustomIdAPI, LoginWithCustomIdParameter, LoginResult>(lwcParam, null, null, true, 0, false, ex => {
                return ex.code != ErrorCode.AccountNotFound;
            });

            yield return StartCoroutine(lwcAsync);
            if (lwcAsync.hasError)
            {
                // Only AccountNotFound ends the PlayReal session, so the stale session is not
                // tried again; other errors keep it.
                if (lwcAsync.error.code == ErrorCode.AccountNotFound)
                {
                    PlayRealSDK.instance.Logout();
                }
            }
            else
            {
                _playrealAccountInfo = (AccountInfo)lwcAsync.result.accountInfo;
                _accountInfo = _playrealAccountInfo;

                AddGenericIdParameter agParam = new AddGenericIdParameter();
                agParam.serviceName = "zenmerix";
                agParam.genericId = playrealId;

                // Sends a fixed service name with the PlayReal custom id. The predicate returns
                // false for every error, and a failure is only logged; the account found above
                // stays selected.
                var agAsync = NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(agParam, null, null, true, 0, false, ex =>
                    {
                        return false;
                    });

                yield return StartCoroutine(agAsync);
                if (agAsync.hasError)
                {
                    Debug.Log("Add genericId error");
                }
            }
        }

        UpdateMessage(LocalizationManager.Get("LOC_LOADING"));
        UpdateProgress(15);

        // FB.IsLoggedIn reflects a token kept by the Facebook SDK; its token string is sent with
        // createAccount false, so a token for an unknown account fails with AccountNotFound and
        // the session is logged out.
        if (FB.IsLoggedIn)
        {
            Debugger.Log(string.Format("<color=green>Facebook \n{0}</color>", AccessToken.CurrentAccessToken.ToString()));


            Debugger.Log(string.Format("<color=green>Begin login facebook</color>"));

            LoginWithFacebookParameter lwfParam = new LoginWithFacebookParameter();
            lwfParam.facebookToken = AccessToken.CurrentAccessToken.TokenString;
            lwfParam.createAccount = false;

            AccessToken.CurrentAccessToken.ToJson();

            var lwfAsync = NetworkManager.instance.SendMessage<ILoginWithFacebookAPI, LoginWithFacebookParameter, LoginResult>(lwfParam, null, null, true, 0, false, ex=>
            {
                return ex.code != ErrorCode.AccountNotFound;
            });

            yield return StartCoroutine(lwfAsync);
            if (lwfAsync.hasError)
            {
                if (lwfAsync.error.code == ErrorCode.AccountNotFound)
                {
                    FB.LogOut();
                }
            }
            else
            {
                _facebookAccountInfo = (AccountInfo)lwfAsync.result.accountInfo;
                _accountInfo = _facebookAccountInfo;
            }

            Debugger.Log(string.Format("<color=green>End login facebook</color>"));
        }

        // Falls back to the device account, which ConnectServerTask set, when neither social login
        // produced one.
        if (_accountInfo == null)
        {
            _accountInfo = _deviceIdAccountInfo;
        }

        UpdateProgress(20);

        if (finishHandle != null)
        {
            finishHandle(_accountInfo);
        }
    }

    /// <summary>
    /// Continues as a guest on the device account. When that account is linked to neither PlayReal
    /// nor Facebook, a warning box asks for confirmation first and cancel reports null so the
    /// options stay on screen; an already linked device account skips the warning.
    /// </summary>
    IEnumerator LoginWithDeviceId(System.Action<AccountInfo> finishHandle)
    {
        yield return null;
        if (string.IsNullOrEmpty(_deviceIdAccountInfo.playrealId) && string.IsNullOrEmpty(_deviceIdAccountInfo.facebookId))
        {
            // The AsyncHandle is the wait object: yielding on it waits until a button callback
            // sets finished, and any non-null data is read as a cancel. A button other than the
            // two options leaves it unfinished.
            AsyncHandle handle = new AsyncHandle();
            MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), LocalizationManager.Get("LOC_GUEST_LOGIN_WARNING"), 6, LocalizationManager.Get("LOC_OK"), LocalizationManager.Get("LOC_CANCEL"));
            mb.onResult = (m, btnId) => {
                if (btnId == MBButton.Option1)
                {
                    handle.finished = true;
                }
                else if (btnId == MBButton.Option2)
                {
                    handle.data = "cancel";
                    handle.finished = true;
                }
            } ;

            yield return StartCoroutine(handle);
            if (handle.data != null)
            {
                if(finishHandle != null)
                {
                    finishHandle(null);
                }
                yield break;
            }
            // The guest connection is logged only when the warning was shown and accepted.
            AnalyticsLogger.instance.LogSocialNetworkConenct(AnalyticsLogger.ESocialNetworkName.GUEST, AnalyticsLogger.ESocialNetworkConnectFrom.LOGIN_SCREEN);
        }
        _accountInfo = _deviceIdAccountInfo;

        if (finishHandle != null)
        {
            finishHandle(_deviceIdAccountInfo);
        }
    }

    /// <summary>
    /// Signs in through PlayRealSDK and resolves the game account for that user: reuse the device
    /// account when it already holds the same PlayReal id, log in to an existing account by custom
    /// id, or link the custom id to the device account when none exists. It then claims a generic
    /// id and links the account on the PlayReal side, tolerating conflicts. Failures up to the
    /// account choice log out of PlayRealSDK and report null; failures in the last two calls still
    /// report the chosen account.
    /// </summary>
    IEnumerator LoginWithPlayReal(System.Action<AccountInfo> finishHandle)
    {
        Debugger.Log(string.Format("<color=green>Begin login playreal.</color>"));

        AsyncHandle handle = new AsyncHandle();
        // Reset clears any earlier data, error and finished state so the callbacks below start
        // from a clean handle.
        handle.Reset();

        // Success stores the user in data, cancel finishes with neither data nor error, failure
        // stores the error; all three set finished so the wait below resumes.
        PlayRealSDK.instance.Login(u =>
        {
            Debugger.Log(string.Format("<color=green>Login playreal success.</color>"));
            handle.data = u;
            handle.finished = true;
            AnalyticsLogger.instance.SetupUserId(u.userid);
        }, () =>
        {
            Debugger.Log(string.Format("<color=yellow>Login playreal canceled.</color>"));
            handle.finished = true;
        }, err =>
        {
            Debugger.Log(string.Format("<color=red>Login playreal failed with error: {0}.</color>", err.message));
            handle.error = err;
            handle.finished = true;
        });

        yield return StartCoroutine(handle);
        Debugger.Log(string.Format("<color=green>End login playreal.</color>"));

        // A cancel leaves data null, so it takes the same path as an error.
        User user = handle.data as User;
        if (handle.error != null || user == null)
        {
            PlayRealSDK.instance.Logout();
            if (finishHandle != null)
            {
                finishHandle(null);
            }
            yield break;
        }

        string playrealId = PlayRealUtils.GetCustomId(user.userid);

        // The loading layout appears only after the SDK sign-in succeeded; the null reports below
        // bring the options back through OnLoginFinished.
        login.ShowLoadingLayout();

        Debugger.Log(string.Format("<color=green>Begin get user detailed information.</color>"));
        string accessToken = PlayRealSDK.instance.accessToken;
        GetUserInfoParameter guiParam = new GetUserInfoParameter();
        guiParam.accessToken = accessToken;

        // Fetches the signed-in user's details with the SDK access token; of the result, only
        // userName is used below.
        var guiAsync = NetworkManager.instance.SendMessageWithAPI<GetUserInfoParameter, GetUserInfoResult, NetError>(PlayRealAPI.GetUserInfoN, guiParam, null, null, true, 0, false, null);
        yield return StartCoroutine(guiAsync);
        if (guiAsync.hasError)
        {
            PlayRealSDK.instance.Logout();
            if (finishHandle != null)
            {
                finishHandle(null);
            }
            yield break;
        }
        Debugger.Log(string.Format("<color=green>End get user detailed information.</color>"));

        List<string> partnerIds = new List<string>(guiAsync.result.partnerIds);
        string userName = guiAsync.result.userName;
        // Starts as the device account's id and is replaced by the found account's id when the
        // custom id login succeeds; this is the id later sent as partnerUserId.
        string playfabId = _deviceIdAccountInfo.userId;

        // Example: the device account already holds the PlayReal id this SDK user maps to, so no
        // server call is made; the device account is reused and only its PlayReal name refreshed.
        if (!string.IsNullOrEmpty(_deviceIdAccountInfo.playrealId) && playrealId == _deviceIdAccountInfo.playrealId)
        {
            _playrealAccountInfo = _deviceIdAccountInfo;
            _playrealAccountInfo.playrealName = userName;
            _accountInfo = _playrealAccountInfo;

            if (finishHandle != null)
            {
                finishHandle(_accountInfo);
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>Begin try login with custom id</color>."));
        LoginWithCustomIdParameter lwcParam = new LoginWithCustomIdParameter();
        lwcParam.customId = playrealId;
        lwcParam.createAccount = false;

        var lwcAsync = NetworkManager.instance.SendMessage<ILoginWithCustomIdAPI, LoginWithCustomIdParameter, LoginResult>(lwcParam, null, null, true, 0, false, ex =>
        {
            return ex.code != ErrorCode.AccountNotFound;
        });
        yield return StartCoroutine(lwcAsync);
        Debugger.Log(string.Format("<color=green>End try login with custom id.</color>"));

        if (lwcAsync.hasError)
        {
            // Errors other than AccountNotFound abort the login; AccountNotFound goes on to
            // linking.
            if (lwcAsync.error.code != ErrorCode.AccountNotFound)
            {
                PlayRealSDK.instance.Logout();
                if (finishHandle != null)
                {
                    finishHandle(null);
                }
                yield break;
            }

            // Reached when the device account holds a different PlayReal id (the same id returned
            // earlier) and this PlayReal user has no game account. The session is dropped, an
            // alert shown, and null is reported once OK is pressed.
            if (!string.IsNullOrEmpty(_deviceIdAccountInfo.playrealId))
            {
                PlayRealSDK.instance.Logout();

                //show valid alert
                handle.Reset();
                var messageBox = MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), LocalizationManager.Get("LOC_VALID_NORDADEX"), 2, LocalizationManager.Get("LOC_OK"));
                messageBox.onResult = ((m, btnId) =>
                {
                    if (btnId == MBButton.Option1)
                    {
                        handle.finished = true;
                    }
                });

                yield return StartCoroutine(handle);

                if (finishHandle != null)
                {
                    finishHandle(null);
                }
                yield break;
            }
            //account not exist

            Debugger.Log(string.Format("<color=green>Begin link custom id.</color>"));
            // Links the custom id to the device account that ConnectServerTask signed in; on
            // success the id and name are stored on _deviceIdAccountInfo locally, so later steps
            // see the link without reloading.
            LinkCustomIdParameter lciParam = new LinkCustomIdParameter();
            lciParam.customId = playrealId;
            var lciAsync = NetworkManager.instance.SendMessage<ILinkCustomIdAPI, LinkCustomIdParameter, LinkCustomIdResult>(lciParam, null, null, true);
            yield return StartCoroutine(lciAsync);
            Debugger.Log(string.Format("<color=green>End link custom id.</color>"));
            if (lciAsync.hasError)
            {
                PlayRealSDK.instance.Logout();
                if (finishHandle != null)
                {
                    finishHandle(null);
                }
                yield break;
            }
            AnalyticsLogger.instance.LogSocialNetworkConenct(AnalyticsLogger.ESocialNetworkName.PLAYREAL, AnalyticsLogger.ESocialNetworkConnectFrom.LOGIN_SCREEN);

            _deviceIdAccountInfo.playrealId = playrealId;
            _deviceIdAccountInfo.playrealName = userName;
            _playrealAccountInfo = _deviceIdAccountInfo;
        }
        else
        {
            _playrealAccountInfo = (AccountInfo)lwcAsync.result.accountInfo;
            playfabId = _playrealAccountInfo.userId;
        }

        Debugger.Log(string.Format("<color=green>Begin link generic id.</color>"));
        AddGenericIdParameter agParam = new AddGenericIdParameter();
        agParam.serviceName = "zenmerix";
        agParam.genericId = playrealId;

        // IdentifierAlreadyClaimed counts as acceptable and the flow goes on to the partner link;
        // any other error skips that link but still finishes with the PlayReal account.
        var agAsync = NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(agParam, null, null, true, 0, false, ex =>
        {
            return ex.code != ErrorCode.IdentifierAlreadyClaimed;
        });
        yield return StartCoroutine(agAsync);
        Debugger.Log(string.Format("<color=green>End link generic id.</color>"));
        if (agAsync.hasError && agAsync.error.code != ErrorCode.IdentifierAlreadyClaimed)
        {
            if (finishHandle != null)
            {
                _accountInfo = _playrealAccountInfo;
                finishHandle(_playrealAccountInfo);
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>Begin link playfab account to playreal account</color>"));
        // The partner id is a fixed string; partnerUserId is the game account id chosen above, and
        // the PlayRealSDK access token authorizes the call.
        LinkPartnerUserIdParameter lpParam = new LinkPartnerUserIdParameter();
        lpParam.partnerId = "19";
        lpParam.partnerUserId = playfabId;
        lpParam.accessToken = PlayRealSDK.instance.accessToken;

        // PlayRealPartnerLinkConflict is tolerated the same way as an already claimed identifier.
        var lpAsync = NetworkManager.instance.SendMessageWithAPI<LinkPartnerUserIdParameter, LinkPartnerUserIdResult, NetError>(PlayRealAPI.LinkPartnerUserIdN, lpParam, null, null, true, 0, false, ex =>
        {
            return ex.code != ErrorCode.PlayRealPartnerLinkConflict;
        });
        yield return StartCoroutine(lpAsync);
        Debugger.Log(string.Format("<color=green>End link playfab account to playreal account</color>"));
        if (lpAsync.hasError && lpAsync.error.code != ErrorCode.PlayRealPartnerLinkConflict)
        {
            if (finishHandle != null)
            {
                _accountInfo = _playrealAccountInfo;
                finishHandle(_playrealAccountInfo);
            }
            yield break;
        }

        // Reached when both link calls succeeded or ended with their tolerated conflict codes.
        _accountInfo = _playrealAccountInfo;
        if (finishHandle != null)
        {
            finishHandle(_accountInfo);
        }
    }

    /// <summary>
    /// Signs in through the Facebook SDK and resolves the game account for that Facebook user:
    /// reuse the device account with the same Facebook id, log in with the token, or link Facebook
    /// to the device account when no account exists and then process a pending invite. Each failure
    /// logs out of Facebook when logged in and reports null.
    /// </summary>
    IEnumerator LoginWithFacebook(System.Action<AccountInfo> finishHandle)
    {
        Debugger.Log("<color=green>Begin login with facebook.</color>");

        AsyncHandle handle = new AsyncHandle();
        handle.Reset();
        Debugger.Log(string.Format("<color=green>Begin login facebook</color>"));
        AccessToken facebookAccessToken = null;

        bool response = false;

        // The screen shown before the SDK page opens; it is logged again as the target when the
        // page closes.
        var lastScreen = AnalyticsLogger.instance.lastScreenType;

        //webview 開啟
        AnalyticsLogger.instance.LogScreen(
            lastScreen,
            AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE);
        // The callback classifies the result: null, an error text or an empty raw result set an
        // error string, a cancel sets data to "cancel", anything else counts as success. Each
        // branch sets response and finished together.
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends"}, result =>
        {
            Debugger.Log("LogInWithReadPermissions responses");
            response = true;

            string err = null;
            if (result == null)
            {
                Debugger.Log("[Error] FB Login: result is null");
                err = "[Error] FB login result is null";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                Debugger.Log(string.Format("[Error] FB Login: Login Error {0}", result.Error));
                err = "[Error] FB login result is null";
            }
            else if (result.Cancelled)
            {
                Debugger.Log(string.Format("FB Login: Login canceled"));
                handle.data = "cancel";
            }
            else if (string.IsNullOrEmpty(result.RawResult))
            {
                Debugger.Log(string.Format("FB Login: Login RawResult is null"));
                err = "[Error] FB login raw result is null";
            }
            else
            {
                Debugger.Log(string.Format("FB Login: Raw Token:\n {0}", result.RawResult == null ? "null" : "<hidden>"));
                Debugger.Log(string.Format("FB Login: Success"));
                Debugger.Log(string.Format("FB Login: Status IsLogin = {0}, IsInitialized {1}", FB.IsLoggedIn, FB.IsInitialized));
                Debugger.Log(string.Format("FB Login: Token:\n {0}", result.AccessToken == null ? "null" : "<hidden>"));

                if (AccessToken.CurrentAccessToken == null) {
                    err = string.Format("FB Login: Facebook.Unity.AccessToken.CurrentAccessToken is null");
                }
                else {
                    Debugger.Log(string.Format("FB Login: UserId {0}", AccessToken.CurrentAccessToken.UserId?? "null"));
                }
                facebookAccessToken = result.AccessToken;
            }

            handle.error = err;
            handle.finished = true;
        });

        // Gives the SDK three frames to call back; if response is still false afterwards, the
        // attempt is abandoned: the screen change is logged back, any Facebook session is logged
        // out and null is reported.
        int skipframes = 3;
        while (skipframes > 0)
        {
            yield return null;
            skipframes--;
        }

        Debugger.Log(string.Format("Check login response = {0}", response));
        if (!response)
        {
            //webview 關閉
            AnalyticsLogger.instance.LogScreen(
                AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE,
                lastScreen);

            Debugger.Log(string.Format("<color=red>Facebook Login Have no response</color>"));
            // The logout sits in a try block because an exception escaping a coroutine ends it,
            // and finishHandle would then never run to restore the options.
            try
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }
            }
            catch (System.Exception ex)
            {
                Debugger.Log(ex.Message);
            }

            if (finishHandle != null)
            {
                finishHandle(null);
            }
            yield break;
        }

        // The callback sets response and finished together, so once response is true this wait
        // ends at once.
        yield return StartCoroutine(handle);
        Debugger.Log(string.Format("<color=green>End login facebook</color>"));
        //webview 關閉
        AnalyticsLogger.instance.LogScreen(
            AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE,
            lastScreen);

        // Checks run in order error, cancel, missing session; each logs out of Facebook when
        // logged in and reports null, so the SDK keeps no half-finished session.
        if (handle.error != null)
        {
            Debugger.Log(string.Format("<color=red>Login with facebook finished with error: {0}</color>", handle.error.ToString()));

            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            if (finishHandle != null)
            {
                finishHandle(null);
            }
            yield break;
        }

        if (handle.data != null)
        {
            Debugger.Log(string.Format("<color=red>Login with facebook finished with cancel</color>"));

            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            if (finishHandle != null)
            {
                finishHandle(null);
            }
            yield break;
        }

        if (!FB.IsLoggedIn || AccessToken.CurrentAccessToken == null)
        {
            Debugger.Log(string.Format("<color=red>Login with facebook finished with null access token.</color>"));

            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            if (finishHandle != null)
            {
                finishHandle(null);
            }
            yield break;
        }

        login.ShowLoadingLayout();

        Debugger.Log(string.Format("<color=green>Login with facebook sdk success!.</color>"));

        string facebookId = AccessToken.CurrentAccessToken.UserId;
        string facebookToken = AccessToken.CurrentAccessToken.TokenString;

        Debugger.Log(string.Format("<color=green>Begin get playfab ids.</color>"));
        Debugger.Log(string.Format("<color=green>facebook userId {0}</color>", Facebook.Unity.AccessToken.CurrentAccessToken.UserId));
        // Same reuse shortcut as the PlayReal flow: a device account already linked to this
        // Facebook id is selected without further calls.
        if (!string.IsNullOrEmpty(_deviceIdAccountInfo.facebookId) && facebookId == _deviceIdAccountInfo.facebookId)
        {
            _facebookAccountInfo = _deviceIdAccountInfo;
            _accountInfo = _facebookAccountInfo;

            if (finishHandle != null)
            {
                finishHandle(_accountInfo);
            }
            yield break;
        }

        Debugger.Log("<color=green>Begin login with facebook</color>");
        LoginWithFacebookParameter lwfParam = new LoginWithFacebookParameter();
        lwfParam.facebookToken = AccessToken.CurrentAccessToken.TokenString;

        // AccountNotFound is handled below by linking; other errors abort.
        var lwfAsync = NetworkManager.instance.SendMessage<ILoginWithFacebookAPI, LoginWithFacebookParameter, LoginResult>(lwfParam, null, null, true, 0, false, ex =>
        {
            return ex.code != ErrorCode.AccountNotFound;
        });

        yield return StartCoroutine(lwfAsync);

        string playfabId = string.Empty;
        string accessToken = string.Empty;


        if (lwfAsync.hasError)
        {
            if (lwfAsync.error.code != ErrorCode.AccountNotFound)
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }
                if (finishHandle != null)
                {
                    finishHandle(null);
                }
                yield break;
            }

            // Reached when the device account holds a different Facebook id and this Facebook user
            // has no account; the session is dropped, an alert shown, and null reported once OK is
            // pressed.
            if (!string.IsNullOrEmpty(_deviceIdAccountInfo.facebookId))
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }

                //show valid alert
                handle.Reset();
                var messageBox = MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), LocalizationManager.Get("LOC_VALID_FACEBOOK"), 2,LocalizationManager.Get("LOC_OK"));
                messageBox.onResult = ((m, btnId) =>
                {
                    if (btnId == global::MBButton.Option1)
                    {
                        handle.finished = true;
                    }
                });

                yield return StartCoroutine(handle);

                if (finishHandle != null)
                {
                    finishHandle(null);
                }
                yield break;
            }
            //account not exist

            Debug.Log("Facebook Account Not Found");
            Debugger.Log(string.Format("<color=green>Begin link facebook account</color>"));
            LinkFacebookAccountParameter lfParam = new LinkFacebookAccountParameter();
            lfParam.facebookToken = facebookToken;
            // Links the Facebook token to the device account; a failure logs out and reports null
            // before anything is recorded locally.
            var lfAsync = NetworkManager.instance.SendMessage<ILinkFacebookAccountAPI, LinkFacebookAccountParameter, LinkFacebookAccountResult>(lfParam, null, null, true);
            yield return StartCoroutine(lfAsync);
            Debugger.Log(string.Format("<color=green>End link facebook account</color>"));
            if (lfAsync.hasError)
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }

                if (finishHandle != null)
                {
                    finishHandle(null);
                }
                yield break;
            }
            AnalyticsLogger.instance.LogSocialNetworkConenct(AnalyticsLogger.ESocialNetworkName.FACEBOOK, AnalyticsLogger.ESocialNetworkConnectFrom.LOGIN_SCREEN);

            handle.Reset();
            // Lets LinkAccountManager process a pending Facebook invite and stores the returned
            // inviter id on the device account; the wait ends only when that callback runs, and
            // InitProfileTask later passes inviterId to analytics.
            LinkAccountManager.instance.AcceptFacebookInviteRequest((inviterId, message) =>
            {
                Debugger.Log(message ?? "null");
                _deviceIdAccountInfo.inviterId = inviterId;
                handle.finished = true;
            });
            yield return StartCoroutine(handle);

            // The Facebook id is recorded locally only after linking and the invite step, making
            // the device account the Facebook account.
            _deviceIdAccountInfo.facebookId = facebookId;
            _facebookAccountInfo = _deviceIdAccountInfo;
        }
        else
        {
            _facebookAccountInfo = (AccountInfo)lwfAsync.result.accountInfo;
        }

        _accountInfo = _facebookAccountInfo;
        if (finishHandle != null)
        {
            finishHandle(_facebookAccountInfo);
        }
    }

    /// <summary>
    /// Handler for the check-account Task stopping; it unsubscribes first so a later Login can
    /// subscribe again without it running twice. With no social account found silently, the options
    /// are shown if the device account is linked to a social id or not initialized, otherwise the
    /// device account is used straight away. With one found, PlayReal takes priority over Facebook.
    /// </summary>
    void OnConnectFinish(Task task)
    {
        task.onStop -= OnConnectFinish;

        _connecting = false;
        _connected = true;
        _logining = true;

        if (_playrealAccountInfo == null && _facebookAccountInfo == null)
        {
            // Example: an initialized device account with no PlayReal or Facebook id skips the
            // options and loads as a guest, while a device account linked to Facebook whose
            // session was not restored must choose again.
            if (!string.IsNullOrEmpty(_deviceIdAccountInfo.playrealId) || 
                !string.IsNullOrEmpty(_deviceIdAccountInfo.facebookId) ||
                !_deviceIdAccountInfo.initialized)
            {
                login.interactable = true;
                // The handlers stay subscribed while the options are visible, so after a failed or
                // cancelled attempt the user can pick again.
                login.onClickLoginDeviceId += OnClickLoginWithDeviceId;
                login.onClickLoginFacebook += OnClickLoginWithFacebook;
                login.onClickLoginPlayReal += OnClickLoginWithPlayReal;
                login.ShowLoginOptionsLayout();
                AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.LOGIN_SCENE, AnalyticsLogger.EScreenType.LOGIN_THREE_OPTIONS);
            }
            else
            {
                _accountInfo = _deviceIdAccountInfo;
                OnLoginFinished(_accountInfo);
            }
        }
        else
        {
            if (_playrealAccountInfo != null)
            {
                _accountInfo = _playrealAccountInfo;
            }
            else if (_facebookAccountInfo != null)
            {
                _accountInfo = _facebookAccountInfo;
            }

            OnLoginFinished(_accountInfo);
        }
    }

    /// <summary>
    /// Null means the chosen flow failed or was cancelled: the options layout is shown again and
    /// the buttons re-enabled while _logining stays set. A real account ends the login phase and
    /// starts LoadGame.
    /// </summary>
    void OnLoginFinished(AccountInfo accountInfo)
    {
        if (accountInfo == null)
        {
            login.ShowLoginOptionsLayout();
            login.interactable = true;
            return;
        }
        _loggedIn = true;
        _logining = false;
        _loading = true;

        LoadGame();
    }

    /// <summary>
    /// Disables the login UI before starting the coroutine so a second tap cannot start another
    /// flow; OnLoginFinished re-enables it only when the flow reports null.
    /// </summary>
    void OnClickLoginWithDeviceId()
    {
        login.interactable = false;
        Debug.Log("OnClickLoginWithDeviceId");
        StartCoroutine(LoginWithDeviceId(OnLoginWithDeviceIdFinished));
    }

    void OnClickLoginWithFacebook()
    {
        login.interactable = false;
        Debug.Log("OnClickLoginWithFacebook");
        StartCoroutine(LoginWithFacebook(OnLoginWithFacebookFinished));
    }

    void OnClickLoginWithPlayReal()
    {
        login.interactable = false;
        Debug.Log("OnClickLoginWithPlayReal");
        StartCoroutine(LoginWithPlayReal(OnLoginWithPlayRealFinished));
    }

    /// <summary>
    /// The navigation from the options screen is logged only for a successful guest login; the
    /// Facebook and PlayReal handlers below follow the same rule.
    /// </summary>
    void OnLoginWithDeviceIdFinished(AccountInfo accountInfo)
    {
        if (accountInfo != null)
        {
            AnalyticsLogger.instance.LogScreen(
                AnalyticsLogger.EScreenType.LOGIN_THREE_OPTIONS,
                AnalyticsLogger.EScreenType.LOGIN_SCENE,
                AnalyticsLogger.ENavActionType.CLICK_LOGIN_WITH_GUEST_BUTTON);
        }
        OnLoginFinished(accountInfo);
    }

    void OnLoginWithFacebookFinished(AccountInfo accountInfo)
    {
        if (accountInfo != null)
        {
            AnalyticsLogger.instance.LogScreen(
                AnalyticsLogger.EScreenType.LOGIN_THREE_OPTIONS,
                AnalyticsLogger.EScreenType.LOGIN_SCENE,
                AnalyticsLogger.ENavActionType.CLICK_LOGIN_WITH_FACEBOOK_BUTTON);
        }
        OnLoginFinished(accountInfo);
    }

    void OnLoginWithPlayRealFinished(AccountInfo accountInfo)
    {
        if (accountInfo != null)
        {
            AnalyticsLogger.instance.LogScreen(
                AnalyticsLogger.EScreenType.LOGIN_THREE_OPTIONS,
                AnalyticsLogger.EScreenType.LOGIN_SCENE,
                AnalyticsLogger.ENavActionType.CLICK_LOGIN_WITH_PLAYREAL_BUTTON);
        }
        OnLoginFinished(accountInfo);
    }
    #endregion

    #region Tasks
    /// <summary>
    /// Receives the navigate task when it stops; starts WaitForMainScene and then raises
    /// onGameLoaded.
    /// </summary>
    void OnLoadFinished(Task task)
    {
        StartCoroutine(WaitForMainScene());
        if (onGameLoaded != null)
        {
            onGameLoaded();
        }
    }

    /// <summary>
    /// Polls every half second of real time, unaffected by Time.timeScale, until no level is
    /// loading and MainScenes is the loaded level, then marks loading done and stops and logs the
    /// total stopwatch.
    /// </summary>
    IEnumerator WaitForMainScene()
    {
        while (Application.isLoadingLevel || Application.loadedLevelName != "MainScenes")
        {
            yield return new WaitForSecondsRealtime(0.5f);
        }
        _loading = false;
        _loaded = true;
        _watch.Stop();
        Debugger.Log(string.Format("<color=yellow>Login total time {0:F2} seconds</color>", _watch.Elapsed.TotalSeconds));
    }

    /// <summary>
    /// Initializes PlayRealSDK and, if needed, the Facebook SDK. FB.Init's callbacks only log;
    /// readiness is detected by polling FB.IsInitialized once per frame. The step never calls
    /// Error.
    /// </summary>
    IEnumerator InitializeSocialSdkTask(Task task)
    {
        yield return null;

        Debugger.Log(string.Format("<color=green>Begin init social sdks</color>"));
        PlayRealSDK.instance.Initialize();

        // Skipped when the SDK is already initialized, as on a login after Logout.
        if (!FB.IsInitialized) {
            FB.Init(() => {
                Debugger.Log(string.Format("<color=green>Success init facebook</color>"));
            }, (shown) => {
                Debugger.Log(string.Format("<color=red>facebook Show Unity</color>"));
            });
            while (!FB.IsInitialized) {
                yield return null;
            }
        }
        Debugger.Log(string.Format("<color=green>End init social sdks</color>"));
        task.Success();
    }

    /// <summary>
    /// Silent social login run during Connect: a stored PlayReal session and a stored Facebook
    /// session are restored only into the candidate fields, leaving _accountInfo for
    /// OnConnectFinish to choose. It never calls Error, and progress moves from 15 to 20 percent.
    /// </summary>
    IEnumerator LoginWithSocialAccountTask(Task task)
    {
        if (PlayRealSDK.instance.user != null)
        {
            User user = PlayRealSDK.instance.user;
            string userId = user.userid;
            string playrealId = PlayRealUtils.GetCustomId(userId);

            LoginWithCustomIdParameter lwcParam = new LoginWithCustomIdParameter();
            lwcParam.customId = playrealId;
            lwcParam.createAccount = false;
            var lwcAsync = NetworkManager.instance.SendMessage<ILoginWithCustomIdAPI, LoginWithCustomIdParameter, LoginResult>(lwcParam, null, null, true, 0, false, ex =>
            {
                return ex.code != ErrorCode.AccountNotFound;
            });

            yield return StartCoroutine(lwcAsync);
            if (lwcAsync.hasError)
            {
                if (lwcAsync.error.code == ErrorCode.AccountNotFound)
                {
                    Debugger.Log(string.Format("<color=green>End login custom id with error {0}</color>", lwcAsync.error.message));
                    PlayRealSDK.instance.Logout();
                }
            }
            else
            {
                _playrealAccountInfo = (AccountInfo)lwcAsync.result.accountInfo;

                AddGenericIdParameter agParam = new AddGenericIdParameter();
                agParam.serviceName = "zenmerix";
                agParam.genericId = playrealId;

                var agAsync = NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(agParam, null, null, true, 0, false, ex =>
                {
                    return false;
                });

                yield return StartCoroutine(agAsync);
                if (agAsync.hasError)
                {
                    Debug.Log("Add genericId error");
                }
            }
        }

        UpdateMessage(LocalizationManager.Get("LOC_LOADING"));
        UpdateProgress(15);

        if (FB.IsLoggedIn)
        {
            Debugger.Log(string.Format("<color=green>Facebook \n{0}</color>", AccessToken.CurrentAccessToken.ToString()));


            Debugger.Log(string.Format("<color=green>Begin login facebook</color>"));

            LoginWithFacebookParameter lwfParam = new LoginWithFacebookParameter();
            lwfParam.facebookToken = AccessToken.CurrentAccessToken.TokenString;
            lwfParam.createAccount = false;

            AccessToken.CurrentAccessToken.ToJson();

            // Besides AccountNotFound, an invalid token and a Facebook API error are excluded by
            // the predicate and handled below; all three log out of Facebook so the stored token
            // is dropped. Other errors keep the session and leave no Facebook account.
            var lwfAsync = NetworkManager.instance.SendMessage<ILoginWithFacebookAPI, LoginWithFacebookParameter, LoginResult>(lwfParam, null, null, true, 0, false, ex =>
            {
                return ex.code != ErrorCode.AccountNotFound && ex.code!= ErrorCode.InvalidFacebookToken && ex.code!=ErrorCode.FacebookAPIError;
            });

            yield return StartCoroutine(lwfAsync);
            if (lwfAsync.hasError)
            {
                if (lwfAsync.error.code == ErrorCode.AccountNotFound)
                {
                    Debugger.Log(string.Format("<color=green>End login facebook with error {0}</color>", lwfAsync.error.message));
                    FB.LogOut();
                }
                else if (lwfAsync.error.code == ErrorCode.InvalidFacebookToken || lwfAsync.error.code == ErrorCode.FacebookAPIError)
                {
                    Debugger.Log(string.Format("<color=green>End login facebook with error {0}</color>", lwfAsync.error.message));
                    FB.LogOut();
                }
            }
            else
            {
                _facebookAccountInfo = (AccountInfo)lwfAsync.result.accountInfo;
            }

            Debugger.Log(string.Format("<color=green>End login facebook</color>"));
        }

        UpdateProgress(20);
        task.Success();
    }

    /// <summary>
    /// Signs in to the game server with the device id, creating the account when needed. When the
    /// response redirects this app version to another server, it signs in again there. The final
    /// result becomes the device account, seeds analytics, profiles and ResourceManager, and shows
    /// an update prompt when the server reports a newer version. A failed sign-in ends the step
    /// with Error.
    /// </summary>
    IEnumerator ConnectServerTask(Task task)
    {
        yield return null;


        // In debug builds the fake device editor is shown for at least three real-time seconds and
        // then for as long as it is operating, so the device id and model below are read only
        // after it finishes.
        if (Debugger.IsDEBUG)
        {
            fakeDeviceInfoEditor.enabled = true;
            yield return new WaitForSecondsRealtime(3.0f);
            while (fakeDeviceInfoEditor.operating)
            {
                yield return null;
            }
            fakeDeviceInfoEditor.enabled = false;
        }

        // The configured server id is used for the first sign-in and replaced only by a redirect.
        NetAPI.gameApiClient.serverId = ServerConfig.ServerId;

        LoginWithDeviceIdParameter ldParam = new LoginWithDeviceIdParameter();
        // createAccount makes an unknown device get a new account; the redirects, versions, CDN
        // config and rate URL read below all come from this response.
        ldParam.createAccount = true;
        ldParam.deviceId = PlayFabSettings.DeviceUniqueIdentifier;
        ldParam.deviceModel = SystemInfo.deviceModel;
        ldParam.os = SystemInfo.operatingSystem;
        ldParam.getServerInfo = true;

        var ldResult = NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(ldParam, null, null, true, 0, false);
        yield return StartCoroutine(ldResult);

        Debugger.Log(string.Format("<color=green>end login with deviceId</color>"));
        if (ldResult.error != null)
        {
            Debugger.Log(string.Format("<color=red>Login with device id {0} failed</color>", ldResult.error.message));
            task.Error(ldResult.error.message);
            yield break;
        }

        Debugger.Log(string.Format("<color=green>end login with deviceId success</color>"));

        AccountInfo defaultAccountInfo = ldResult.result.accountInfo;

        ServerRedirectInfo serverRedirectInfo;
        // serverRedirectInfos is keyed by app version. Example: an entry for the running
        // Application.version naming a server other than the current one switches gameApiClient to
        // it and repeats the same sign-in; an entry naming the current server, or no entry, keeps
        // the first result.
        if (ldResult.result.serverRedirectInfos != null &&
            ldResult.result.serverRedirectInfos.TryGetValue(Application.version, out serverRedirectInfo) &&
            serverRedirectInfo.serverId != NetAPI.gameApiClient.serverId)
        {
            NetAPI.gameApiClient.serverId = serverRedirectInfo.serverId;

            ldResult = NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(ldParam, null, null, true, 0, false);
            yield return StartCoroutine(ldResult);

            Debugger.Log(string.Format("<color=green>end login with deviceId</color>"));
            if (ldResult.error != null)
            {
                Debugger.Log(string.Format("<color=red>Login with device id {0} failed</color>", ldResult.error.message));
                task.Error(ldResult.error.message);
                yield break;
            }

            Debugger.Log(string.Format("<color=green>end login with deviceId success</color>"));
        }

        _deviceIdAccountInfo = ldResult.result.accountInfo;

        // When the redirected sign-in returned the same device and user, isNew stays true if
        // either call reported a new account. Example: first call true, second false gives true.
        // Without a redirect both values come from the same result and nothing changes.
        if (_deviceIdAccountInfo.deviceId == defaultAccountInfo.deviceId && _deviceIdAccountInfo.userId == defaultAccountInfo.userId)
        {
            _deviceIdAccountInfo.isNew |= defaultAccountInfo.isNew;
        }

        // These run only after the final server is known, so analytics, the profile store and the
        // CDN config use the redirected server's data; DownloadXmlFromCdnTask waits for this step
        // and relies on ResourceManager being initialized here.
        AnalyticsLogger.instance.SetServerId(NetAPI.gameApiClient.serverId);
        UserProfileManager.instance.Initialize(NetAPI.gameApiClient.serverId);
        UIDialogDuelResult.sAppRateUrl = ldResult.result.appRateUrl;
        //try to initialize resource manager
        ResourceManager.instance.Initialize(ldResult.result.cndConfigInfo);

        string appversion = ldResult.result.appVersion;
        string appurl = ldResult.result.appUrl;
        //if version is empty, treat it as no update
        if (!string.IsNullOrEmpty(appversion) && !string.IsNullOrEmpty(appurl))
        {
            Debugger.Log(string.Format("<color=green>LocalVersion = {0}, ServerVersion = {1}", Application.version, appversion));
            if (AppVersionUtils.Lower(Application.version, ldResult.result.appVersion))
            {
                while (Application.isLoadingLevel || Application.loadedLevelName != "LoginScene")
                {
                    yield return null;
                }
                bool response = false;
                var messageBox = MessageBox.Show(LocalizationManager.Get("LOC_UPDATEVERSION_TITLE"), LocalizationManager.Get("LOC_UPDATEVERSION"), 3, LocalizationManager.Get("LOC_UPDATEVERSION_BUTTON"));
                messageBox.onResult = ((m, btnId) =>
                {
                    if (btnId == MBButton.Close)
                    {
                        Debugger.Log("OnClick Close Button");
                        Application.Quit();
                    }
                    else if (btnId == MBButton.Option1)
                    {

                        //open store
                        Debugger.Log("OnClick Option1 Button");

                        Application.OpenURL(appurl);
                        Application.Quit();
                    }
                });
                while (!response)
                {
                    yield return null;
                }
            }
        }

        task.Success();
    }
    /// <summary>
    /// Waits until LoginScene is loaded and its UISceneLogin found, sets the bar to 10 percent,
    /// then waits half a second and until the bar's own progress value reaches 10 before
    /// succeeding, which lets OnConnectFinish run.
    /// </summary>
    IEnumerator CheckAccountTask(Task task)
    {
        while (Application.isLoadingLevel || Application.loadedLevelName != "LoginScene" || login == null)
        {
            yield return null;
        }

        UpdateMessage(LocalizationManager.Get("LOC_INIT_GAME"));
        UpdateProgress(10);

        yield return new WaitForSecondsRealtime(0.5f);
        while (login.progressBar.progress < 10)
        {
            yield return null;
        }

        task.Success();
    }
    /// <summary>
    /// Publishes the chosen account into LinkedAccountInfo, then loads the stored UserProfile for
    /// that account id or creates a default one, marks it authenticated, makes it current and saves
    /// it with a login record. Analytics are set up from the account, and a boot event is logged
    /// once the notification manager reports how the app was launched.
    /// </summary>
    IEnumerator InitProfileTask(Task task)
    {
        yield return null;


        string facebookName = _accountInfo.facebookName;

        LinkedAccountInfo.playfabId = _accountInfo.userId;
        LinkedAccountInfo.displayName = _accountInfo.nickName;
        LinkedAccountInfo.playrealId = _accountInfo.playrealId;
        LinkedAccountInfo.playrealName = _accountInfo.playrealName;
        LinkedAccountInfo.facebookId = _accountInfo.facebookId;
        LinkedAccountInfo.facebookName = _accountInfo.facebookName;


        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("playfabId: {0}\n", LinkedAccountInfo.playfabId);
        sb.AppendFormat("displayName: {0}\n", LinkedAccountInfo.displayName);
        sb.AppendFormat("playrealId: {0}\n", LinkedAccountInfo.playrealId);
        sb.AppendFormat("playrealName: {0}\n", LinkedAccountInfo.playrealName);
        sb.AppendFormat("facebookId: {0}\n", LinkedAccountInfo.facebookId);
        sb.AppendFormat("facebookName: {0}\n", LinkedAccountInfo.facebookName);
        Debugger.Log(string.Format("<color=green>{0}</color>", sb.ToString()));

        // The device profile's account id is updated only when the chosen account belongs to this
        // device, so an account signed in from another device leaves the device mapping alone.
        if (_accountInfo.deviceId == PlayFabSettings.DeviceUniqueIdentifier)
        {
            UserProfileManager.instance.deviceProfile.account.id = _accountInfo.userId;
        }

        UserProfile profile = UserProfileManager.instance.Load(_accountInfo.userId);
        if (profile == null)
        {
            profile = UserProfileManager.instance.CreateDefaultProfile();
            // needSync makes InitializePlayerInfoTask send no local progress for this new profile,
            // so the server's data is taken as is.
            profile.profileInfo.needSync = true;
        }

        profile.account.id = _accountInfo.userId;
        profile.account.username = string.Empty;
        profile.account.password = string.Empty;
        profile.account.authenticated = true;
        // Turns a null nickname into an empty string and keeps any other value.
        profile.userInfo.nickname = string.IsNullOrEmpty(profile.userInfo.nickname) ? string.Empty : profile.userInfo.nickname;

        UserProfile.current = profile;

        UserProfileManager.instance.Save();

        LoginRecord record = new LoginRecord();
        record.internalId = _accountInfo.userId;

        LoginRecordManager.instance.Save(record);

        //analytics
        StartCoroutine(RunGetPlayRealAccountInfo());
        // accountInfo here is the same _accountInfo used above. The PlayReal name lookup started
        // just before runs in the background and this step does not wait for it.
        AnalyticsLogger.instance.SetupUserProperties(LoginManager.instance.accountInfo.userId, false);
        AnalyticsLogger.instance.SetupInviterId(LoginManager.instance.accountInfo.inviterId);

        // The callback may run after this step has succeeded; a null info is logged as a normal
        // boot, otherwise as a launch from a notification with its type.
        NotificationManager.instance.GetBootNotificationInfo((ni) =>
        {
            Debugger.Log(string.Format("boot notification info is:  {0}", ni == null ? "null" : ni.ToString()));
            if(ni == null)
            {
                AnalyticsLogger.instance.LogAppBootEvent(AnalyticsLogger.ELaunchMethod.BOOT, AnalyticsLogger.EPauseType.NA, 0, "null");
            }
            else
            {
                AnalyticsLogger.instance.LogAppBootEvent(AnalyticsLogger.ELaunchMethod.NOTIFICATION, AnalyticsLogger.EPauseType.NA, 0, ni.notificationType);
            }
            
        });

        task.Success();
    }
    /// <summary>
    /// Downloads the XML and config bundles and waits for them, timing the download in analytics,
    /// then starts a second download of resource and image tags without waiting, whose own callback
    /// finishes that request. The step therefore succeeds once game data is present, while
    /// CheckAssetBundleTask later waits for some of the same tags.
    /// </summary>
    IEnumerator DownloadXmlFromCdnTask(Task task)
    {
        yield return null;
        AnalyticsLogger.instance.LogTimingEventStart("ResourceManager", "Update", "CDNData");
        {
            List<string> tags = new List<string>()
            {
                "xmlzip",
                "config"
            };

            var result = ResourceManager.instance.BeginGetResourceFilesWithTags(tags);

            // Polled once per frame; EndGetResourceFiles is called only after finished is set.
            while(!result.finished)
            {
                yield return null;
            }

            ResourceManager.instance.EndGetResourceFiles(result);
        }
        AnalyticsLogger.instance.LogTimingEventEnd("ResourceManager", "Update", "CDNData");

        Debugger.Log("downloading resources start");

        {
            List<string> tags = new List<string>()
            {
                "resources",
				"Post1015",
				"charactersmallicondisable",
				"pvechapterbg",
                "pvethemebg",
                "pvethemetitle",
                "pvpkeyrewardhelp",
                "pvpthemebanner",
                "pvpthemebutton",
				"dobblepre1",
				"dobblepre2",
				"dobblepre4",
				"dobblepre5",
				"dobblepre6",
				"dobblepre7",
				"dobblepre8",
				"dobblepre9",
				"dobblepre10",
				"dobblepre12",
                string.Empty
            };

            var result = ResourceManager.instance.BeginGetResourceFilesWithTags(tags, (r) => {
                ResourceManager.instance.EndGetResourceFiles(r);
            });

        }

        UpdateMessage(LocalizationManager.Get("LOC_SHOP_DOWNLOAD_GAMEDATA"));
        UpdateProgress(30);
        task.Success();
    }
    /// <summary>
    /// Sends the local progress to the server unless the profile needs syncing, then merges the
    /// server's answer into UserProfile.current and starts the systems that depend on it. A failed
    /// call ends the step with Error.
    /// </summary>
    IEnumerator InitializePlayerInfoTask(Task task)
    {
        yield return null;


        UpdateMessage(LocalizationManager.Get("LOC_NOT_GETPLAYERINFO"));

        // The tutorial and daily mission configs come from the XML that DownloadXmlFromCdnTask
        // fetched, which this step waits for.
        TutorialConfig.LoadXML();
        DailyMissionConfig.LoadXML();

        bool needSync = UserProfile.current.profileInfo.needSync;

        InitializePlayerParameter initParam = new InitializePlayerParameter();
        // With needSync set, as for a profile just created, the parameter goes out empty and the
        // server's data wins.
        if (!needSync)
        {
            initParam.progresses = UserProfile.current.gameInfo.pveProgressInfos;
            initParam.experience = UserProfile.current.gameInfo.experience;
            initParam.level = UserProfile.current.gameInfo.level;
            initParam.gold = UserProfile.current.gameInfo.gold;
            initParam.energy = UserProfile.current.gameInfo.energy;
            initParam.dobbles = UserProfile.current.gameInfo.dobbleInfos;
            initParam.powers = UserProfile.current.gameInfo.powerInfos;
            initParam.symbols = UserProfile.current.gameInfo.symbolInfos;
            // The stored tutorial progress string is parsed with HSMiniJSON into a dictionary.
            initParam.tutorialProgress = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(TutorialProgressRecorder.LoadProgress());
        }

        var initResult = NetworkManager.instance.SendMessage<IInitializePlayerAPI, InitializePlayerParameter, InitializePlayerResult> (initParam, null, null, true);

        yield return StartCoroutine(initResult);

        if (initResult.hasError)
        {
            Debug.Log(string.Format("<color=red>init player failed!</color>"));
            task.Error("init player failed!");
            yield break;
        }

        Debugger.Log(string.Format("<color=green>init player success!</color>"));

        InitializePlayerResult result = initResult.result;
        // needSync is cleared and saved as soon as the server accepts the call, before the merge
        // below.
        UserProfile.current.profileInfo.needSync = false;
        UserProfileManager.instance.Save();


        // Numeric fields default to 0 when the server omits them. Example: a null gold gives 0
        // gold, while a null pvpStar keeps the local value.
        UserProfile.current.gameInfo.gold = result.gold ?? 0;
        UserProfile.current.gameInfo.gem = result.gem ?? 0;
        UserProfile.current.gameInfo.onlineEnergy = result.onlineEnergy ?? 0;
        UserProfile.current.gameInfo.experience = result.experience ?? 0;
        // Level is recomputed from the merged experience through GamePlayDataManager rather than
        // taken from the response.
        UserProfile.current.gameInfo.level = GamePlayDataManager.instance.GetLevelByExp(UserProfile.current.gameInfo.experience);
        UserProfile.current.gameInfo.duelpoint = result.duelPoint ?? 0;
        UserProfile.current.gameInfo.pvpWin = result.pvpWin ?? 0;
        UserProfile.current.gameInfo.bestDuelPoint = result.bestDuelPoint ?? 0;
        UserProfile.current.gameInfo.bestArenaRank = result.bestArenaRank ?? 0;
        UserProfile.current.gameInfo.bestDailysoloRank = result.bestDailySoloRank ?? 0;
        UserProfile.current.gameInfo.pvpStar = result.pvpStar ?? UserProfile.current.gameInfo.pvpStar;
        UserProfile.current.gameInfo.eventDailySoloPoint = result.eventDailySoloPoint ?? 0;

        // Collections fall back to the local value when the server sends null.
        UserProfile.current.gameInfo.pveProgressInfos = result.pveProgressInfos ?? UserProfile.current.gameInfo.pveProgressInfos;
        UserProfile.current.gameInfo.pveChapterRewardRecords = result.pveChapterRewardRecords ?? UserProfile.current.gameInfo.pveChapterRewardRecords;
        UserProfile.current.gameInfo.dobbleInfos = result.dobbleInfos ?? UserProfile.current.gameInfo.dobbleInfos;
        UserProfile.current.gameInfo.powerInfos = result.powerInfos ?? UserProfile.current.gameInfo.powerInfos;
        UserProfile.current.gameInfo.symbolInfos = result.symbolInfos ?? UserProfile.current.gameInfo.symbolInfos;
        UserProfile.current.gameInfo.inventoryItems = result.inventoryItems ?? UserProfile.current.gameInfo.inventoryItems;

        UserProfile.current.userInfo.nickname = result.nickname ?? string.Empty;

        UserProfile.current.userInfo.iconId = result.iconId ?? string.Empty;
        UserProfile.current.userInfo.iconUrl = result.iconUrl ?? string.Empty;

        UserProfile.current.gameInfo.loginRewardInfo = result.loginRewardInfo ?? UserProfile.current.gameInfo.loginRewardInfo;

        // These fields are copied as sent, so a null from the server replaces the local value.
        UserProfile.current.gameInfo.defenseDobbleIds = result.defenseDobbleIds;
        UserProfile.current.gameInfo.defensePowerIds = result.defensePowerIds;

        UserProfile.current.gameInfo.aiPvpAttackInfos = result.aiPvpAttackInfos;

        UserProfile.current.gameInfo.aiPvpDefenseInfos = result.aiPvpDefenseInfos;

        UserProfile.current.gameInfo.arenaBoxStatusInfo = result.arenaBoxStatusInfo;

        UserProfile.current.gameInfo.levelRewardRecord = result.levelRewardRecord??UserProfile.current.gameInfo.levelRewardRecord;

        UserProfile.current.gameInfo.currentOpponentId = result.currentOpponentId ?? UserProfile.current.gameInfo.currentOpponentId;

        UserProfile.current.gameInfo.skippedPlayerCount = result.skippedPlayerCount ?? UserProfile.current.gameInfo.skippedPlayerCount;

        UserProfile.current.gameInfo.rateStatusInfos = result.rateStatusInfos ?? UserProfile.current.gameInfo.rateStatusInfos;

        UserProfile.current.gameInfo.trackLtdHeaderDic = result.trackLtdHeaderDic;

        UserProfile.current.gameInfo.notificationStatusInfo = result.notificationStatusInfo;

        UserProfile.current.gameInfo.purchaseCount = result.purchaseCount ?? 0;
        UserProfile.current.gameInfo.purchaseRevenue = result.purchaseRevenue ?? 0;

        UserProfile.current.gameInfo.pvpWinStreak = result.winStreak ;

        DailyMissonController.instance.DMStatusInfos = result.dailyMissionStatus;

        DailyMissonController.instance.dobbleUsedList = result.dobbleUsedList;

        RewardSystemController.instance.isFinishKeyRewardTutorial = result.isFinishKeyRewardTutorial;

        LinkedSocialRewardInfo.playreal = result.hasGetPlayRealReward;
        LinkedSocialRewardInfo.facebook = result.hasGetFacebookReward;

        TutorialProgressRecorder.LoadFromUserData(result.tutorialProgressInfo);

        UserProfileManager.instance.Save();

        // TimeManager gets the server time, or 0 when absent, before EnergyManager starts.
        TimeManager.instance.Initialize((result.serverTime ?? 0));

        EnergyManager.instance.StartWork();

        AdvertisementManager.instance.Initialize(_accountInfo.userId);

        AnalyticsLogger.instance.AutoUpload();

        UpdateProgress(70);

        // The card template XMLs come from the CDN data; the notification id upload runs in the
        // background and the step does not wait for it.
        GamePlayDataManager.instance.LoadDobbleCardTemplateInfoXML();
        GamePlayDataManager.instance.LoadPowerCardTemplateInfoXML();
        DobbleDataManager.instance.Load();
        StartCoroutine(RunInitializeOneSignal());
        task.Success();
    }
    /// <summary>
    /// Grants two one-time rewards: the Dobble_9 unlock when NordadexAccountDobbleUtility's three
    /// checks pass, and the Facebook link reward. The step never calls Error; each failure is
    /// logged and ends with Success.
    /// </summary>
    IEnumerator SocialRewardTask(Task task)
    {
        yield return null;

        // NordadexAccount Dobble Unlock Task
        if (NordadexAccountDobbleUtility.HasLinkedNordadexId() && NordadexAccountDobbleUtility.HasCompleteTargetTutorial() && !NordadexAccountDobbleUtility.IsUnlocked()) {
            // Conditions: a linked id, the target tutorial completed and the dobble not yet
            // unlocked. The server grants items; the dobble itself is added locally at level 1,
            // flagged as new and queued for the unlock dialog.
            var param = new GetNordadexRewardParameter();
            var result = NetworkManager.instance.SendMessage<IGetNordadexRewardAPI, GetNordadexRewardParameter, GetNordadexRewardResult>(param, null, null, true);
            yield return StartCoroutine(result);
            if (result.hasError) {
                Debugger.Log(string.Format("<color=red>GetNordadexReward failed with error {0}</color>", result.error.message));
                task.Success();
                yield break;
            }
            Debugger.Log(string.Format("<color=red>GetNordadexReward success</color>"));
            UserProfileManager.instance.UpdateItems(result.result.items);
            UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
            var dobbleInfo = new DobbleInfo("", 1);
            dobbleInfo.id = "Dobble_9";
            dobbleInfo.level = 1;
            // Stored under its id, replacing any existing entry for Dobble_9.
            UserProfile.current.gameInfo.dobbleInfos[dobbleInfo.id] = dobbleInfo;
            UserProfile.current.gameInfo.hasNewDobble = true;
            UserProfileManager.instance.Save();
            UIDialogNewUnlocked.newDobbles.Add("Dobble_9");
            yield return null;
        }

        //link social reward
        if (!string.IsNullOrEmpty(_accountInfo.facebookId) && !LinkedSocialRewardInfo.facebook)
        {
            // Runs only for a Facebook-linked account whose reward flag, set from the server in
            // InitializePlayerInfoTask, is still false. The flag is set as soon as the reward mail
            // is granted, before its attachments are claimed.
            Debugger.Log("<color=green>Begin get link play real reward.</color>");
            GetSocialRewardParameter gsrParam = new GetSocialRewardParameter();
            gsrParam.socialId = "Facebook";
            var gsrAsync = NetworkManager.instance.SendMessage<IGetSocialRewardAPI, GetSocialRewardParameter, GetSocialRewardResult>(gsrParam, null, null, true);
            yield return StartCoroutine(gsrAsync);
            Debugger.Log("<color=green>End get link play real reward.</color>");
            if (gsrAsync.hasError)
            {
                Debugger.Log(string.Format("<color=red>Get link play real reward failed with {0}.</color>", gsrAsync.error.message));
                task.Success();
                yield break;
            }

            LinkedSocialRewardInfo.facebook = true;

            ItemInfo item = gsrAsync.result.mail.attachements[0];

            Debugger.Log(string.Format("<color=green>Begin get mail attachments.</color>"));
            // Claims the reward mail's attachments by its unique key; a failure is logged and the
            // step still succeeds.
            GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
            gmaParam.mailIds = new List<string>() { gsrAsync.result.mail.uniqueKey };
            var gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam, null, null, true);
            Dictionary<string, int> rewards = new Dictionary<string, int>();
            yield return StartCoroutine(gmaResult);
            Debugger.Log(string.Format("<color=green>End get mail attachments.</color>"));

            if (gmaResult.hasError)
            {
                Debugger.Log(string.Format("<color=red>Get mail attachments failed with error: {0}</color>", gmaResult.error.message));
                task.Success();
                yield break;
            }
        }

        task.Success();
    }
    /// <summary>
    /// Waits for ShopDataManager to load the catalog from the server, then reports 80 percent; the
    /// step never calls Error.
    /// </summary>
    IEnumerator DownloadIapItemInfosTask(Task task)
    {
        yield return null;

        yield return StartCoroutine(ShopDataManager.instance.LoadCatalogItemsFromServer());

        UpdateProgress(80);
        task.Success();
    }
    /// <summary>
    /// Reloads localization from the downloaded data two frames in, waits half a real-time second,
    /// then reloads the abusive-word list.
    /// </summary>
    IEnumerator InitializeLocalizationTask(Task task)
    {
        yield return null;

        yield return null;
        LocalizationManager.instance.ReloadLocalization();
        yield return new WaitForSecondsRealtime(0.5f);
        AbusiveWordsManager.instance.Reload();
        task.Success();
        yield return null;
    }
    /// <summary>
    /// Starts IAP setup and waits until IAPManager reports it finished or 20 seconds have passed,
    /// whichever comes first, then succeeds either way. Example: a store that never answers delays
    /// loading by 20 seconds and the log shows False.
    /// </summary>
    IEnumerator InitializeIapTask(Task task)
    {

        yield return null;

        Stopwatch watch = new Stopwatch();
        watch.Reset();
        watch.Start();

        ShopDataManager.instance.InitIAPWhenLogin();
        while (!IAPManager.instance.isInitializeFinished && watch.Elapsed.TotalSeconds < 20)
        {
            yield return null;
        }
        Debugger.Log("InitializeIapTask success" + IAPManager.instance.isInitializeFinished);
        task.Success();
		yield return null;
	}
	/// <summary>
	/// Loads shop card and box activities and succeeds after that coroutine completes.
	/// </summary>
	IEnumerator DownloadShopActivitiesTask(Task task)
	{
		yield return StartCoroutine(ShopDataManager.instance.RetrieveCardAndBoxInShop(true));

		task.Success();
		yield return null;
	}
	/// <summary>
	/// Fetches mail only once tutorial 5 is complete; before that the step succeeds without a
	/// request. Unlike most steps here, a failed mail list or friend gift list ends with Error, and
	/// the scene switch lists this step among its prerequisites.
	/// </summary>
	IEnumerator DownloadMailInfosTask(Task task)
    {
        yield return null;

        if (TutorialProgressRecorder.IsTutorialCompleted(5))
        {
            GetMailListParameter maillistParam = new GetMailListParameter();
            var maillistAsync = NetworkManager.instance.SendMessage<IGetMailListAPI, GetMailListParameter, GetMailListResult>(maillistParam, null, null, true);

            yield return StartCoroutine(maillistAsync);

            if (maillistAsync.hasError)
            {
                Debug.Log(string.Format("<color=red>get mail list failed!</color>"));

                task.Error("get mail list failed!");
                yield break;
            }

            Debugger.Log(string.Format("<color=green>get mail list success!</color>"));
            GetMailListResult result = maillistAsync.result;

            UserProfile.current.gameInfo.mailInfos = result.mails ?? UserProfile.current.gameInfo.mailInfos;

            // Example: a mail of type 18 while tutorial 10 is in progress and tutorial 11 is not
            // complete sets IsTutorialArenaBoxOpened and updates tutorial 10's progress; several
            // such mails give the same result.
            foreach (var mailItem in UserProfile.current.gameInfo.mailInfos)
            {
                if (mailItem.Value.type == 18 && TutorialProgressRecorder.inProgressTutorialId == 10 && TutorialProgressRecorder.IsTutorialCompleted(11) == false )
                {
                    TutorialConditions.IsTutorialArenaBoxOpened = true;
                    TutorialProgressRecorder.UpdateInProgressTutorial(10, 10);
                }
            }


            GetFriendGiftMailListParameter giftparam = new GetFriendGiftMailListParameter();
            // Friend gift mails are merged into the same dictionary by key, so a gift overwrites a
            // mail with the same key; a null list changes nothing.
            var giftAsync = NetworkManager.instance.SendMessage<IGetFriendGiftMailListAPI, GetFriendGiftMailListParameter, GetFriendGiftMailListResult>(giftparam, null, null, true, 0, false, e => false);
            yield return StartCoroutine(giftAsync);

            if (giftAsync.hasError)
            {
                Debug.Log(string.Format("<color=red>GetFriendGiftMailList failed with error: {0}</color>", giftAsync.error.message));
                task.Error("GetFriendGiftMailList failed");
                yield break;
            }

            if (giftAsync.result.mails != null)
            {
                foreach (KeyValuePair<string, MailInfo> kv in giftAsync.result.mails)
                {
                    UserProfile.current.gameInfo.mailInfos[kv.Key] = kv.Value;
                }
            }

            UserProfileManager.instance.Save();
        }

        task.Success();
        yield return null;
    }
    /// <summary>
    /// Three cases: an account userName that differs from the profile nickname is uploaded; with no
    /// userName and no nickName a display name is generated and uploaded; with no userName but a
    /// nickName nothing is sent. Failures are only logged and the step never calls Error.
    /// </summary>
    IEnumerator UploadNicknameTask(Task task)
    {
        yield return null;

        if (!string.IsNullOrEmpty(_accountInfo.userName))
        {
            if (UserProfile.current.userInfo.nickname != _accountInfo.userName)
            {
                UploadNicknameParameter param = new UploadNicknameParameter();
                param.nickname = _accountInfo.userName;

                var upResult = NetworkManager.instance.SendMessage<IUploadNicknameAPI, UploadNicknameParameter, UploadNicknameResult>(param, null, null, true, 0, false);
                yield return StartCoroutine(upResult);

                if (upResult.hasError)
                {
                    Debug.Log(string.Format("<color=red>up load nickname failed!</color>"));
                }
                else
                {
                    Debug.Log(string.Format("<color=green>up load nickname success!</color>"));
                    UserProfile.current.userInfo.nickname = _accountInfo.userName;
                    UserProfileManager.instance.Save();
                }
            }
        }
        else if (string.IsNullOrEmpty(_accountInfo.nickName))
        {
            string nickName = LocalizationManager.Get("LOC_PLAYER_NAME_DEFAULT");
            // Example: an empty localized default becomes "You", and the suffix from
            // UIDialogEditPlayerInfo.GenerateRandSevenNum is appended to form the display name.
            nickName = string.IsNullOrEmpty(nickName) ? "You" : nickName;

            string displayName = nickName + UIDialogEditPlayerInfo.GenerateRandSevenNum();
            Debugger.Log(string.Format("<color=green>NickName: {0} DisplayName: {1}</color>", nickName, displayName));
            UploadTitleDisplayNameParameter displayparam = new UploadTitleDisplayNameParameter();
            displayparam.displayName = displayName;
            // The listed error codes are excluded by the predicate; on failure the display name is
            // not recorded locally, but the nickname upload below still sends the generated name.
            var displayResult = NetworkManager.instance.SendMessage<IUploadTitleDisplayName, UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult>(displayparam, null, null, true, 0, false, e =>
            {
                return e.code != ErrorCode.InvalidParams && e.code != ErrorCode.NameNotAvailable && e.code != ErrorCode.UsernameNotAvailable && e.code != ErrorCode.InsufficientFunds && e.code != ErrorCode.ProfaneDisplayName && e.code!= ErrorCode.InvalidPartnerResponse;
            });

            yield return StartCoroutine(displayResult);
            if (displayResult.hasError)
            {
                Debug.Log(string.Format("<color=red>up displayname failed!</color>"));
            }
            else
            {
                _accountInfo.nickName = displayName;
                LinkedAccountInfo.displayName = displayName;
                Debug.Log(string.Format("<color=green>up displayname success!</color>"));
            }

            UploadNicknameParameter param = new UploadNicknameParameter();
            param.nickname = displayName;

            var upResult = NetworkManager.instance.SendMessage<IUploadNicknameAPI, UploadNicknameParameter, UploadNicknameResult>(param, null, null, true, 0, false);
            yield return StartCoroutine(upResult);

            if (upResult.hasError)
            {
                Debug.Log(string.Format("<color=red>up load nickname failed!</color>"));
            }
            else
            {
                Debug.Log(string.Format("<color=green>up load nickname success!</color>"));
                UserProfile.current.userInfo.nickname = displayName;
                UserProfileManager.instance.Save();
            }
        }

        task.Success();
    }
    /// <summary>
    /// Shows the download notification while waiting for the resources and PvP banner tags, adding
    /// Post1015 once tutorial 5 is complete, then hides it, waits two frames and succeeds.
    /// </summary>
    IEnumerator CheckAssetBundleTask(Task task)
    {
        yield return null;

        UpdateMessage(LocalizationManager.Get("LOC_DOWNLOAD_ASSETSDATA"));
        UpdateProgress(70);

        List<string> tags = new List<string>() {
            "resources",
			"pvpthemebanner"
        };

        if (TutorialProgressRecorder.IsTutorialCompleted(5))
        {
            tags.Add("Post1015");
        }


        ((Component)login.downloadNotification).gameObject.SetActive(true);

        IGetResourceFileResult result = ResourceManager.instance.BeginGetResourceFilesWithTags(tags);
        while (!result.finished)
        {
            yield return null;
        }
        ResourceManager.instance.EndGetResourceFiles(result);
        ((Component)login.downloadNotification).gameObject.SetActive(false);


        yield return null;

        yield return null;
        task.Success();
    }

    /// <summary>
    /// Driven by the isSkipRewardBack PlayerPrefs key. Absent: nothing happens. Below 1: the server
    /// is told the tutorial was skipped, the returned reward mail is claimed and nickname and gems
    /// applied. 1 or more: the player's emails shared group is read from PlayFab and each listed
    /// mail claimed in the background. Each branch ends with Success.
    /// </summary>
    IEnumerator CheckSkipRewardTask(Task task)
    {
        yield return null;
        if (PlayerPrefs.HasKey("isSkipRewardBack"))
        {
            if (PlayerPrefs.GetInt("isSkipRewardBack") < 1)
            {
                SkipTutorialParameter skipTParameter = new SkipTutorialParameter();
                var skipTutorialResult = NetworkManager.instance.SendMessage<ISkipTutorialAPI, SkipTutorialParameter, SkipTutorialResult>(skipTParameter, null, null, true);
                // The key is written before the result is known, so even a failed request is not
                // sent again on a later login.
                PlayerPrefs.SetInt("isSkipRewardBack", 1);

                yield return StartCoroutine(skipTutorialResult);
                if (skipTutorialResult.hasError)
                {
                    LoadingManager.instance.HideLoading();
                    Debug.Log(string.Format("<color=red>SkipTutorialAction failed with error: {0}</color>", skipTutorialResult.error.message));
                    task.Success();
                    yield break;
                }

                yield return StartCoroutine(GetMailReward(skipTutorialResult.result.mailUniqueKey));

                //update result
                UserProfileManager.instance.profile.userInfo.nickname = skipTutorialResult.result.nickName;
                UserProfileManager.instance.UpdateGem(skipTutorialResult.result.nowCurrentPlayerHC);
                UserProfileManager.instance.Save();
            }
            else
            {
                // The group id joins the fixed prefix with GameAPIClientImpl.userId. The callback
                // starts one GetMailReward per record key, and the step succeeds without waiting
                // for it.
                GetSharedGroupDataRequest request =
                    new GetSharedGroupDataRequest { SharedGroupId = string.Format("emails_{0}", GameAPIClientImpl.userId), GetMembers = true };
                PlayFabClientAPI.GetSharedGroupData(request, (r) => {
                    Debugger.Log("<color=yellow>GetSharedGroupDataResult</color>");
                    foreach (var recoed in r.Data)
                    {
                        try
                        {
                            StartCoroutine(GetMailReward(recoed.Key));
                        }
                        catch (Exception e)
                        {
                            Debugger.Log("<color=red>exception : </color>" + e.ToString());
                        }
                    }
                }, e => {
                    Debugger.Log("<color=yellow>PlayFabError</color>");
                });
            }
        }

        task.Success();
        yield return null;
    }

    /// <summary>
    /// Reads a Facebook app link, takes the request id from its query, asks the Graph API for that
    /// request's sender and tells the game server the current user accepted that sender's
    /// invitation. A missing session, link, id or sender, or a failed call, ends the step with
    /// Success.
    /// </summary>
    IEnumerator AcceptFacebookInviteTask(Task task)
    {
        Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite Begin</color>"));
        Debugger.Log(string.Format("<color=magenta>Initialized = {0}, IsLoggedIn = {1}, AccessToken = {2}</color>", FB.IsInitialized, FB.IsLoggedIn, AccessToken.CurrentAccessToken == null ? "null" : AccessToken.CurrentAccessToken.ToString()));
        if (!FB.IsInitialized || !FB.IsLoggedIn || AccessToken.CurrentAccessToken == null) {
            task.Success();
            yield break;
        }

        IAppLinkResult linkResult = null;
        FB.GetAppLink(ll => {
            OnFacebookResult(ll);
            linkResult = ll;
        });

        while (linkResult == null) {
            yield return null;
        }

        if (linkResult.Error != null || linkResult.Url == null) {
            task.Success();
            yield break;
        }

        Debugger.Log(string.Format("<color=magenta>Url = {0}</color>", linkResult.Url ?? "null"));

        string requestId = string.Empty;
        try {
            var uri = new Uri(linkResult.Url);
            var query = uri.Query;
            // Example: a query of "?request_ids=123&ref=x" finds the key, the '=' after it and the
            // next '&', and yields "123"; without an '&' the value runs to the end of the query.
            int startIndex = query.IndexOf("request_ids");
            string rids = string.Empty;
            if (startIndex >= 0) {
                int beginIndex = query.IndexOf('=', startIndex);
                // IndexOf returns -1 when no '=' follows, which fails this test and leaves
                // requestId empty.
                if (beginIndex >= startIndex) {
                    int endIndex = query.IndexOf('&', beginIndex);
                    if (endIndex < 0) {
                        endIndex = query.Length;
                    }
                    requestId = query.Substring(beginIndex + 1, endIndex - beginIndex - 1);
                }
            }
        }
        catch (Exception e) {
            // A malformed URL throws in the Uri constructor; the id is reset so the step ends
            // quietly below.
            requestId = string.Empty;
            Debugger.Log(string.Format("<color=magenta>Eception {0}</color>", e.Message));
        }

        Debugger.Log(string.Format("<color=magenta>RequestId = {0}</color>", requestId ?? "null"));

        if (string.IsNullOrEmpty(requestId)) {
            task.Success();
            yield break;
        }

        IGraphResult requestResult = null;
        FB.API(requestId, HttpMethod.GET, rl => {
            OnFacebookResult(rl);
            requestResult = rl;
        });
        while (requestResult == null) {
            yield return null;
        }

        if (requestResult.Error != null) {
            task.Success();
            yield break;
        }

        string fromId = string.Empty;
        string fromName = string.Empty;
        // The sender comes from the "from" object of the Graph result; a missing or non-dictionary
        // value leaves fromId empty.
        if (requestResult.ResultDictionary != null && requestResult.ResultDictionary.ContainsKey("from")) {
            Dictionary<string, object> from = requestResult.ResultDictionary["from"] as Dictionary<string, object>;
            if (from != null && from.ContainsKey("id")) {
                fromId = (string)from["id"];
                if (from.ContainsKey("name")) {
                    fromName = (string)from["name"];
                }
            }
        }

        Debugger.Log(string.Format("<color=magenta>fromId = {0}, fromName = {1}</color>", fromId, fromName));

        if (string.IsNullOrEmpty(fromId)) {
            task.Success();
            yield break;
        }

        var param = new FacebookAcceptFriendInvitationParameter();
        param.senderId = fromId;
        param.recipientId = AccessToken.CurrentAccessToken.UserId;

        var result = NetworkManager.instance.SendMessage<IFacebookAcceptFriendInvitationAPI, FacebookAcceptFriendInvitationParameter, FacebookAcceptFriendInvitationResult>(param, null, null, true);
        yield return StartCoroutine(result);

        if (result.hasError) {
            Debugger.Log(string.Format("<color=magenta>FacebookAcceptFriendInvitationAPI failed with error: {0}</color>", result.error.message));
            task.Success();
            yield break;
        }

        yield return null;

        task.Success();
    }


    /// <summary>
    /// Asks the server for invitation rewards, stores the invitation records and success count,
    /// applies items and inventory, merges the reward items by id, logs them to analytics, and
    /// opens each reward box found in the inventory, keeping what each box gave for display. The
    /// step never calls Error.
    /// </summary>
    IEnumerator GetFacebookInviteRewardTask(Task task) {
        Debugger.Log(string.Format("<color=magenta>GetFacebookInviteRewardTask Begin</color>"));
        var param = new FacebookGetInvitationRewardParameter();

        var result = NetworkManager.instance.SendMessage<IFacebookGetInvitationRewardAPI, FacebookGetInvitationRewardParameter, FacebookGetInvitationRewardResult>(param, null, null, true);
        yield return StartCoroutine(result);

        if (result.hasError) {
            Debugger.Log(string.Format("<color=magenta>FacebookGetInvitationRewardAPI failed with error: {0}</color>", result.error.message));
            task.Success();
            yield break;
        }

        var successRecords = result.result.records.FindAll(o => true == o.gotReward);
        UserProfile.current.gameInfo.facebookInvitationRewardInfos = result.result.records;
        // The success count is the number of records whose gotReward is true.
        UserProfile.current.gameInfo.facebookInvitationSuccessCount = successRecords == null ? 0 : successRecords.Count;

        if (result.result.rewardItems == null || result.result.rewardItems.Count == 0) {
            Debugger.Log(string.Format("<color=magenta>No reward box in the inventory.</color>"));
            task.Success();
            yield break;
        }

        UserProfileManager.instance.UpdateItems(result.result.items);
        UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
        UserProfileManager.instance.Save();

        var attachments = result.result.rewardItems;
        var inventoryItems = UserProfile.current.gameInfo.inventoryItems;

        // Merges duplicates by id. Example: rewards A×1, B×2, A×3 become A with count 4 and B with
        // count 2.
        Dictionary<string, int> tempItems = new Dictionary<string, int>();
        {
            int i = 0;
            while (i < attachments.Count)
            {
                ItemInfo itemInfo = attachments[i];
                if (tempItems.ContainsKey(itemInfo.id))
                {
                    tempItems[itemInfo.id] += itemInfo.count;
                }
                else
                {
                    tempItems[itemInfo.id] = itemInfo.count;
                }
                ++i;
            }
        }
        _facebookInviteRewardItems.Clear();
        foreach (var pair in tempItems) {
            ItemType t = ItemTypeUtilty.GetType(pair.Key);
            // Item1 starts empty and is filled below with the uid of the first inventory entry
            // whose id matches; the type comes from ItemTypeUtilty and the name is the type's
            // text.
            _facebookInviteRewardItems.Add(new Tuple<string, ItemInfo>(string.Empty, new ItemInfo(){id = pair.Key, count = pair.Value, type = t, name = t.ToString()}));
        }
        // The id joins the account id with hour, minute, second and millisecond without
        // separators. Example: 9:05:07.042 gives "95742" after the underscore. Every analytics row
        // of this claim shares it.
        string tx_id = "facebook_invite_reward" + UserProfile.current.account.id + "_" + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
        {
            int i = 0;
            while (i < _facebookInviteRewardItems.Count)
            {
                var itemInfo = _facebookInviteRewardItems[i];
                foreach (var pair in inventoryItems)
                {
                    if (itemInfo.Item2.id == pair.Value.id)
                    {
                        itemInfo.Item1 = pair.Value.uid;
                        break;
                    }
                }
                AnalyticsLogger.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.INVITED_PLAYER_LEVEL_3, AnalyticsLogger.EItemFrom.REWARD,
                    AnalyticsLogger.EItemTo.INVENTORY, null, null, ItemTypeUtilty.GetItemUni(itemInfo.Item2.id), false, itemInfo.Item2.id, ItemTypeUtilty.GetItemType(itemInfo.Item2.id).ToString(), itemInfo.Item2.count, tx_id);
                ++i;
            }
        }

        var gemItem = _facebookInviteRewardItems.Find(o => o.Item2.type == ItemType.Gem);
        if (gemItem != null) {
            UserProfile.current.gameInfo.gem -= gemItem.Item2.count;
        }

        // Boxes are opened only when the server also returned inventory items.
        if (result.result.inventoryItems == null || result.result.inventoryItems.Count == 0) {
            Debugger.Log(string.Format("<color=magenta>No reward box in the inventory.</color>"));
            task.Success();
            yield break;
        }

        _facebookInviteOpenRewardBoxInfos.Clear();
        // Only box items that found a uid are opened, once per unit of count; the inner loop stops
        // when the inventory entry is gone or at zero, and a failed open is skipped.
        for (int i = 0; i < _facebookInviteRewardItems.Count; ++i) {
            var info = _facebookInviteRewardItems[i];
            if (info.Item2.type != ItemType.Box || string.IsNullOrEmpty(info.Item1)) {
                continue;
            }
            for (int j = 0; j < info.Item2.count; ++j) {
                InventoryItem inventoryItem = null;
                if (!UserProfile.current.gameInfo.inventoryItems.TryGetValue(info.Item1, out inventoryItem) || inventoryItem.count <= 0) {
                    break;
                }
                var param1 = new OpenRewardBoxParameter();
                param1.uid = inventoryItem.uid;
                param1.id = inventoryItem.id;

                var result1 = NetworkManager.instance.SendMessage<IOpenRewardBoxAPI, OpenRewardBoxParameter, OpenRewardBoxResult>(param1, null, null, true);
                yield return StartCoroutine(result1);

                if (result1.hasError) {
                    continue;
                }
                var rewardItems = new List<ItemInfo>();
                rewardItems.AddRange(result1.result.rewardItems);
                var unlockedDobbles = new List<string>();
                var unlockedPowers = new List<string>();
                // The dobble and power keys are captured before the update and compared with the
                // keys afterwards; the difference is what this box unlocked.
                var doubleSet = new HashSet<string>(UserProfile.current.gameInfo.dobbleInfos.Keys);
                var powerSet = new HashSet<string>(UserProfile.current.gameInfo.powerInfos.Keys);

                UserProfileManager.instance.UpdateItems(result1.result.items);
                UserProfileManager.instance.UpdateInventory(result1.result.inventoryItems);
                UserProfileManager.instance.Save();

                var doubleSetN = new HashSet<string>(UserProfile.current.gameInfo.dobbleInfos.Keys);
                var powerSetN = new HashSet<string>(UserProfile.current.gameInfo.powerInfos.Keys);
                doubleSetN.ExceptWith(doubleSet);
                powerSetN.ExceptWith(powerSet);
                unlockedDobbles.AddRange(doubleSetN);
                unlockedPowers.AddRange(powerSetN);

                // Boxes that returned no items are not added to the display list.
                if (rewardItems.Count > 0) {
                    _facebookInviteOpenRewardBoxInfos.Add(new Tuple<List<string>, List<string>, List<ItemInfo>>(unlockedDobbles, unlockedPowers, rewardItems));
                }
                foreach (var it in rewardItems)
                {
                    AnalyticsLogger.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.INVITED_PLAYER_LEVEL_3, AnalyticsLogger.EItemFrom.REWARD,
                        AnalyticsLogger.EItemTo.INVENTORY, null, null, ItemTypeUtilty.GetItemUni(it.id), false, it.id, ItemTypeUtilty.GetItemType(it.id).ToString(), it.count, tx_id);
                }

            }
        }

        task.Success();
        yield break;
    }
    /// <summary>
    /// Shows 90 percent, logs sync timings, keeps the login UI's root across the scene change so
    /// its progress bar stays visible, and loads MainScenes asynchronously. When the load is done
    /// and the bar shows 100 percent, it waits briefly, destroys the login UI, logs asset timings,
    /// succeeds and marks loading finished.
    /// </summary>
    IEnumerator NavigateToMainSceneTask(Task task)
    {
        yield return null;
        UpdateMessage(LocalizationManager.Get("LOC_LOADLEVEL"));
        UpdateProgress(90);

        _severSyncWatch.Stop();
        Debugger.Log(string.Format("<color=yellow>Login to Main sever sync time {0:F2} seconds</color>", _severSyncWatch.Elapsed.TotalSeconds));
        Debug.Log(string.Format("<color=yellow>Network takes {0:F2} seconds</color>", _watch.Elapsed.TotalSeconds));

        AnalyticsLogger.instance.LogLoadingTime(AnalyticsLogger.EScreenType.LOGIN_SCENE, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ELoadingType.server_sync, _severSyncWatch.Elapsed.TotalSeconds);

        // Without DontDestroyOnLoad the login UI would be unloaded with LoginScene, and the
        // progress updates below would find no bar.
        DontDestroyOnLoad(login.transform.root.gameObject);
        _localAssetWatch.Reset();
        _localAssetWatch.Start();

        AsyncOperation op = SceneManager.LoadSceneAsync("MainScenes");
        while (!op.isDone)
        {
            // Maps the load's 0 to 1 progress onto 90 to 100 percent. Example: op.progress 0.5
            // shows 95.
            UpdateProgress((int)(90 + op.progress * 10));
            yield return null;
        }
        _localAssetWatch.Stop();
        UpdateProgress(100);
        while (login.progressBar.progress < 100)
        {
            yield return null;
        }
        // WaitForSeconds uses scaled time, unlike the real-time waits elsewhere in this class.
        yield return new WaitForSeconds(0.3f);
        yield return null;
        Destroy(login.transform.root.gameObject);
        AnalyticsLogger.instance.LogLoadingTime(AnalyticsLogger.EScreenType.LOGIN_SCENE, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ELoadingType.local_assets, _localAssetWatch.Elapsed.TotalSeconds);
        Debug.Log(string.Format("<color=yellow>Login to main load asset time {0:F2} seconds</color>", _localAssetWatch.Elapsed.TotalSeconds));
        Debug.Log(string.Format("<color=yellow>Total loading takes {0:F2} seconds</color>", _watch.Elapsed.TotalSeconds));
        task.Success();
        _loaded = true;
        _loading = false;

        // The cached UI was destroyed above, so the cache is cleared and the login property
        // searches again next time.
        _login = null;
        yield return null;
    }

    /// <summary>
    /// Logs the fields of a Facebook SDK result; AcceptFacebookInviteTask passes it the app link
    /// and Graph results.
    /// </summary>
    void OnFacebookResult(IResult result) {
        Debugger.Log(string.Format("<color=magenta>OnFacebookResult Begin</color>"));
        Debugger.Log(string.Format("<color=magenta>IResult = {0}</color>", result == null ? "null" : result.ToString()));
        if (result != null) {
            if (result.Error == null) {
                Debugger.Log(string.Format("<color=magenta>Error = {0}</color>", "null"));
            }
            else {
                Debugger.Log(string.Format("<color=magenta>Error = {0}</color>", result.Error));
            }

            if (result.RawResult == null) {
                Debugger.Log(string.Format("<color=magenta>RawResult = {0}</color>", "null"));
            }
            else {
                Debugger.Log(string.Format("<color=magenta>RawResult = {0}</color>", result.RawResult));
            }

            Debugger.Log(string.Format("<color=magenta>Cancelled = {0}</color>", result.Cancelled));

            if (result.ResultDictionary == null) {
                Debugger.Log(string.Format("<color=magenta>ResultDictionary = {0}</color>", null));
            }
            else {
                Debugger.Log(string.Format("<color=magenta>ResultDictionary = {0}</color>", result.ResultDictionary.ToString()));
                foreach (var kv in result.ResultDictionary) {
                    Debugger.Log(string.Format("<color=magenta>{0} = {1}</color>", kv.Key, kv.Value.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Claims the attachments of one mail and applies the returned items and inventory to the
    /// profile; a failed claim is only logged.
    /// </summary>
    IEnumerator GetMailReward(string mailUniqueKey)
    {
        List<ItemInfo> items = new List<ItemInfo>();

        GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
        gmaParam.mailIds.Add(mailUniqueKey);
        var gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam, null, null, true);
        yield return StartCoroutine(gmaResult);

        if (gmaResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get mail attachments failed!</color>"));
            yield break;
        }

        UserProfileManager.instance.UpdateItems(gmaResult.result.items);
        UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
        UserProfileManager.instance.Save();
    }

    /// <summary>
    /// Refreshes LinkedAccountInfo.playrealName when the account has a PlayReal id: it connects to
    /// get an access token, looks the user up by the user id derived from the PlayReal id, and
    /// keeps the old name when a call fails or the username is empty.
    /// </summary>
    IEnumerator RunGetPlayRealAccountInfo()
    {
        if (string.IsNullOrEmpty(LinkedAccountInfo.playrealId))
        {
            yield break;
        }

        string userId = PlayRealUtils.GetUserId(LinkedAccountInfo.playrealId);

        ConnectParameter conParam = new ConnectParameter();

        var conAsync = NetworkManager.instance.SendMessageWithAPI<ConnectParameter, ConnectResult, NetError>(PlayRealAPI.ConnectN, conParam, null, null, true, 0, false, (e) => 
        {
            return false;
        });

        yield return StartCoroutine(conAsync);
        if (conAsync.hasError)
        {
            Debug.Log(conAsync.error.message);
            yield break;
        }

        GetUserByUserIdParameter getParam = new GetUserByUserIdParameter();
        getParam.accessToken = conAsync.result.accessToken;
        getParam.userId = userId;
        var getAsync = NetworkManager.instance.SendMessageWithAPI<GetUserByUserIdParameter, GetUserResult, NetError>(PlayRealAPI.GetUserByUserIdN, getParam, null, null, true, 0, false, (e) => 
        {
            return false;
        });

        yield return StartCoroutine(getAsync);
        if (getAsync.hasError)
        {
            Debug.Log(getAsync.error.message);
            yield break;
        }

        if (getAsync.result.user != null && !string.IsNullOrEmpty(getAsync.result.user.username))
        {
            LinkedAccountInfo.playrealName = getAsync.result.user.username;
            Debug.Log(string.Format("UserName {0}",getAsync.result.user.username));
        }
    }
    
    /// <summary>
    /// Walks the inventory: unlimited-energy items are applied and consumed one unit at a time,
    /// stacks whose id starts with Bx_ are opened unit by unit, and pack items are consumed whole
    /// and their purchase data repaired. Results are collected during the walk and applied to the
    /// profile afterwards. The step never calls Error.
    /// </summary>
    IEnumerator RunRetryOpenInventoryBox(Task task)
    {
        yield return null;

        int count = 0;

        List<string> toBeDeleteInventory = new List<string>();
        List<List<ItemInfo>> toUpdateItems = new List<List<ItemInfo>>();
        List<List<InventoryItem>> toUpdateInventorys = new List<List<InventoryItem>>();

        foreach (var item in UserProfile.current.gameInfo.inventoryItems)
        {
            if (item.Value.id.StartsWith("Unlimited_Energy"))
            {
                for(int pot = 0;pot <item.Value.count;pot++)
                {
                    // The catalog entry's custom data is JSON; a TIME key gives the duration,
                    // parsed as a long and passed to EnergyManager.BuyUnlimitedEnergy.
                    CatalogItem catalogItem = ShopDataManager.instance.EnergyCatalogItemDic[item.Value.id];
                    JsonData data = LitJson.JsonMapper.ToObject(catalogItem.CustomData);
                    if (data.Keys.Contains("TIME"))
                    {
                        string strTime = (string)data["TIME"];
                        long time = long.Parse(strTime);
                        EnergyManager.instance.BuyUnlimitedEnergy(time);
                    }

                    var consumeItemParameter = new ConsumeItemParameter();

                    consumeItemParameter.uid = item.Value.uid;
                    consumeItemParameter.id = item.Value.id;
                    consumeItemParameter.count = 1;

                    var consumeRecharageResult = NetworkManager.instance.SendMessage<IConsumeItemAPI, ConsumeItemParameter, ConsumeItemResult>(consumeItemParameter, null, null, true);
                    yield return StartCoroutine(consumeRecharageResult);

                    // The first failed consume ends the step at once with Success.
                    if (consumeRecharageResult.hasError)
                    {
                        Debugger.Log(string.Format("Consume item failed. with error {0}", consumeRecharageResult.error.message));
                        task.Success();
                        yield break;
                    }
                    toUpdateInventorys.Add(new List<InventoryItem> { consumeRecharageResult.result.item });
                    Debugger.Log("Consume item success.");
                }
            }
            if (item.Value.id.StartsWith("Bx_"))
            {
                count = 0;
                for(int man = 0;man < item.Value.count;man++)
                {
                    OpenRewardBoxParameter param = new OpenRewardBoxParameter();
                    param.uid = item.Value.uid;
                    param.id = item.Value.id;

                    var result = NetworkManager.instance.SendMessage<IOpenRewardBoxAPI, OpenRewardBoxParameter, OpenRewardBoxResult>(param, null, null, true);
                    yield return StartCoroutine(result);

                    // A failed open decrements man so the same unit is tried again; count holds
                    // successes. Example: a stack of 3 needs three successful opens before count
                    // equals 3 and the key is queued for removal.
                    if (result.hasError)
                    {
                        Debug.Log(string.Format("<color=red>Reopen box failed!</color>"));
                        man--;
                    }
                    else
                    {
                        Debug.Log(string.Format("<color=green>Reopen box success!</color>"));
                        count++;
                        toUpdateItems.Add(result.result.items);
                        toUpdateInventorys.Add(result.result.inventoryItems);
                    }
                    if( count == item.Value.count)
                    {
                        toBeDeleteInventory.Add(item.Key);
                    }
                }
            }

            // Pack items are consumed in one call with the whole stack count; whatever the result,
            // each pack XML entry whose packId matches has its activity's purchase data repaired
            // through IAPManager.
            if (item.Value.id.StartsWith("com_nordadex_digital_spotitduel") || item.Value.id.StartsWith("shop_offer"))
            {
                Debug.Log(string.Format("<color=red>Has packer in inventory</color>"));

                List<ItemInfo> items = new List<ItemInfo>();
                IConsumeItemAPI api = NetAPI.GetAPI<IConsumeItemAPI>();
                var param = new ConsumeItemParameter();

                param.uid = item.Value.uid;
                param.id = item.Value.id;
                param.count = item.Value.count;

                var result = api.Execute(param);
                yield return StartCoroutine(result);

                if (result.hasError)
                {
                    Debug.Log(string.Format("<color=red>consume packer failed!</color>"));
                }
                else
                {
                    Debug.Log(string.Format("<color=green>consume packer success!</color>"));
                }

                foreach (var shopPack in ShopDataManager.instance.PackXmlDic.Values)
                {
                    if(shopPack.packId == item.Value.id)
                    {
                        string activityId = shopPack.id;
                        IAPManager.instance.RepairPurchaseDataToServer(activityId);
                    }
                }
            }
        }

        // Removals happen here because removing from the dictionary inside the foreach over it
        // would make the enumerator throw. Keys go first, then item lists, then inventory lists,
        // then one save.
        yield return null;

        foreach (var key in toBeDeleteInventory)
        {
            UserProfile.current.gameInfo.inventoryItems.Remove(key);
        }

        foreach (var items in toUpdateItems)
        {
            UserProfileManager.instance.UpdateItems(items);
        }

        foreach (var inventorys in toUpdateInventorys)
        {
            UserProfileManager.instance.UpdateInventory(inventorys);
        }
        UserProfileManager.instance.Save();

        task.Success();
    }

    /// <summary>
    /// Waits for the remote notification id from NotificationManager and stores it in PlayFab user
    /// data under PushNotificationId, sending an empty string when the id is null; it ends when
    /// either the success or the error callback has run.
    /// </summary>
    IEnumerator RunInitializeOneSignal()
    {
        yield return null;
        bool finished = false;
        string nid = null;
        string ntoken = null;

        NotificationManager.instance.GetRemoteNotificationId((nuid) => {
            nid = nuid;
            finished = true;
        });

        while (!finished)
        {
            yield return null;
        }
        Debugger.Log(string.Format("<color=red>notification userId {0} pushtoken {1}</color>", nid ?? string.Empty, ntoken ?? string.Empty));

        // 上传 notification id
        {
            Debugger.Log(string.Format("<color=green>begin upload notification id</color>"));
            UpdateUserDataRequest uuRequest = new UpdateUserDataRequest();
            uuRequest.Data = new Dictionary<string, string>();
            Debugger.Log(string.Format("<color=green>notification id {0}</color>", nid ?? string.Empty));
            uuRequest.Data["PushNotificationId"] = nid ?? string.Empty;

            UpdateUserDataResult uuResult = null;
            PlayFabError uuError = null;

            SafePlayFabClientAPI.UpdateUserData(uuRequest, (r) => {
                Debugger.Log(string.Format("<color=green>upload notification id result</color>"));
                uuResult = r;
            }, (e) => {
                Debugger.Log(string.Format("<color=green>upload notification id error {0}</color>", e.ErrorMessage));
                uuError = e;
            }, typeof(IUploadNotificationIdAPI).Name);

            while (uuError == null && uuResult == null)
            {
                yield return null;
            }
            Debugger.Log(string.Format("<color=green>end upload notification id</color>"));
        }
    }

    #endregion

    #region Utilities
    /// <summary>
    /// Does nothing when no login UI is found, so steps can report progress before LoginScene loads
    /// or after the UI is destroyed.
    /// </summary>
    void UpdateProgress(int percent)
    {
        if (login != null)
        {
            login.progressBar.UpdateProgress(percent);
        }
    }

    /// <summary>
    /// Same null guard as UpdateProgress, for the status text.
    /// </summary>
    void UpdateMessage(string message)
    {
        if (login != null)
        {
            login.progressBar.UpdateMessage(message);
        }
    }
    #endregion
}
