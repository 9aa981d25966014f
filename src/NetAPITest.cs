/*
 * Draws an IMGUI debug panel where a tester types credentials and ids, then fires single network
 * requests through the NetworkManager singleton. OnGUI picks one of five tab drawers from the
 * toolbar index. Each drawer binds text fields to private string fields and starts a coroutine
 * when one of its buttons is clicked. Every request coroutine builds a parameter object from those
 * fields, waits on the AsyncResult it gets back, logs a colored outcome, and on success writes ids
 * or tokens back into the same fields. Because the fields are shared, a value one call returns
 * becomes input to later calls and appears on every tab that draws it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using Dobble.Net;
using Dobble.WelviNor;
using LoginParameter = Dobble.Net.LoginParameter;
using LoginResult = Dobble.Net.LoginResult;

/// <summary>
/// A Unity component, so Awake and OnGUI only run while it sits on an active GameObject. Coroutines
/// started here stop if that object is disabled or destroyed, so a request in flight would then
/// never log its outcome.
/// </summary>
public class NetAPITest : MonoBehaviour
{
    /// <summary>
    /// Selected tab, 0 to 4, indexing _options. The if chain in OnGUI maps each index to a drawer
    /// by position, so reordering _options without reordering that chain would show the wrong panel
    /// under a label.
    /// </summary>
    private int _currentOptionIndex = 0;
    private readonly string[] _options = new string[] { "Login", "Account", "Functions", "PlayReal", "Utility" };

    /// <summary>
    /// Width of the label column on every tab, in GUI units before the _uiscale matrix is applied.
    /// </summary>
    private int _titleWith = 200;
    /// <summary>
    /// Width of the text fields on the Login and PlayReal tabs. Awake overwrites this 200 with 300
    /// before the first OnGUI, so the drawn width is 300.
    /// </summary>
    private int _variableWith = 200;
    /// <summary>
    /// Inspector slider value, held to 1–3 there. OnGUI writes it into the GUI matrix on every
    /// call, so a change made while playing takes effect on the next GUI pass.
    /// </summary>
    [SerializeField][Range(1, 3)]private float _uiscale = 1.0f;

    /// <summary>
    /// Receives the id returned by the last successful register or login, replacing whatever was
    /// typed. The Login and Utility tabs both bind to this field, so the value shows on both.
    /// </summary>
    private string _playfabId = string.Empty;
    /// <summary>
    /// Read by LoginWithDeviceId. Awake pre-fills it, and it can still be edited on the Login or
    /// Utility tab before pressing the button.
    /// </summary>
    private string _deviceId = string.Empty;
    /// <summary>
    /// Input to LoginWithCustomId and GetPlayRealId, and output of GetPlayFabCustomId. This lets a
    /// PlayReal id be turned into a custom id and then used to log in.
    /// </summary>
    private string _playfabCustomId = string.Empty;
    /// <summary>
    /// Sent by RemoveGenericId and written by GetPlayFabGenericId. Both the Functions and Utility
    /// tabs edit this same field.
    /// </summary>
    private string _playfabGenericId = string.Empty;
    private string _facebookAccessToken = string.Empty;
    /// <summary>
    /// Input to GetPlayFabCustomId, GetPlayFabGenericId and the by-user-id lookups, and output of
    /// GetPlayRealId.
    /// </summary>
    private string _playrealId = string.Empty;
    /// <summary>
    /// Written by PlayRealConnect, both PlayReal logins and PlayRealRefreshToken. The name,
    /// friends, info, partner and info-by-id requests send it as their accessToken.
    /// </summary>
    private string _playrealAccessToken = string.Empty;
    /// <summary>
    /// Written by the PlayReal logins and by PlayRealRefreshToken. PlayRealRefreshToken sends it
    /// back. The by-user-id and by-email lookups put it in their accessToken slot.
    /// </summary>
    private string _playrealRefreshToken = string.Empty;
    /// <summary>
    /// These three fields are bound on the Login tab. RegisterWithUserName sends all three.
    /// LoginWithUserName sends username and password, and LoginWithEmail sends email and password.
    /// </summary>
    private string _playfabUsername = string.Empty;
    private string _playfabEmail = string.Empty;
    private string _playfabPassword = string.Empty;
    /// <summary>
    /// PlayReal credentials from the PlayReal tab. Both PlayReal logins share _playrealPassword and
    /// differ only in which field supplies the login name.
    /// </summary>
    private string _playrealUsername = string.Empty;
    private string _playrealEmail = string.Empty;
    private string _playrealPassword = string.Empty;

    private string _queryPlayfabId = string.Empty;
    private string _queryPlayRealId = string.Empty;
    /// <summary>
    /// The one generic id that GetUserIdsWithGenericIds looks up, edited on the Account tab.
    /// </summary>
    private string _queryPlayfabGenericId = string.Empty;

    /// <summary>
    /// Service name sent by RemoveGenericId. It is set once in Awake, and the Functions tab draws
    /// it with a Label, so it cannot be edited at runtime.
    /// </summary>
    private string _playfabGenericServiceName = string.Empty;


    /// <summary>
    /// Assigned in Awake and sent, together with _playrealPartnerUserId, by the link, unlink and
    /// get-by-partner-user-id requests.
    /// </summary>
    private string _playrealPartnerId = string.Empty;
    /// <summary>
    /// No tab draws a field for this value, so those partner requests send whatever it holds, which
    /// starts empty.
    /// </summary>
    private string _playrealPartnerUserId = string.Empty;

    /// <summary>
    /// Runs once, before the first OnGUI, so the defaults are already in the fields when the panel
    /// first draws. Later edits persist because Awake does not run again.
    /// </summary>
    private void Awake()
    {
        _variableWith = 300;
        // Pre-fills the device id with PlayFab's per-device identifier, so LoginWithDeviceId can
        // be tried without typing anything.
        _deviceId = PlayFab.PlayFabSettings.DeviceUniqueIdentifier;
        // GetUserIdsWithGenericIds sends this same literal directly rather than reading this
        // field.
        _playfabGenericServiceName = "zenmerix";
        _playrealPartnerId = "19";
    }

    /// <summary>
    /// Unity calls this once per GUI event, so the whole panel is rebuilt each time and the button
    /// checks below are re-evaluated on every call.
    /// </summary>
    private void OnGUI()
    {
        // GUI.matrix is a struct, so the scale is set on a copy that is then assigned back. m00
        // and m11 are overwritten rather than multiplied, so the scale never compounds across
        // calls. With _uiscale 2, a 200-wide label covers 400 screen pixels.
        Matrix4x4 a = GUI.matrix;
        a.m00 = a.m11 = _uiscale;
        GUI.matrix = a;

        GUILayout.BeginHorizontal();
        GUILayout.Box("NetAPI Test");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Toolbar returns the clicked index, or the index passed in when nothing was clicked.
        // Assigning the result back is what keeps the selection from one call to the next.
        _currentOptionIndex = GUILayout.Toolbar(_currentOptionIndex, _options);
        // Pushes the toolbar to the left instead of letting the row stretch it.
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // The index order here must match _options: 0 Login, 1 Account, 2 Functions, 3 PlayReal, 4
        // Utility. Any other index draws nothing below the toolbar.
        if (_currentOptionIndex == 0)// login
        {
            DrawLoginAPIUI();
        }
        else if (_currentOptionIndex == 1) // account
        {
            DrawAccountAPIUI();
        }
        else if (_currentOptionIndex == 2) // function
        {
            DrawFunctionsAPIUI();
        }
        else if (_currentOptionIndex == 3) // playreal
        {
            DrawPlayRealAPIUI();
        }
        else if (_currentOptionIndex == 4)//utility
        {
            DrawUtilityAPIUI();
        }
    }

    #region UI
    /// <summary>
    /// Each TextField returns the edited text, which is assigned straight back to its field;
    /// dropping that assignment would throw away every keystroke. Button returns true only for the
    /// click event, so each click starts exactly one new coroutine, and clicking again before it
    /// finishes runs a second request alongside the first.
    /// </summary>
    private void DrawLoginAPIUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Box("Variables");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("PlayFabId:", GUILayout.Width(_titleWith));
        _playfabId = GUILayout.TextField(_playfabId, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("DeviceId:", GUILayout.Width(_titleWith));
        _deviceId = GUILayout.TextField(_deviceId, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("UserName:", GUILayout.Width(_titleWith));
        _playfabUsername = GUILayout.TextField(_playfabUsername, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Email:", GUILayout.Width(_titleWith));
        _playfabEmail = GUILayout.TextField(_playfabEmail, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Password:", GUILayout.Width(_titleWith));
        _playfabPassword = GUILayout.TextField(_playfabPassword, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("CustomId:", GUILayout.Width(_titleWith));
        _playfabCustomId = GUILayout.TextField(_playfabCustomId, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("FacebookAccessToken:", GUILayout.Width(_titleWith));
        _facebookAccessToken = GUILayout.TextField(_facebookAccessToken, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("Functions");
        GUILayout.EndHorizontal();
        // Register sends username, password and email exactly as typed, with none of the empty
        // checks the login coroutines make first.
        if (GUILayout.Button("RegisterWithUserName"))
        {
            StartCoroutine(RegisterWithUserName());
        }
        if (GUILayout.Button("LoginWithDeviceId"))
        {
            StartCoroutine(LoginWithDeviceId());
        }
        if (GUILayout.Button("LoginWithUserName"))
        {
            StartCoroutine(LoginWithUserName());
        }
        if (GUILayout.Button("LoginWithEmail"))
        {
            StartCoroutine(LoginWithEmail());
        }
        if (GUILayout.Button("LoginWithCustomId"))
        {
            StartCoroutine(LoginWithCustomId());
        }
        if (GUILayout.Button("LoginWithFacebookToken"))
        {
            StartCoroutine(LoginWithFacebookToken());
        }
    }

    /// <summary>
    /// These fields are given no width option, so they size to their content instead of using
    /// _variableWith.
    /// </summary>
    private void DrawAccountAPIUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Box("Variables");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("PlayFabId:", GUILayout.Width(_titleWith));
        _queryPlayfabId = GUILayout.TextField(_queryPlayfabId);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("GenericId:", GUILayout.Width(_titleWith));
        _queryPlayfabGenericId = GUILayout.TextField(_queryPlayfabGenericId);
        GUILayout.EndHorizontal();

        // Sends _queryPlayfabGenericId as a one-element list and logs every user id that comes
        // back.
        if (GUILayout.Button("GetUserIdsWithGenericIds"))
        {
            StartCoroutine(GetUserIdsWithGenericIds());
        }
    }

    /// <summary>
    /// The service name is drawn with Label, not TextField, so this tab shows the value Awake set
    /// but cannot change it.
    /// </summary>
    private void DrawFunctionsAPIUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Box("Variables");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("GenericServiceName:", GUILayout.Width(_titleWith));
        // Width _titleWith is used for the value as well as its caption, so a long name is clipped
        // at that width.
        GUILayout.Label(_playfabGenericServiceName, GUILayout.Width(_titleWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("GenericId:", GUILayout.Width(_titleWith));
        _playfabGenericId = GUILayout.TextField(_playfabGenericId);
        GUILayout.EndHorizontal();

        if (GUILayout.Button("RemoveGenericId"))
        {
            StartCoroutine(RemoveGenericId());
        }
    }

    /// <summary>
    /// The token fields are editable, so a token from elsewhere can be pasted in. Connect and the
    /// logins overwrite them when they succeed.
    /// </summary>
    private void DrawPlayRealAPIUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Box("Variables");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("AccessToken:", GUILayout.Width(_titleWith));
        _playrealAccessToken = GUILayout.TextField(_playrealAccessToken, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("RefreshToken:", GUILayout.Width(_titleWith));
        _playrealRefreshToken = GUILayout.TextField(_playrealRefreshToken, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("UserId:", GUILayout.Width(_titleWith));
        _playrealId = GUILayout.TextField(_playrealId, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("UserName:", GUILayout.Width(_titleWith));
        _playrealUsername = GUILayout.TextField(_playrealUsername, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Email:", GUILayout.Width(_titleWith));
        _playrealEmail = GUILayout.TextField(_playrealEmail, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Password:", GUILayout.Width(_titleWith));
        _playrealPassword = GUILayout.TextField(_playrealPassword, GUILayout.Width(_variableWith));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("Functions");
        GUILayout.EndHorizontal();
        if (GUILayout.Button("Connect"))
        {
            StartCoroutine(PlayRealConnect());
        }
        if (GUILayout.Button("LoginWithUserName"))
        {
            StartCoroutine(PlayRealLoginWithUserName());
        }
        if (GUILayout.Button("LoginWithEmail"))
        {
            StartCoroutine(PlayRealLoginWithEmail());
        }
        // Looks up _playrealUsername using the access token currently in the AccessToken field.
        if (GUILayout.Button("PlayRealGetUserByName"))
        {
            StartCoroutine(PlayRealGetUserByName());
        }
    }

    /// <summary>
    /// Every field here is also bound on another tab. An id converted here therefore appears in the
    /// Login, Functions or PlayReal views, and the reverse.
    /// </summary>
    private void DrawUtilityAPIUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Box("Variables");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("PlayFabId:", GUILayout.Width(_titleWith));
        _playfabId = GUILayout.TextField(_playfabId);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("DeviceId:", GUILayout.Width(_titleWith));
        _deviceId = GUILayout.TextField(_deviceId);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("PlayRealId:", GUILayout.Width(_titleWith));
        _playrealId = GUILayout.TextField(_playrealId);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("PlayFabCustomId:", GUILayout.Width(_titleWith));
        _playfabCustomId = GUILayout.TextField(_playfabCustomId);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("PlayFabGenericId:", GUILayout.Width(_titleWith));
        _playfabGenericId = GUILayout.TextField(_playfabGenericId);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Box("Functions");
        GUILayout.EndHorizontal();
        // GetPlayRealId reads the PlayFabCustomId field below, not the PlayFabId field above it.
        if (GUILayout.Button("GetPlayRealId"))
        {
            StartCoroutine(GetPlayRealId());
        }
        if (GUILayout.Button("GetPlayFabCustomId"))
        {
            StartCoroutine(GetPlayFabCustomId());
        }
        if (GUILayout.Button("GetPlayFabGenericId"))
        {
            StartCoroutine(GetPlayFabGenericId());
        }
    }
    #endregion

    #region APIs
    /// <summary>
    /// The interface type argument IRegisterAPI, plus the parameter and result types, tells
    /// NetworkManager which request to send. The returned AsyncResult is run as a coroutine and
    /// awaited before hasError or result is read.
    /// </summary>
    private IEnumerator RegisterWithUserName()
    {
        RegisterParameter param = new RegisterParameter();
        param.username = _playfabUsername;
        param.password = _playfabPassword;
        param.email = _playfabEmail;

        // Every request in this class passes a handler that returns false for any NetError. What
        // that return value makes NetworkManager do is decided inside NetworkManager.
        AsyncResult<RegisterParameter, RegisterResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                IRegisterAPI,
                RegisterParameter,
                RegisterResult>(param, customErrorHandler: (NetError e) => { return false; });

        // StartCoroutine takes the AsyncResult as an enumerator. Yielding on it suspends this
        // coroutine until the request finishes, and only after that are hasError and result
        // inspected.
        yield return StartCoroutine(async);
        if (async.hasError)
        {
            // Logs only the error message here; the device, custom id and Facebook logins instead
            // log the code and then the whole error through ToString.
            Debug.Log(string.Format("<color=red>RegisterWithUserName failed with error: {0}</color>", async.error.message));
            yield break;
        }
        Debug.Log(string.Format("<color=green>RegisterWithUserName success</color>"));
        // Puts the registered account's id into the PlayFabId field, so it appears on the Login
        // and Utility tabs.
        _playfabId = async.result.id;
    }

    /// <summary>
    /// Sends the device id even when it is empty. Unlike the other logins there is no empty check
    /// first; the field is pre-filled in Awake.
    /// </summary>
    private IEnumerator LoginWithDeviceId()
    {
        LoginWithDeviceIdParameter param = new LoginWithDeviceIdParameter();
        param.deviceId = _deviceId;
        param.createAccount = false;

        AsyncResult<LoginWithDeviceIdParameter, LoginResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                ILoginWithDeviceIdAPI,
                LoginWithDeviceIdParameter,
                LoginResult>(param, customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(async);
        if (async.hasError)
        {
            // Logs the numeric or enum code on its own line before the formatted error, so it can
            // be found without parsing the message.
            Debug.Log(async.error.code.ToString());
            Debug.Log(string.Format("<color=red>LoginWithDeviceId failed with error: {0}</color>", async.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>LoginWithDeviceId success</color>"));
        // On success accountInfo may still be null. Then the details block is skipped, but
        // result.id is still stored below.
        if (async.result.accountInfo != null)
        {
            AccountInfo accountInfo = async.result.accountInfo;
            // Builds a single multi-line message so all the account fields land in one console
            // entry under one color tag. A field that is null formats as an empty value.
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("PlayRealId {0}\n", accountInfo.playrealId);
            sb.AppendFormat("PlayRealName {0}\n", accountInfo.playrealName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
        // Stored whether or not accountInfo was present, so any successful login updates the
        // PlayFabId field.
        _playfabId = async.result.id;
    }

    /// <summary>
    /// The checks run before any network call and reject only null or empty strings. A single space
    /// passes, because IsNullOrEmpty(" ") is false, and is then sent as is.
    /// </summary>
    private IEnumerator LoginWithUserName()
    {
        if(string.IsNullOrEmpty(_playfabUsername))
        {
            Debug.Log(string.Format("<color=red>Username should not be null or empty!</color>"));
            yield break;
        }
        if(string.IsNullOrEmpty(_playfabPassword))
        {
            Debug.Log(string.Format("<color=red>Password should not be null or empty!</color>"));
            yield break;
        }

        LoginParameter param = new LoginParameter();
        param.username = _playfabUsername;
        param.password = _playfabPassword;

        // LoginParameter and LoginResult here resolve through the using aliases to the Dobble.Net
        // types, not the PlayReal ones.
        AsyncResult<LoginParameter, LoginResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                ILoginAPI,
                LoginParameter,
                LoginResult>(param, customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(async);
        if (async.hasError)
        {
            Debug.Log(string.Format("<color=red>LoginWithUserName failed with error: {0}</color>", async.error.message));
            yield break;
        }
        Debug.Log(string.Format("<color=green>LoginWithUserName success</color>"));
        if (async.result.accountInfo != null)
        {
            AccountInfo accountInfo = async.result.accountInfo;
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("PlayRealId {0}\n", accountInfo.playrealId);
            sb.AppendFormat("PlayRealName {0}\n", accountInfo.playrealName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
        _playfabId = async.result.id;
    }

    /// <summary>
    /// Same flow as LoginWithUserName, keyed by email. Its log lines say just Login, without naming
    /// this method.
    /// </summary>
    private IEnumerator LoginWithEmail()
    {
        if(string.IsNullOrEmpty(_playfabEmail))
        {
            Debug.Log(string.Format("<color=red>Email should not be null or empty!</color>"));
            yield break;
        }
        if(string.IsNullOrEmpty(_playfabPassword))
        {
            Debug.Log(string.Format("<color=red>Password should not be null or empty!</color>"));
            yield break;
        }

        LoginWithEmailParameter param = new LoginWithEmailParameter();
        param.email = _playfabEmail;
        param.password = _playfabPassword;

        AsyncResult<LoginWithEmailParameter, LoginResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                ILoginWithEmailAPI,
                LoginWithEmailParameter,
                LoginResult>(param, customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(async);
        if (async.hasError)
        {
            Debug.Log(string.Format("<color=red>Login failed with error: {0}</color>", async.error.message));
            yield break;
        }
        Debug.Log(string.Format("<color=green>Login success</color>"));
        if (async.result.accountInfo != null)
        {
            AccountInfo accountInfo = async.result.accountInfo;
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("PlayRealId {0}\n", accountInfo.playrealId);
            sb.AppendFormat("PlayRealName {0}\n", accountInfo.playrealName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
        _playfabId = async.result.id;
    }

    /// <summary>
    /// The custom id can come from the Utility tab's GetPlayFabCustomId, so a PlayReal id can be
    /// converted there and then used to log in here.
    /// </summary>
    private IEnumerator LoginWithCustomId()
    {
        if (string.IsNullOrEmpty(_playfabCustomId))
        {
            Debug.Log(string.Format("<color=red>CustomId should not be null or empty!</color>"));
            yield break;
        }

        LoginWithCustomIdParameter param = new LoginWithCustomIdParameter();
        param.customId = _playfabCustomId;

        AsyncResult<LoginWithCustomIdParameter, LoginResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                ILoginWithCustomIdAPI,
                LoginWithCustomIdParameter,
                LoginResult>(param, customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(async);
        if (async.hasError)
        {
            Debug.Log(async.error.code.ToString());
            Debug.Log(string.Format("<color=red>LoginWithCustomId failed with error: {0}</color>", async.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>LoginWithCustomId success</color>"));
        if (async.result.accountInfo != null)
        {
            AccountInfo accountInfo = async.result.accountInfo;
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("PlayRealId {0}\n", accountInfo.playrealId);
            sb.AppendFormat("PlayRealName {0}\n", accountInfo.playrealName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
        _playfabId = async.result.id;
    }

    /// <summary>
    /// Requires a non-empty token field. createAccount is set false here, as in LoginWithDeviceId.
    /// </summary>
    private IEnumerator LoginWithFacebookToken()
    {
        if(string.IsNullOrEmpty(_facebookAccessToken))
        {
            Debug.Log(string.Format("<color=red>FacebookAccessToken should not be null or empty!</color>"));
            yield break;
        }

        LoginWithFacebookParameter param = new LoginWithFacebookParameter();
        param.facebookToken = _facebookAccessToken;
        param.createAccount = false;

        AsyncResult<LoginWithFacebookParameter, LoginResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                ILoginWithFacebookAPI,
                LoginWithFacebookParameter,
                LoginResult>(param, customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(async);
        if (async.hasError)
        {
            Debug.Log(async.error.code.ToString());
            Debug.Log(string.Format("<color=red>LoginWithFacebook failed with error: {0}</color>", async.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>LoginWithFacebook success</color>"));
        if (async.result.accountInfo != null)
        {
            AccountInfo accountInfo = async.result.accountInfo;
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("PlayRealId {0}\n", accountInfo.playrealId);
            sb.AppendFormat("PlayRealName {0}\n", accountInfo.playrealName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
        _playfabId = async.result.id;
    }

    /// <summary>
    /// Wraps the single typed id in a one-element list. An empty field is still sent, as a list
    /// holding one empty string.
    /// </summary>
    private IEnumerator GetUserIdsWithGenericIds()
    {
        GetUserIdsWithGenericIdsParameter param = new GetUserIdsWithGenericIdsParameter();
        param.genericIds = new List<string>() { _queryPlayfabGenericId };
        // Uses the literal directly, so changing _playfabGenericServiceName does not change what
        // this lookup sends.
        param.serviceName = "zenmerix";

        AsyncResult<GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                IGetUserIdsWithGenericIdsAPI,
                GetUserIdsWithGenericIdsParameter,
                GetUserIdsWithGenericIdsResult>(param, customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(async);
        if (async.hasError)
        {
            Debug.Log(async.error.code.ToString());
            Debug.Log(string.Format("<color=red>GetUserIdsWithGenericIds failed with error: {0}</color>", async.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>GetUserIdsWithGenericIds success</color>"));
        // Logs one line per returned id, in result order. When zero ids come back, only the
        // success line appears.
        if (async.result != null)
        {
            for (int i = 0; i < async.result.ids.Count; ++i)
            {
                Debug.Log(string.Format("<color=green>UserId: {0}</color>", async.result.ids[i]));
            }
        }
    }

    /// <summary>
    /// Reads _playfabGenericId, the field the Functions and Utility tabs share. It logs only
    /// success or failure, not the result's contents.
    /// </summary>
    private IEnumerator RemoveGenericId()
    {
        RemoveGenericIdParameter param = new RemoveGenericIdParameter();
        param.genericId = _playfabGenericId;
        param.serviceName = _playfabGenericServiceName;

        AsyncResult<RemoveGenericIdParameter, RemoveGenericIdResult, NetError>
            async = MonoSingleton<NetworkManager>.instance.SendMessage<
                IRemoveGenericIdAPI,
                RemoveGenericIdParameter,
                RemoveGenericIdResult>(param, customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(async);
        if (async.hasError)
        {
            Debug.Log(async.error.code.ToString());
            Debug.Log(string.Format("<color=red>RemoveGenericId failed with error: {0}</color>", async.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>RemoveGenericId success</color>"));
    }

    /// <summary>
    /// SendMessageWithAPI chooses the endpoint with a PlayRealAPI value rather than an interface
    /// type argument. The connect parameter is sent with no fields set.
    /// </summary>
    private IEnumerator PlayRealConnect()
    {
        ConnectParameter param = new ConnectParameter();

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            ConnectParameter,
            ConnectResult,
            NetError>(
                PlayRealAPI.ConnectN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>Connect failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        // Only the access token is replaced here; the refresh token keeps its earlier value.
        _playrealAccessToken = sync.result.accessToken;
        // Logs result.ToString(), so what appears depends on how the result type formats itself.
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Sends the PlayReal username and password through the Dobble.WelviNor login types to the
    /// LoginN endpoint.
    /// </summary>
    private IEnumerator PlayRealLoginWithUserName()
    {
        if (string.IsNullOrEmpty(_playrealUsername))
        {
            Debug.Log(string.Format("<color=red>Username should not be null or empty!</color>"));
            yield break;
        }
        if (string.IsNullOrEmpty(_playrealPassword))
        {
            Debug.Log(string.Format("<color=red>Password should not be null or empty!</color>"));
            yield break;
        }

        Dobble.WelviNor.LoginParameter param = new Dobble.WelviNor.LoginParameter();
        param.userName = _playrealUsername;
        param.password = _playrealPassword;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            Dobble.WelviNor.LoginParameter,
            Dobble.WelviNor.LoginResult,
            NetError>(
                PlayRealAPI.LoginN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>Login failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        // Both tokens are stored, so refresh and the access-token requests can follow without
        // copying anything by hand.
        _playrealAccessToken = sync.result.accessToken;
        _playrealRefreshToken = sync.result.refreshToken;
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Uses the same LoginN endpoint and parameter type as the username login, but puts the email
    /// into userName. The two logins differ only in where the login name comes from.
    /// </summary>
    private IEnumerator PlayRealLoginWithEmail()
    {
        if (string.IsNullOrEmpty(_playrealEmail))
        {
            Debug.Log(string.Format("<color=red>Username should not be null or empty!</color>"));
            yield break;
        }
        if (string.IsNullOrEmpty(_playrealPassword))
        {
            Debug.Log(string.Format("<color=red>Password should not be null or empty!</color>"));
            yield break;
        }

        Dobble.WelviNor.LoginParameter param = new Dobble.WelviNor.LoginParameter();
        param.userName = _playrealEmail;
        param.password = _playrealPassword;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            Dobble.WelviNor.LoginParameter,
            Dobble.WelviNor.LoginResult,
            NetError>(
                PlayRealAPI.LoginN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>Login failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        _playrealAccessToken = sync.result.accessToken;
        _playrealRefreshToken = sync.result.refreshToken;
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Sends the stored refresh token. On success both tokens are replaced with the returned pair;
    /// on failure the old pair stays in place.
    /// </summary>
    private IEnumerator PlayRealRefreshToken()
    {
        RefreshAccessTokenParameter param = new RefreshAccessTokenParameter();
        param.refreshToken = _playrealRefreshToken;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            RefreshAccessTokenParameter,
            RefreshAccessTokenResult,
            NetError>(
                PlayRealAPI.RefreshAccessTokenN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>RefreshToken failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        _playrealAccessToken = sync.result.accessToken;
        _playrealRefreshToken = sync.result.refreshToken;
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Sends _playrealRefreshToken in the accessToken slot together with _playrealId, and logs the
    /// returned user.
    /// </summary>
    private IEnumerator PlayRealGetUserById()
    {
        GetUserByUserIdParameter param = new GetUserByUserIdParameter();
        param.accessToken = _playrealRefreshToken;
        param.userId = _playrealId;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            GetUserByUserIdParameter,
            GetUserResult,
            NetError>(
                PlayRealAPI.GetUserByUserIdN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>GetUserById failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Same shape as the by-id lookup: the stored refresh token goes in accessToken, and
    /// _playrealEmail is the key.
    /// </summary>
    private IEnumerator PlayRealGetUserByEmail()
    {
        GetUserByUserEmailParameter param = new GetUserByUserEmailParameter();
        param.accessToken = _playrealRefreshToken;
        param.email = _playrealEmail;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            GetUserByUserEmailParameter,
            GetUserResult,
            NetError>(
                PlayRealAPI.GetUserByUserEmailN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>GetUserByEmail failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Unlike the by-id and by-email lookups, this one sends the access token. It needs a prior
    /// Connect or login, or a pasted token.
    /// </summary>
    private IEnumerator PlayRealGetUserByName()
    {
        GetUserByUserNameParameter param = new GetUserByUserNameParameter();
        param.accessToken = _playrealAccessToken;
        param.userName = _playrealUsername;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            GetUserByUserNameParameter,
            GetUserResult,
            NetError>(
                PlayRealAPI.GetUserByUsernameN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>GetUserByName failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Links _playrealPartnerUserId under the partner id set in Awake, using the current access
    /// token. Its failure log says Connect.
    /// </summary>
    private IEnumerator PlayRealLinkPartnerUserId()
    {
        LinkPartnerUserIdParameter param = new LinkPartnerUserIdParameter();
        param.accessToken = _playrealAccessToken;
        param.partnerId = _playrealPartnerId;
        param.partnerUserId = _playrealPartnerUserId;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            LinkPartnerUserIdParameter,
            LinkPartnerUserIdResult,
            NetError>(
                PlayRealAPI.LinkPartnerUserIdN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>Connect failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Takes the same three values as the link request, so unlinking with unchanged fields targets
    /// the same partner and user pair that was linked.
    /// </summary>
    private IEnumerator PlayRealUnlinkPartnerUserId()
    {
        UnlinkPartnerUserIdParameter param = new UnlinkPartnerUserIdParameter();
        param.accessToken = _playrealAccessToken;
        param.partnerId = _playrealPartnerId;
        param.partnerUserId = _playrealPartnerUserId;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            UnlinkPartnerUserIdParameter,
            UnlinkPartnerUserIdResult,
            NetError>(
                PlayRealAPI.UnlinkPartnerUserIdN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>Connect failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Only the access token is sent; the friends returned belong to whichever account that token
    /// identifies.
    /// </summary>
    private IEnumerator PlayRealGetFriends()
    {
        GetFriendsParameter param = new GetFriendsParameter();
        param.accessToken = _playrealAccessToken;
        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            GetFriendsParameter,
            GetFriendsResult,
            NetError>(
                PlayRealAPI.GetFriendsN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>GetFriends failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Same as GetFriends, but against GetUserInfoN; nothing besides the token identifies the user.
    /// </summary>
    private IEnumerator PlayRealGetUserInfo()
    {
        GetUserInfoParameter param = new GetUserInfoParameter();
        param.accessToken = _playrealAccessToken;
        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            GetUserInfoParameter,
            GetUserInfoResult,
            NetError>(
                PlayRealAPI.GetUserInfoN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>GetUserInfo failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Looks a user up by partner id and partner user id, with the access token. The parameter and
    /// result type names are used as spelled.
    /// </summary>
    private IEnumerator PlayRealGetUserByPartnerUserId()
    {
        GetUserByParterUserIdParameter param = new GetUserByParterUserIdParameter();
        param.accessToken = _playrealAccessToken;
        param.partnerId = _playrealPartnerId;
        param.partnerUserId = _playrealPartnerUserId;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            GetUserByParterUserIdParameter,
            GetUserByParterUserIdResult,
            NetError>(
                PlayRealAPI.GetUserByParterUserIdN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>GetUserByName failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }

    /// <summary>
    /// Like PlayRealGetUserInfo, but with an explicit _playrealId, so it can query a user other
    /// than the token's owner.
    /// </summary>
    private IEnumerator PlayRealGetUserInfoByUserId()
    {
        GetUserInfoByUserIdParameter param = new GetUserInfoByUserIdParameter();
        param.accessToken = _playrealAccessToken;
        param.userId = _playrealId;

        var sync = MonoSingleton<NetworkManager>.instance.SendMessageWithAPI<
            GetUserInfoByUserIdParameter,
            GetUserInfoResult,
            NetError>(
                PlayRealAPI.GetUserInfoByUserIdN,
                param,
                customErrorHandler: (NetError e) => { return false; });

        yield return StartCoroutine(sync);
        if (sync.hasError)
        {
            Debug.Log(string.Format("<color=red>GetUserInfo failed with error: {0}</color>", sync.error.ToString()));
            yield break;
        }
        Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
    }


    /// <summary>
    /// No yield comes before the assignment, so StartCoroutine runs this whole body inside that
    /// call, during the same OnGUI pass. The new value shows on the next GUI pass.
    /// </summary>
    private IEnumerator GetPlayFabCustomId()
    {
        if(string.IsNullOrEmpty(_playrealId))
        {
            Debug.Log(string.Format("<color=red>PlayRealId should not be null or empty!</color>"));
            yield break;
        }
        _playfabCustomId = PlayRealUtils.GetCustomId(_playrealId);
    }

    /// <summary>
    /// Calls the same PlayRealUtils.GetCustomId as GetPlayFabCustomId. For a given PlayReal id, the
    /// generic id field therefore gets the same value the custom id field would.
    /// </summary>
    private IEnumerator GetPlayFabGenericId()
    {
        if (string.IsNullOrEmpty(_playrealId))
        {
            Debug.Log(string.Format("<color=red>PlayRealId should not be null or empty!</color>"));
            yield break;
        }
        _playfabGenericId = PlayRealUtils.GetCustomId(_playrealId);
    }

    /// <summary>
    /// The reverse of GetPlayFabCustomId: it derives a PlayReal id from _playfabCustomId with
    /// GetUserId, and like the others it finishes synchronously.
    /// </summary>
    private IEnumerator GetPlayRealId()
    {
        if (string.IsNullOrEmpty(_playfabCustomId))
        {
            Debug.Log(string.Format("<color=red>PlayFabId should not be null or empty!</color>"));
            yield break;
        }
        _playrealId = PlayRealUtils.GetUserId(_playfabCustomId);
    }
    #endregion
}
