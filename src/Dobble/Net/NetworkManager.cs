/*
 * NetworkManager is a singleton that sends network requests as coroutines and gives the caller an
 * AsyncResult to yield on, with optional success and error callbacks. Both entry points start an
 * internal coroutine that runs one attempt, waits for it, and then either finishes the shared
 * AsyncResult or shows a retry dialog and loops. An authentication failure sends the player back
 * to the login scene after logging out. In the typed path, a cloud-script revision mismatch does
 * the same, but only in MainScenes. The offline flag, the revision pair and the token fields are
 * the state shared between requests and the helper coroutines.
 */
namespace Dobble.Net
{
    using System.Collections;
    using UnityEngine;
    using WelviNor;
    using PlayFabWWWAPI;
    using System;
    using UnityEngine.Advertisements;
    using PlayFab;
    using PlayFab.ClientModels;

    /* All of message related to Dobble.Net should be host in this class
     * message will be send via this class
     * and notify result are send back via callback
     */
    public class NetworkManager : MonoSingleton<NetworkManager>
    {
        /// <summary>
        /// Return false to take over an error: the error callback runs and the request ends with no
        /// dialog or retry. Return true to let the default handling (logging, dialog, retry or
        /// finish) continue.
        /// </summary>
        public delegate bool CustomErrorHandler(NetError error);

        /// <summary>
        /// Set to true by GotoOfflineMode and back to false when the player accepts the login
        /// prompt in OfflineCheck.
        /// </summary>
        public bool offline = false;

        /// <summary>
        /// Revision compared against cloudScriptsRevision after every typed request. With the
        /// defaults (0 here, -1 below) the two differ, so both must be set to the same value before
        /// requests are made in MainScenes.
        /// </summary>
        private int m_iCurCloudScriptRevision;
        public int cloudScriptsRevision = -1;
        public int curCloudScriptRevision { get { return m_iCurCloudScriptRevision; } set { m_iCurCloudScriptRevision = value; } }

        /// <summary>
        /// facebookToken and titleId feed LoginWithFacebook. playfabToken is filled by a successful
        /// LoginWithFacebook and read by UnlinkFacebook, so the login must finish first.
        /// </summary>
        string facebookToken = string.Empty;
        string playfabToken = string.Empty;
        string titleId = string.Empty;
        // -------------------
        // Public Memebers
        // -------------------
        public AsyncResult<ParameterType, ResultType, NetError> SendMessage<ApiType, ParameterType, ResultType>(ParameterType param, NetResultCallback<ResultType> resultCallback = null, NetworkErrorCallback<NetError> errorCallback = null, bool showErrorMessage = true, int reconnectNum = 0, bool checkOffline = false, CustomErrorHandler customErrorHandler = null)
            where ApiType : INetGameAPI<ParameterType, ResultType, NetError>
            where ParameterType : NetParameter
            where ResultType : NetResult
        {
            // The result object is returned before any network work happens. The coroutine fills
            // result, error and finished later, so callers must yield on it or poll finished
            // before reading it.
            AsyncResult<ParameterType, ResultType, NetError> result = new AsyncResult<ParameterType, ResultType, NetError>();

            StartCoroutine(SendMessageInternal <ApiType, ParameterType, ResultType>(result,param, resultCallback, errorCallback, showErrorMessage, reconnectNum, checkOffline, customErrorHandler));

            return result;
        }
        /// <summary>
        /// Same contract as SendMessage, but the request is any method taking the parameter plus
        /// success and error callbacks, such as a PlayFab call, instead of an API type resolved by
        /// NetAPI.
        /// </summary>
        public AsyncResult<ParameterType, ResultType, ErrorType> SendMessageWithAPI<ParameterType, ResultType, ErrorType>(Action<ParameterType, NetResultCallback<ResultType>, NetworkErrorCallback<ErrorType>> api, ParameterType param, NetResultCallback<ResultType> resultCallback = null, NetworkErrorCallback<ErrorType> errorCallback = null, bool showErrorMessage = true, int reconnectNum = 0, bool checkOffline = false, CustomErrorHandler customErrorHandler = null)
        where ParameterType : NetParameter
        where ResultType : NetResult
        where ErrorType : NetError
        {
            // As in SendMessage, this object is handed back empty and completed by
            // SendMessageWithAPIInternal.
            AsyncResult<ParameterType, ResultType, ErrorType> result = new AsyncResult<ParameterType, ResultType, ErrorType>();

            StartCoroutine(SendMessageWithAPIInternal(result, api, param, resultCallback, errorCallback, showErrorMessage, reconnectNum, checkOffline, customErrorHandler));

            return result;
            
        }
        /// <summary>
        /// Asks the player whether to leave offline play and log in; it does nothing if the other
        /// button is chosen.
        /// </summary>
        public IEnumerator OfflineCheck()
        {
            // AsyncDialogResult is yielded on below, so this coroutine blocks until the callback
            // sets clicked.
            AsyncDialogResult dr = new AsyncDialogResult();
            MessageBox mb = MessageBox.Show("Title", string.Format("This Feature need you login, Do you want login?"), MBType.YesNo, "OK", "Cancel");

            // The dialog reports its button through onResult; storing it in dr is what lets the
            // wait below end.
            mb.onResult = (MessageBox box, MBButton btnId) =>
            {
                dr.clicked = btnId;
            };
               
            yield return StartCoroutine(dr);
                
            // Only Option1 clears the offline flag and loads the login scene synchronously.
            if(dr.clicked == MBButton.Option1)
            {
                offline = false;
                Application.LoadLevel("LoginScene");
            }
        }
        // -------------------
        // private Memebers
        // -------------------
        IEnumerator SendMessageInternal<ApiType, ParameterType, ResultType>(AsyncResult<ParameterType, ResultType, NetError> result, ParameterType param, NetResultCallback<ResultType> resultCallback, NetworkErrorCallback<NetError> errorCallback, bool showErrorMessage, int reconnectNum, bool checkOffline, CustomErrorHandler customHandler)
            where ApiType : INetGameAPI<ParameterType, ResultType, NetError>
            where ParameterType : NetParameter
            where ResultType : NetResult
        {
            // The typed path: the API instance comes from NetAPI by its interface type, and param
            // is reused unchanged for every retry.
            ApiType api = NetAPI.GetAPI<ApiType>();

            // gamePaused and errorLoged start false and reConnectTryNum copies reconnectNum; the
            // retry loop itself has no attempt limit and ends only through yield break.
            AsyncResult<ParameterType, ResultType, NetError> asyncResult = null;
            // One handle is reused for every dialog in this request, which is why each dialog
            // first calls handle.Reset().
            AsyncHandle handle = new AsyncHandle();
            bool gamePaused = false;
            bool errorLoged = false;
            int reConnectTryNum = reconnectNum;

            // Each pass is one attempt. Failures that show a retry dialog or wait one second fall
            // through to the next pass and send the same request again.
            while (true)
            {
                // Execute returns a fresh AsyncResult per attempt, which is yielded on until the
                // API marks it finished.
                asyncResult = api.Execute(param);
                yield return StartCoroutine(asyncResult);
               
                // This check runs after every attempt, before the error is examined, and outside
                // MainScenes a mismatch is ignored.
                if (m_iCurCloudScriptRevision != cloudScriptsRevision)
                {
                    if (Application.loadedLevelName == "MainScenes")
                    {
                        // Time.timeScale 0 freezes gameplay while the forced-login message is up.
                        // It is set back to 1 only after the player confirms.
                        Time.timeScale = 0;
                        handle.Reset();
                        MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_FORCELOGIN_TITLE"), LocalizationManager.Get("LOC_FORCELOGIN"), MBType.OK, LocalizationManager.Get("LOC_OK"));

                        mb.onResult = delegate (MessageBox box, MBButton btnId)
                        {
                            handle.data = (object)btnId;
                            handle.finished = true;
                        };

                        // Waits for the OK button, then clears resources, logs out and loads the
                        // login scene asynchronously. The loop carries on with the current
                        // response below rather than stopping here.
                        yield return StartCoroutine(handle);

                        ResourceManager.instance.Reset();
                        LoginManager.instance.Logout();
                        Time.timeScale = 1;
                        Application.LoadLevelAsync("LoginScene");
                    }
                }

                // Success: the caller's callback runs before the shared result is marked finished,
                // so code waiting on the result sees the callback's side effects.
                if (asyncResult.error == null)
                {
                    if (resultCallback != null)
                    {
                        resultCallback(asyncResult.result);
                    }
                    result.result = asyncResult.result;
                    result.error = asyncResult.error;
                    result.finished = true;
                    
                    // Resumes a battle only if this request paused it and the battle is still in
                    // the PAUSING state.
                    if (gamePaused == true && Application.loadedLevelName == "MainScenes")
                    {
                     
                        if (BattleManager.Instance.gameState == BattleManager.EGameState.PAUSING)
                        {
                            gamePaused = false;
                            BattleManager.Instance.ResumeGame();
                        }
                    }
                    yield break;
                }
                // An expired or missing login is not retried. After the dialog the player is
                // logged out, the error is stored, and neither callback is called.
                if (asyncResult.error.code == ErrorCode.NotAuthenticated)
                {
                    handle.Reset();
                    MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_ERRMES_TITLE"), LocalizationManager.Get("LOC_SYSTEM_MSG_ERROR_INGAME_TOLOGIN"), MBType.OK, LocalizationManager.Get("LOC_OK"));

                    mb.onResult = delegate (MessageBox box, MBButton btnId)
                    {
                        handle.data = (object)btnId;
                        handle.finished = true;
                    };

                    yield return StartCoroutine(handle);

                    ResourceManager.instance.Reset();
                    LoginManager.instance.Logout();
                    Application.LoadLevelAsync("LoginScene");
                    result.error = asyncResult.error;
                    result.finished = true;
                    yield break;
                }
                // With checkOffline, a network error shows a retry-only dialog and then loops to
                // resend. IsEnableToOffline currently returns true, so only the first two
                // conditions decide this branch.
                if (checkOffline == true &&
                     asyncResult.error.code == ErrorCode.NetworkError &&
                    IsEnableToOffline() == true)
                {
                    {
                        Debugger.Log("time out");
                        handle.Reset();

                        string category = LocalizationManager.Get("LOC_ERRMES_TITLE");

                        // The numeric error code is formatted into the localized message, so the
                        // text must contain a {0} placeholder.
                        string message = string.Format(LocalizationManager.Get("LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY"), (int)asyncResult.error.code);

                        MessageBox mb = MessageBox.Show(category, message, MBType.OK,
                                                LocalizationManager.Get("LOC_RETRY"));

                        mb.onResult = delegate (MessageBox box, MBButton btnId)
                        {
                            handle.data = (object)btnId;
                            handle.finished = true;
                        };

                        yield return StartCoroutine(handle);
                        // WaitForSecondsRealtime still counts down when Time.timeScale is 0, so
                        // the pause before retrying is not frozen by a paused game.
                        yield return new WaitForSecondsRealtime(1);
                    }
                    
                        
                }
                else
                {
                    // A custom handler that returns false ends the request here with the error;
                    // one that returns true lets the default handling below run.
                    if (customHandler != null && customHandler(asyncResult.error) == false)
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(asyncResult.error);
                        }
                        result.result = asyncResult.result;
                        result.error = asyncResult.error;
                        result.finished = true;
                        yield break;
                    }

                    // With showErrorMessage, the error is logged, an optional retry dialog is
                    // shown, and the request is sent again after one real second. Without it, the
                    // error is reported once and the request ends.
                    if (showErrorMessage)
                    {
                        if (!errorLoged)
                        {
                            // Errors from IUpdateNotificationStatusAPI are not sent to analytics;
                            // the true argument matches the showErrorMessage branch, while the
                            // non-dialog branch passes false.
                            if (!(api is IUpdateNotificationStatusAPI))
                            MonoSingleton<AnalyticsLogger>.instance.LogDebug(true, 
                                                                             AnalyticsLogger.DebugMessageType.Error,
                                                                             asyncResult.error.code.ToString(),
                                                                             asyncResult.error.message,
                                                                             typeof(ApiType).Name);
                        }
                       
                        // A battle counts as running only in MainScenes with the battle session
                        // active and the state INGAME.
                        bool isInBattle = Application.loadedLevelName == "MainScenes" &&
                                          MonoSingleton<GameManager>.instance.battleSession.activeSelf &&
                                          BattleManager.Instance.gameState == BattleManager.EGameState.INGAME;

                        // The dialog is skipped while a level is loading, on the splash scene, or
                        // during a battle. The request is still retried in all three cases, only
                        // silently.
                        if (Application.isLoadingLevel != true && Application.loadedLevelName != "SplashScene" && !isInBattle)
                        {
                           
                            handle.Reset();
                            string locMessage = string.Empty;
                            // Network and internal server errors share one message; every other
                            // code uses the _2 variant. Both receive the numeric code.
                            if (asyncResult.error.code == ErrorCode.NetworkError || asyncResult.error.code == ErrorCode.InternalServerError)
                            {
                                locMessage = "LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY";
                            }
                            else
                            {
                                locMessage = "LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY_2";
                            }
                            MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_ERRMES_TITLE"), 
                                                            string.Format(LocalizationManager.Get(locMessage), (int)asyncResult.error.code), 
                                                            MBType.OK,
                                                            LocalizationManager.Get("LOC_RETRY"));

                            mb.onResult = delegate (MessageBox box, MBButton btnId)
                            {
                                handle.data = (object)btnId;
                                handle.finished = true;
                            };

                            yield return StartCoroutine(handle);
                        }

                        if (Debugger.IsDEBUG)
                        {
                            Debugger.Log(string.Format("<color=red>API {0} Error, Message: {1} Code: {2}</color>", api.ToString(), asyncResult.error.message, asyncResult.error.code.ToString()));
                        }
                       
                        // Real-time delay between attempts so failed requests are not resent every
                        // frame.
                        yield return new WaitForSecondsRealtime(1);
                    }
                    else
                    {
                        // The non-dialog path logs with the flag set to false, calls the error
                        // callback, and finishes without retrying.
                        if (!errorLoged)
                        {
                            if (!(api is IUpdateNotificationStatusAPI))
                            MonoSingleton<AnalyticsLogger>.instance.LogDebug(false, 
                                                                             AnalyticsLogger.DebugMessageType.Error,
                                                                             asyncResult.error.code.ToString(),
                                                                             asyncResult.error.message, 
                                                                             typeof(ApiType).Name);
                        }
                       
                        if (errorCallback != null)
                        {
                            errorCallback(asyncResult.error);
                        }
                        // The partial result is copied along with the error, so callers should
                        // check error before using result.
                        result.result = asyncResult.result;
                        result.error = asyncResult.error;
                        result.finished = true;
                        if (Debugger.IsDEBUG)
                        {
                            Debugger.Log(string.Format("<color=red>API {0} Error, Message: {1} Code: {2}</color>", api.ToString(), asyncResult.error.message, asyncResult.error.code.ToString()));
                        }
                        yield break;
                    }
                }

            }
        }

        /// <summary>
        /// The delegate path: the same decision sequence as SendMessageInternal, without the
        /// cloud-script revision check, and it pauses a running battle instead of staying silent.
        /// </summary>
        IEnumerator SendMessageWithAPIInternal<ParameterType, ResultType, ErrorType>(AsyncResult<ParameterType, ResultType, ErrorType> result, Action<ParameterType, NetResultCallback<ResultType>, NetworkErrorCallback<ErrorType>> api, ParameterType param, NetResultCallback<ResultType> resultCallback, NetworkErrorCallback<ErrorType> errorCallback, bool showErrorMessage, int reconnectNum, bool checkOffline, CustomErrorHandler customHandler)
            where ParameterType : NetParameter
            where ResultType : NetResult
            where ErrorType : NetError
        {
            // This single AsyncResult is shared by every attempt because the success and error
            // lambdas below write into it.
            AsyncResult<ParameterType, ResultType, ErrorType> asyncResult = new AsyncResult<ParameterType, ResultType, ErrorType>();
            AsyncHandle handle = new AsyncHandle();
            bool gamePaused = false;
            bool errorLoged = false;
            int reConnectTryNum = reconnectNum;

            while (true)
            {
                
                // Clearing finished, error and result before each attempt keeps values from the
                // previous attempt from ending the wait early or looking like a success.
                asyncResult.Reset();
                asyncResult.error = null;
                asyncResult.result = null;

                // The success lambda clears error explicitly, so a response counts as successful
                // exactly when error is null after the wait.
                api(param, 
                    (r) =>
                    {
                        asyncResult.result = r;
                        asyncResult.error = null;
                        asyncResult.finished = true;
                    },
                    (e) =>
                    {
                        asyncResult.error = e;
                        asyncResult.finished = true;
                    });

                // Blocks until one of the two callbacks sets finished; a call that never calls
                // back leaves this coroutine waiting.
                yield return StartCoroutine(asyncResult);
                

                if (asyncResult.error == null)
                {
                    if (resultCallback != null)
                    {
                        resultCallback(asyncResult.result);
                    }
                    result.result = asyncResult.result;
                    result.error = asyncResult.error;
                    result.finished = true;
                    
                    // gamePaused is set further down when an error paused a running battle, so a
                    // later successful retry resumes it here.
                    if (gamePaused == true && Application.loadedLevelName == "MainScenes")
                    {
                        if (BattleManager.Instance.gameState == BattleManager.EGameState.PAUSING)
                        {

                            gamePaused = false;
                            BattleManager.Instance.ResumeGame();
                        }
                    }
                    yield break;
                }
                // Same handling as the typed path: dialog, logout, login scene, error stored, no
                // callbacks.
                if (asyncResult.error.code == ErrorCode.NotAuthenticated)
                {
                    handle.Reset();
                    MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_ERRMES_TITLE"), LocalizationManager.Get("LOC_SYSTEM_MSG_ERROR_INGAME_TOLOGIN"), MBType.OK, LocalizationManager.Get("LOC_OK"));

                    mb.onResult = delegate (MessageBox box, MBButton btnId)
                    {
                        handle.data = (object)btnId;
                        handle.finished = true;
                    };

                    yield return StartCoroutine(handle);

                    ResourceManager.instance.Reset();
                    LoginManager.instance.Logout();
                    Application.LoadLevelAsync("LoginScene");
                    result.error = asyncResult.error;
                    result.finished = true;
                    yield break;
                }
                // Here the offline retry requires a logged-in profile rather than
                // IsEnableToOffline. Other errors under checkOffline fall through to the normal
                // handling.
                if (checkOffline == true)
                {
                    if (asyncResult.error.code == ErrorCode.NetworkError &&
                        UserProfile.current != null)
                       
                    {
                        
                        {
                            Debugger.Log("time out");
                            handle.Reset();

                            string category = LocalizationManager.Get("LOC_ERRMES_TITLE");

                            string message = string.Format(LocalizationManager.Get("LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY"), (int)asyncResult.error.code);

                            MessageBox mb = MessageBox.Show(category, message, MBType.OK,
                                                    LocalizationManager.Get("LOC_RETRY"));

                            mb.onResult = delegate (MessageBox box, MBButton btnId)
                            {
                                handle.data = (object)btnId;
                                handle.finished = true;
                            };

                            yield return StartCoroutine(handle);
                            // continue resends at once after the player taps Retry, with no
                            // one-second pause unlike the typed path.
                            continue;
                        }
                    }
                        
                }
                // Same contract as in the typed path: false ends the request with the error
                // callback.
                if (customHandler != null && customHandler(asyncResult.error) == false)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(asyncResult.error);
                    }
                    result.error = asyncResult.error;
                    result.result = asyncResult.result;
                    result.finished = true;
                    yield break;
                }

                if (showErrorMessage)
                {
                    if (!errorLoged)
                    {
                        // Errors are logged under the delegate's method name, which identifies the
                        // call because there is no API type here.
                        MonoSingleton<AnalyticsLogger>.instance.LogDebug(true,
                                                                             AnalyticsLogger.DebugMessageType.Error,
                                                                             asyncResult.error.code.ToString(),
                                                                             asyncResult.error.message,
                                                                             api.Method.Name);
                    }

                    // A running battle is paused so the error dialog does not appear over live
                    // play; gamePaused records that this request did it.
                    if (Application.loadedLevelName == "MainScenes" &&
                        BattleManager.Instance.gameState == BattleManager.EGameState.INGAME)
                    {
                        gamePaused = true;

                        BattleManager.Instance.PauseGame();
                    }
                    if (Application.isLoadingLevel != true && Application.loadedLevelName != "SplashScene")
                    {
                        handle.Reset();
                        // EmptyResult gets no dialog but still takes the one-second wait and retry
                        // below.
                        if (asyncResult.error.code != ErrorCode.EmptyResult)
                        {
                            string locMessage = string.Empty;
                            if (asyncResult.error.code == ErrorCode.NetworkError || asyncResult.error.code == ErrorCode.InternalServerError)
                            {
                                locMessage = "LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY";
                            }
                            else
                            {
                                locMessage = "LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY_2";
                            }

                            MessageBox mb = MessageBox.Show(LocalizationManager.Get("LOC_ERRMES_TITLE"), string.Format(LocalizationManager.Get(locMessage), (int)asyncResult.error.code), MBType.OK, LocalizationManager.Get("LOC_RETRY"));

                            mb.onResult = delegate (MessageBox box, MBButton btnId)
                            {
                                handle.data = (object)btnId;
                                handle.finished = true;
                            };

                            yield return StartCoroutine(handle);
                        }
                        
                    }

                    if (Debugger.IsDEBUG)
                    {
                        Debugger.Log(string.Format("<color=red>API {0} Error, Message: {1} Code: {2}</color>", api.ToString(), asyncResult.error.message, asyncResult.error.code.ToString()));
                    }
                    
                    // Real-time wait, so it still elapses while the battle is paused.
                    yield return new WaitForSecondsRealtime(1);
                }
                else
                {
                    // Without error messages the first failure is logged, reported through
                    // errorCallback, and ends the request.
                    if (!errorLoged)
                    {
                       
                        MonoSingleton<AnalyticsLogger>.instance.LogDebug(false,
                                                                             AnalyticsLogger.DebugMessageType.Error,
                                                                             asyncResult.error.code.ToString(),
                                                                             asyncResult.error.message,
                                                                             api.Method.Name);
                    }

                    if (errorCallback != null)
                    {
                        errorCallback(asyncResult.error);
                    }
                    result.error = asyncResult.error;
                    result.result = asyncResult.result;
                    result.finished = true;
                    if (Debugger.IsDEBUG)
                    {
                        Debugger.Log(string.Format("<color=red>API {0} Error, Message: {1} Code: {2}</color>", api.ToString(), asyncResult.error.message, asyncResult.error.code.ToString()));
                    }
                    yield break;
                }

            }

        }

        /// <summary>
        /// Gate for the offline retry branch in SendMessageInternal; it returns true
        /// unconditionally.
        /// </summary>
        bool IsEnableToOffline()
        {
            return true;
          
        }

        /// <summary>
        /// Switches to offline play: chooses a local profile if none is active, starts energy
        /// tracking, completes the login loading bar and moves to MainScenes.
        /// </summary>
        IEnumerator GotoOfflineMode()
        {

            offline = true;

            // An already active profile is kept as is; only a missing one is rebuilt from local
            // data.
            if (UserProfile.current == null)
            {
                LoginRecord record = LoginRecordManager.instance.Load();
                UserProfile profile = null;
                if (record != null)
                {
                    // The last login record points to a stored profile by its internalId. If that
                    // profile cannot be loaded, the record is deleted so later loads do not fail
                    // the same way.
                    profile = UserProfileManager.instance.Load(record.internalId);

                    if(profile == null)
                    {
                        // 잘못된 기록이 저장 되었다면 지운다.
                        LoginRecordManager.instance.Delete();
                    }
                    else
                    {
                        UserProfile.current = profile;
                    }

                }

                // When there is no record or its profile is missing, the device profile becomes
                // the current profile, so current is never left null here.
                if(profile == null)
                {
                    UserProfile.current = UserProfileManager.instance.deviceProfile;
                }

            }

            // Yields one frame and then waits out any level load so the steps below act on the
            // scene that ends up loaded.
            yield return null;

            Debug.Log("Enter Offline");

            while (Application.isLoadingLevel)
                yield return null;

            // Energy tracking starts only after a profile has been chosen above.
            MonoSingleton<EnergyManager>.instance.StartWork();

            // On the login scene the loading bar is pushed to 100 and the coroutine waits until it
            // reports 100 before switching scenes.
            if (Application.loadedLevelName == "LoginScene")
            {
                var loading = FindObjectOfType<UIControlLoadingProgress>();
                
                if (loading != null)
                {
                    loading.UpdateProgress(100);
                    while (loading.progress < 100)
                        yield return null;
                }
            
            }

            // Loads MainScenes synchronously unless it is already the active scene.
            if (Application.loadedLevelName != "MainScenes")
            {
                Application.LoadLevel("MainScenes");
                yield break;
            }

          
        }
        /// <summary>
        /// Sample use of the typed path: a device-ID login with an empty ID, default dialogs, and
        /// no offline check.
        /// </summary>
        IEnumerator TestMessage()
        {
            LoginWithDeviceIdParameter param = new LoginWithDeviceIdParameter();
            param.deviceId = string.Empty;
            param.deviceModel = SystemInfo.deviceModel;
            param.os = SystemInfo.operatingSystem;

            // Yielding on the returned AsyncResult waits until the internal coroutine marks it
            // finished, after which error decides the outcome.
            var sync = MonoSingleton<NetworkManager>.instance.SendMessage
                <ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>
                (param, null, null, true, 0, false, null);

            yield return StartCoroutine(sync);

            if (sync.error != null)
            {
                Debug.Log("LoginError");
                yield break;
            }

            Debug.Log("LoginSuccess");
            yield return null;
        }
    

    /// <summary>
    /// Sample use of the delegate path, passing an API method directly with all optional arguments
    /// left at their defaults.
    /// </summary>
    IEnumerator TestMessage2()
        {
            ConnectParameter param = new ConnectParameter();

            var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<ConnectParameter, ConnectResult, NetError>
                (WelviNorAPI.ConnectN, param);

            yield return StartCoroutine(sync);

            if(sync.error != null)
            {
                Debug.Log("Connection Error");
                yield break;
            }

            Debug.Log("Connection Result");

            // Only reports whether a token arrived, never the token itself.
            Debug.Log(string.IsNullOrEmpty(sync.result.accessToken) ? "No access token" : "Access token received");
            Debug.Log(sync.result.expiresIn);
            yield return null;
        }

        private void OnGUI()
        {
        }
        /// <summary>
        /// Logs in to PlayFab with the stored Facebook token without creating an account, and keeps
        /// the returned access token for UnlinkFacebook.
        /// </summary>
        IEnumerator LoginWithFacebook()
        {
            // The title ID is set globally before the request because the PlayFab call reads it
            // from PlayFabSettings.
            PlayFabSettings.TitleId = titleId;

            LoginWithFacebookParameter param = new LoginWithFacebookParameter();
            param.facebookToken = facebookToken;
            param.createAccount = false;

            // The custom handler always returns false, so any error ends the request at once with
            // no dialog, logging or retry.
            var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<LoginWithFacebookParameter, LoginResult, NetError>(
               PlayFabAPIWithWWW.instance.LoginWithFacebook, param,
                null, null, true, 0, false, (e) =>
                {
                    return false;
                });

            yield return StartCoroutine(sync);

            if (sync.hasError)
            {
                Debug.Log(sync.error.code);
                Debug.Log(sync.error.message);
                yield break;
            }
            Debug.Log(sync.result.id);
            // Saved for UnlinkFacebook, which sends it as its access token.
            playfabToken = sync.result.accessToken;

            
            Debug.Log("Success");
           
        }

        /// <summary>
        /// Unlinks the Facebook account using the token saved by LoginWithFacebook; errors end the
        /// request immediately through the same always-false handler.
        /// </summary>
        IEnumerator UnlinkFacebook()
        {
            
            UnlinkFacebookAccountParameter param = new UnlinkFacebookAccountParameter();
            param.accessToken = playfabToken;

            var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError>(
               PlayFabAPIWithWWW.instance.UnlinkFacebookAccount, param,
                null, null, true, 0, false, (e) =>
                {
                   
                    
                    return false;
                });

            yield return StartCoroutine(sync);

            if (sync.hasError)
            {
                Debug.Log(sync.error.code);
                Debug.Log(sync.error.message);
                yield break;
            }
        

            Debug.Log("Success");

        }
    }
}
