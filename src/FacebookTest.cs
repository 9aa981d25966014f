/*
 * Gives a Unity on-screen test panel for calling account, friend, mail, gift and Facebook-link
 * requests by hand and reading the replies in the console. OnGUI draws text fields bound to the
 * serialized string fields and one button per request; each click starts a coroutine. Most
 * coroutines copy some of those fields into a parameter object, send it through the NetworkManager
 * singleton, wait on the returned operation and then log a red error line or green result lines.
 * Register and the login coroutines also write back into the shared fields. GetFacebookFriends
 * instead calls the PlayFab client API directly and polls a flag set by its callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dobble.Net;
using Facebook.Unity;
using System;

/// <summary>
/// A MonoBehaviour, so it does nothing until it is placed on a GameObject in a scene, where Unity
/// calls OnGUI and lets the class run coroutines.
/// </summary>
public class FacebookTest : MonoBehaviour
{
    /// <summary>
    /// Width in GUI units given to every label and text field. The 1.5 scale set in OnGUI applies
    /// on top of it, so the default 200 takes 300 screen pixels.
    /// </summary>
    [SerializeField]
    [Header("Config")]
    private int titleWidth = 200;

    /// <summary>
    /// Shown and editable in the panel. No request reads it, but Register, Login and LoginWithEmail
    /// overwrite it with the id the server returns.
    /// </summary>
    [SerializeField]
    private string userId = string.Empty;
    /// <summary>
    /// Shown and editable in the panel, but none of the coroutines sends it.
    /// </summary>
    [SerializeField]
    private string deviceId = string.Empty;
    [SerializeField]
    private string username = string.Empty;
    [SerializeField]
    private string password = string.Empty;
    [SerializeField]
    private string email = string.Empty;
    /// <summary>
    /// UpdateDisplayName and UpdateNickname both send this value. Login and LoginWithEmail
    /// overwrite it with the current username.
    /// </summary>
    [SerializeField]
    private string nickname = string.Empty;
    /// <summary>
    /// Sent by FindUserWithUserId as the account to look up, and by
    /// FindSimplifiedPlayerInfoWithUserId as the only entry in its id list.
    /// </summary>
    [SerializeField]
    private string findUserId = string.Empty;
    [SerializeField]
    private string findNickName = string.Empty;
    /// <summary>
    /// Target user for AddFriend, RemoveFriend, AddFriendRequest, AgreeMakeFriend,
    /// RefuseMakeFriend, SendGiftToFriend and ReceiveGiftFromFriend. Change it before each of those
    /// calls when testing more than one user.
    /// </summary>
    [SerializeField]
    private string friendUserId = string.Empty;
    /// <summary>
    /// Single mail id that RemoveMail puts into its removal list.
    /// </summary>
    [SerializeField]
    private string mailId = string.Empty;
    /// <summary>
    /// Token sent by LoginWithFacebook and LinkFacebookAccount. GetFacebookFriends does not use it.
    /// </summary>
    [SerializeField]
    private string facebookToken = string.Empty;

    /// <summary>
    /// Unity can call this several times per frame, once per GUI event. Every text field and button
    /// below must be created in the same order on every call, or the layout events and repaint
    /// events will not match.
    /// </summary>
    private void OnGUI()
    {
        // The matrix is read back, changed and stored again so that its other parts stay as they
        // are.
        Matrix4x4 matrix = GUI.matrix;
        // The two diagonal scale entries are set to 1.5, not multiplied by it. Repeated OnGUI
        // calls therefore keep the scale at 1.5 and do not compound it.
        matrix.m11 = matrix.m00 = 1.5f;
        GUI.matrix = matrix;

        GUILayout.Box("FacebookTest:");

        GUILayout.Box("Parameters:");

        // Each parameter row has the same three steps: start a horizontal group, draw a
        // fixed-width label, then draw a text field. Each TextField result is stored back into its
        // field, so typing only takes effect because of that assignment.
        GUILayout.BeginHorizontal();
        GUILayout.Label("UserId:", GUILayout.Width(titleWidth));
        userId = GUILayout.TextField(userId, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("DeviceId:", GUILayout.Width(titleWidth));
        deviceId = GUILayout.TextField(deviceId, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("UserName:", GUILayout.Width(titleWidth));
        username = GUILayout.TextField(username, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Password:", GUILayout.Width(titleWidth));
        password = GUILayout.TextField(password, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Email:", GUILayout.Width(titleWidth));
        email = GUILayout.TextField(email, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Nickname:", GUILayout.Width(titleWidth));
        nickname = GUILayout.TextField(nickname, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("FindUserId:", GUILayout.Width(titleWidth));
        findUserId = GUILayout.TextField(findUserId, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("FindNickname:", GUILayout.Width(titleWidth));
        findNickName = GUILayout.TextField(findNickName, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("FriendUserId:", GUILayout.Width(titleWidth));
        friendUserId = GUILayout.TextField(friendUserId, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();


        GUILayout.BeginHorizontal();
        GUILayout.Label("MailId:", GUILayout.Width(titleWidth));
        mailId = GUILayout.TextField(mailId, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        GUILayout.Box("Facebook:");
        GUILayout.BeginHorizontal();
        GUILayout.Label("FacebookToken:", GUILayout.Width(titleWidth));
        facebookToken = GUILayout.TextField(facebookToken, GUILayout.Width(titleWidth));
        GUILayout.EndHorizontal();

        // GUILayout.Button returns true only on the event that handles the click, so each click
        // starts exactly one new coroutine. Clicking again before the first one finishes runs a
        // second one alongside it, and both write to the same fields.
        GUILayout.Box("Functions");

        if (GUILayout.Button("Register"))
            StartCoroutine(Register());

        if (GUILayout.Button("Login"))
            StartCoroutine(Login());

        if (GUILayout.Button("LoginWithEmail"))
            StartCoroutine(LoginWithEmail());

        if (GUILayout.Button("InitPlayer"))
            StartCoroutine(InitPlayer());

        if (GUILayout.Button("UpdateDisplayName"))
            StartCoroutine(UpdateDisplayName());

        if (GUILayout.Button("UpdateNickname"))
            StartCoroutine(UpdateNickname());

        if (GUILayout.Button("FindUserWithUserId"))
            StartCoroutine(FindUserWithUserId());

        if (GUILayout.Button("FindUserWithNickName"))
            StartCoroutine(FindUserWithNickName());

        if (GUILayout.Button("GetMailList"))
            StartCoroutine(GetMailList());

        if (GUILayout.Button("AddFriend"))
            StartCoroutine(AddFriend());

        if (GUILayout.Button("RemoveFriend"))
            StartCoroutine(RemoveFriend());

        if (GUILayout.Button("GetFriendList"))
            StartCoroutine(GetFriendList());

        if (GUILayout.Button("AddFriendRequest"))
            StartCoroutine(AddFriendRequest());

        if (GUILayout.Button("AgreeMakeFriend"))
            StartCoroutine(AgreeMakeFriend());

        if (GUILayout.Button("RefuseMakeFriend"))
            StartCoroutine(RefuseMakeFriend());

        if (GUILayout.Button("RemoveMail"))
            StartCoroutine(RemoveMail());

        if (GUILayout.Button("GetRandomActivePlayers"))
            StartCoroutine(GetRandomActivePlayers());

        if (GUILayout.Button("FindSimplifiedPlayerInfoWithUserId"))
            StartCoroutine(FindSimplifiedPlayerInfoWithUserId());

        if (GUILayout.Button("GetFriendGiftMailList"))
            StartCoroutine(GetFriendGiftMailList());

        if (GUILayout.Button("GetFriendGiftRecord"))
            StartCoroutine(GetFriendGiftRecord());

        if (GUILayout.Button("SendGiftToFriend"))
            StartCoroutine(SendGiftToFriend());

        if (GUILayout.Button("ReceiveGiftFromFriend"))
            StartCoroutine(ReceiveGiftFromFriend());

        if (GUILayout.Button("LoginWithFacebook"))
            StartCoroutine(LoginWithFacebook());
            
        if (GUILayout.Button("LinkFacebookAccount"))
            StartCoroutine(LinkFacebookAccount());

        if (GUILayout.Button("UnlinkFacebookAccount"))
            StartCoroutine(UnlinkFacebookAccount());

        if (GUILayout.Button("GetFacebookFriends"))
            StartCoroutine(GetFacebookFriends());
    }

    /// <summary>
    /// Sends username, password and email. On success it stores the returned id in userId; on
    /// failure it logs the error message and leaves userId unchanged.
    /// </summary>
    private IEnumerator Register()
    {
        var param = new RegisterParameter();
        param.username = username;
        param.password = password;
        param.email = email;

        // Every NetworkManager call in this class follows this shape: build a parameter, pass it
        // with a custom error handler, and get back an operation object. Here the handler returns
        // false for every error.
        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IRegisterAPI, RegisterParameter, RegisterResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        // The operation is run as a nested coroutine, and this coroutine resumes only when it is
        // done. That makes hasError, error and result safe to read on the next lines.
        yield return StartCoroutine(op);

        // The result is read only after this check passes. The early yield break keeps the failure
        // path from touching op.result.
        if (op.hasError)
        {
            Debug.Log(string.Format("<color=red>Register failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>Register success</color>"));
        userId = op.result.id;
    }

    /// <summary>
    /// Sends only username and password. On success it stores the returned id and copies username
    /// into nickname, so a later UpdateNickname or UpdateDisplayName sends the login name unless
    /// the field is edited first.
    /// </summary>
    private IEnumerator Login()
    {
        var param = new LoginParameter();
        param.username = username;
        param.password = password;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<ILoginAPI, LoginParameter, LoginResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(string.Format("<color=red>Login failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>Login success</color>"));
        userId = op.result.id;
        nickname = username;

        // The account block is logged only when the reply carries accountInfo. Without it, only
        // the one-line success message appears.
        if (op.result.accountInfo != null)
        {
            var accountInfo = op.result.accountInfo;
            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("WelviNorId {0}\n", accountInfo.welvinorId);
            sb.AppendFormat("WelviNorName {0}\n", accountInfo.welvinorName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
    }

    /// <summary>
    /// Same flow and result type as Login, but the lookup key is email rather than username. It
    /// still copies the username field, not the email, into nickname.
    /// </summary>
    private IEnumerator LoginWithEmail()
    {
        var param = new LoginWithEmailParameter();
        param.email = email;
        param.password = password;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<ILoginWithEmailAPI, LoginWithEmailParameter, LoginResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(string.Format("<color=red>Login failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>Login success</color>"));
        userId = op.result.id;
        // The username field is copied even though this login did not use it. If the field was
        // left empty, nickname becomes empty too.
        nickname = username;

        if (op.result.accountInfo != null)
        {
            var accountInfo = op.result.accountInfo;
            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("WelviNorId {0}\n", accountInfo.welvinorId);
            sb.AppendFormat("WelviNorName {0}\n", accountInfo.welvinorName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
    }

    /// <summary>
    /// Sends a parameter object with no fields set and logs only success or failure.
    /// </summary>
    private IEnumerator InitPlayer()
    {
        var param = new InitPlayerParameter();

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IInitPlayerAPI, InitPlayerParameter, InitPlayerResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(string.Format("<color=red>InitPlayer failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>InitPlayer success</color>"));
    }

    /// <summary>
    /// Sends the nickname field as the display name. UpdateNickname sends the same field through a
    /// different API, so one edit of the Nickname box feeds both buttons.
    /// </summary>
    private IEnumerator UpdateDisplayName()
    {
        var param = new UploadTitleDisplayNameParameter();
        param.displayName = nickname;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IUploadTitleDisplayName, UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(string.Format("<color=red>UpdateDisplayName failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>UpdateDisplayName success</color>"));
    }

    private IEnumerator UpdateNickname()
    {
        var param = new UploadNicknameParameter();
        param.nickname = nickname;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IUploadNicknameAPI, UploadNicknameParameter, UploadNicknameResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(string.Format("<color=red>UpdateNickname failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>UpdateNickname success</color>"));
    }

    /// <summary>
    /// Looks up one account by findUserId and logs every AccountInfo field on success.
    /// </summary>
    private IEnumerator FindUserWithUserId()
    {
        var param = new GetAccountInfoParameter();
        param.userId = findUserId;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetAccountInfoAPI, GetAccountInfoParameter, GetAccountInfoResult>(param, customErrorHandler: (NetError e) => {
            // Unlike most handlers here, this one's return value depends on the error code: false
            // when the code is AccountNotFound and true for every other code. Either way hasError
            // is still checked below.
            return e.code != ErrorCode.AccountNotFound;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(string.Format("<color=red>FindUserWithUserId failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>FindUserWithUserId success</color>"));

        var sb = new System.Text.StringBuilder();
        // info is read straight from the result without a null check, so this path depends on the
        // server always returning accountInfo on success.
        AccountInfo info = op.result.accountInfo;
        sb.Append("<color=green>");
        sb.Append("AccountInfo:\n");
        sb.AppendFormat("userId: {0}\n", info.userId);
        sb.AppendFormat("userName: {0}\n", info.userName);
        sb.AppendFormat("nickName: {0}\n", info.nickName);
        sb.AppendFormat("facebookId: {0}\n", info.facebookId);
        sb.AppendFormat("facebookName: {0}\n", info.facebookName);
        sb.AppendFormat("welvinorId: {0}\n", info.welvinorId);
        sb.AppendFormat("welvinorName: {0}\n", info.welvinorName);
        sb.AppendFormat("deviceId: {0}\n", info.deviceId);
        sb.AppendFormat("deviceName: {0}\n", info.deviceName);

        sb.Append("</color>\n");
        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Uses the same GetAccountInfo API and error handler as FindUserWithUserId, but sets nickName
    /// instead of userId on the parameter.
    /// </summary>
    private IEnumerator FindUserWithNickName()
    {
        var param = new GetAccountInfoParameter();
        param.nickName = findNickName;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetAccountInfoAPI, GetAccountInfoParameter, GetAccountInfoResult>(param, customErrorHandler: (NetError e) => {
            return e.code != ErrorCode.AccountNotFound;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            // Logs the raw error code before the formatted message, so the code can be seen even
            // when the message text is empty.
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>FindUserWithNickName failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>FindUserWithNickName success</color>"));

        var sb = new System.Text.StringBuilder();
        AccountInfo info = op.result.accountInfo;
        sb.Append("<color=green>");
        sb.Append("AccountInfo:\n");
        sb.AppendFormat("userId: {0}\n", info.userId);
        sb.AppendFormat("userName: {0}\n", info.userName);
        sb.AppendFormat("nickName: {0}\n", info.nickName);
        sb.AppendFormat("facebookId: {0}\n", info.facebookId);
        sb.AppendFormat("facebookName: {0}\n", info.facebookName);
        sb.AppendFormat("welvinorId: {0}\n", info.welvinorId);
        sb.AppendFormat("welvinorName: {0}\n", info.welvinorName);
        sb.AppendFormat("deviceId: {0}\n", info.deviceId);
        sb.AppendFormat("deviceName: {0}\n", info.deviceName);

        sb.Append("</color>\n");
        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Fetches the current user's mail and logs each mail as its own multi-line entry.
    /// </summary>
    private IEnumerator GetMailList()
    {
        var param = new GetMailListParameter();

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailListAPI, GetMailListParameter, GetMailListResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>GetMailList failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>GetMailList success</color>"));

        // mails is walked as key/value pairs and only the values are used. The order follows the
        // collection's enumeration order, not the mail time.
        foreach (var kvp in op.result.mails)
        {
            MailInfo mail = kvp.Value;
            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("MailInfo:\n");
            sb.AppendFormat("id: {0}\n", mail.uniqueKey);
            sb.AppendFormat("type: {0}\n", mail.type);
            sb.AppendFormat("title: {0}\n", mail.title);
            sb.AppendFormat("time: {0}\n", mail.time);
            sb.AppendFormat("picked: {0}\n", mail.picked);
            sb.AppendFormat("sender: {0}\n", mail.sender);
            sb.AppendFormat("content: {0}\n", mail.content);

            // The attachment line is written only when the list exists. An empty list still writes
            // the "attachments:" label with nothing after it.
            if (mail.attachements != null)
            {
                sb.Append("attachments:");
                for (var j = 0; j < mail.attachements.Count; ++j)
                {
                    var item = mail.attachements[j];
                    // Each item is written with a space on both sides. Two items of types A and B
                    // with counts 3 and 1 produce "attachments: [A x 3]  [B x 1] ", with two
                    // spaces between the brackets.
                    sb.AppendFormat(" [{0} x {1}] ", item.type, item.count);
                }
                sb.Append("\n");
            }
            sb.Append("</color>\n");
            Debug.Log(sb.ToString());
        }
    }

    /// <summary>
    /// Sends friendUserId to the add-friend API and reports only success or failure.
    /// </summary>
    private IEnumerator AddFriend()
    {
        var param = new AddFriendParameter();
        param.userId = friendUserId;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IAddFriendAPI, AddFriendParameter, AddFriendResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>AddFriend failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>AddFriend success</color>"));
    }

    /// <summary>
    /// Removes friendUserId from the friend list.
    /// </summary>
    private IEnumerator RemoveFriend()
    {
        var param = new RemoveFriendParameter();
        param.userId = friendUserId;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IRemoveFriendAPI, RemoveFriendParameter, RemoveFriendResult>(param, customErrorHandler: (NetError e) => {
            // Returns false only for InvalidRemoveFriendTime and true for every other error code.
            return e.code != ErrorCode.InvalidRemoveFriendTime;
        });
        yield return StartCoroutine(op);

        // Because of the added code check, an InvalidRemoveFriendTime error does not end the
        // coroutine. It reaches the success log below just as a clean reply would.
        if (op.hasError && op.error.code != ErrorCode.InvalidRemoveFriendTime)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>RemoveFriend failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>RemoveFriend success</color>"));
    }

    /// <summary>
    /// Logs the friend count and then one line per entry in friends, in list order.
    /// </summary>
    private IEnumerator GetFriendList()
    {
        var param = new GetFriendListParameter();

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetFriendListAPI, GetFriendListParameter, GetFriendListResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>GetFriendList failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>GetFriendList success</color>"));
        // friends is read without a null check, so a successful reply is expected to always
        // include the list, even if it is empty.
        Debug.Log(string.Format("<color=green>Friend Count: {0}</color>", op.result.friends.Count));
        for (var i = 0; i < op.result.friends.Count; ++i)
        {
            var friendId = op.result.friends[i];
            Debug.Log(string.Format("<color=green>{0}</color>", friendId));
        }
    }

    /// <summary>
    /// Sends a friend request to friendUserId. AgreeMakeFriend and RefuseMakeFriend answer such
    /// requests using the same field.
    /// </summary>
    private IEnumerator AddFriendRequest()
    {
        var param = new AddFriendRequestParameter();
        param.userId = friendUserId;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IAddFriendRequestAPI, AddFriendRequestParameter, AddFriendRequestResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>AddFriendRequest failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>AddFriendRequest success</color>"));
    }

    /// <summary>
    /// Answers a friend request from friendUserId with agree set to true. RefuseMakeFriend calls
    /// the same API and differs only in that flag.
    /// </summary>
    private IEnumerator AgreeMakeFriend()
    {
        var param = new ConfirmMakeFriendParameter();
        param.userId = friendUserId;
        param.agree = true;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IConfirmMakeFriendAPI, ConfirmMakeFriendParameter, ConfirmMakeFriendResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>AgreeMakeFriend failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>AgreeMakeFriend success</color>"));
    }

    /// <summary>
    /// Same API call as AgreeMakeFriend, with agree set to false.
    /// </summary>
    private IEnumerator RefuseMakeFriend()
    {
        var param = new ConfirmMakeFriendParameter();
        param.userId = friendUserId;
        param.agree = false;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IConfirmMakeFriendAPI, ConfirmMakeFriendParameter, ConfirmMakeFriendResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>RefuseMakeFriend failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>RefuseMakeFriend success</color>"));
    }

    /// <summary>
    /// Deletes one mail, identified by the mailId field.
    /// </summary>
    private IEnumerator RemoveMail()
    {
        var param = new RemoveMailParameter();
        // Add is called on mailIds without creating the list first, so the list must already exist
        // once RemoveMailParameter is constructed.
        param.mailIds.Add(mailId);

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IRemoveMailAPI, RemoveMailParameter, RemoveMailResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>RemoveMail failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>RemoveMail success</color>"));
    }

    /// <summary>
    /// Asks for a fixed number of random active players and logs one block per player returned.
    /// </summary>
    private IEnumerator GetRandomActivePlayers()
    {
        var param = new GetRandomActivePlayersParameter();
        // The count is fixed at 3. The loop below uses the length of the returned list, so if the
        // server returns fewer players, fewer blocks are logged.
        param.count = 3;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetRandomActivePlayersAPI, GetRandomActivePlayersParameter, GetRandomActivePlayersResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>GetRandomActivePlayers failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>GetRandomActivePlayers success</color>"));

        for (var i = 0; i < op.result.players.Count; ++i)
        {
            var info = op.result.players[i];
            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId: {0}\n", info.id);
            sb.AppendFormat("NickName: {0}\n", info.nickName);
            sb.AppendFormat("DuelPoint: {0}\n", info.duelPoint);
            // string.Format turns a null argument into an empty string. The explicit "null" text
            // tells a missing icon apart from an empty one.
            sb.AppendFormat("IconId: {0}\n", info.iconId == null ? "null" : info.iconId);
            sb.AppendFormat("IconUrl: {0}\n", info.iconUrl == null ? "null" : info.iconUrl);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
    }

    /// <summary>
    /// Wraps the single findUserId in a list, because this API takes many ids. It then logs every
    /// player that comes back.
    /// </summary>
    private IEnumerator FindSimplifiedPlayerInfoWithUserId()
    {
        var param = new GetSimplifiedPlayerInfoParameter();
        param.playerIds.Add(findUserId);

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetSimplifiedPlayerInfo, GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>FindSimplifiedPlayerInfoWithUserId failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>FindSimplifiedPlayerInfoWithUserId success</color>"));

        for (var i = 0; i < op.result.players.Count; ++i)
        {
            var info = op.result.players[i];
            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("SimplifiedPlayerInfo:\n");
            sb.AppendFormat("UserId: {0}\n", info.id);
            sb.AppendFormat("NickName: {0}\n", info.nickName);
            sb.AppendFormat("DuelPoint: {0}\n", info.duelPoint);
            sb.AppendFormat("IconId: {0}\n", info.iconId == null ? "null" : info.iconId);
            sb.AppendFormat("IconUrl: {0}\n", info.iconUrl == null ? "null" : info.iconUrl);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
    }

    /// <summary>
    /// Same listing format as GetMailList, applied to the friend-gift mail result.
    /// </summary>
    private IEnumerator GetFriendGiftMailList()
    {
        var param = new GetFriendGiftMailListParameter();

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetFriendGiftMailListAPI, GetFriendGiftMailListParameter, GetFriendGiftMailListResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>GetFriendGiftMailList failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>GetFriendGiftMailList success</color>"));

        foreach (var kvp in op.result.mails)
        {
            MailInfo mail = kvp.Value;
            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("MailInfo:\n");
            sb.AppendFormat("id: {0}\n", mail.uniqueKey);
            sb.AppendFormat("type: {0}\n", mail.type);
            sb.AppendFormat("title: {0}\n", mail.title);
            sb.AppendFormat("time: {0}\n", mail.time);
            sb.AppendFormat("picked: {0}\n", mail.picked);
            sb.AppendFormat("sender: {0}\n", mail.sender);
            sb.AppendFormat("content: {0}\n", mail.content);

            if (mail.attachements != null)
            {
                sb.Append("attachments:");
                for (var j = 0; j < mail.attachements.Count; ++j)
                {
                    var item = mail.attachements[j];
                    sb.AppendFormat(" [{0} x {1}] ", item.type, item.count);
                }
                sb.Append("\n");
            }
            sb.Append("</color>\n");
            Debug.Log(sb.ToString());
        }
    }

    /// <summary>
    /// Logs up to three optional sections from the reply: the send summary, the receive summary and
    /// the per-friend send records. Each section is skipped when its value is null.
    /// </summary>
    private IEnumerator GetFriendGiftRecord()
    {
        var param = new GetFriendGiftRecordParameter();

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IGetFriendGiftRecordAPI, GetFriendGiftRecordParameter, GetFriendGiftRecordResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>GetFriendGiftRecord failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>GetFriendGiftRecord success</color>"));

        if (op.result.sendInfo != null)
        {
            // lastTime is divided by 1000 before TimeUtility turns it into a UTC date, while the
            // raw value is still logged as laststamp. For example, 1500000000000 is passed on as
            // 1500000000. If lastTime is an integer type, the remainder is dropped.
            var date = TimeUtility.ToDateTimeUTC(op.result.sendInfo.lastTime / 1000);

            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("SendGiftInfo:\n");
            sb.AppendFormat("count: {0}\n", op.result.sendInfo.count);
            sb.AppendFormat("laststamp: {0}\n", op.result.sendInfo.lastTime);
            sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        if (op.result.receiveInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(op.result.receiveInfo.lastTime / 1000);

            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("ReceiveGiftInfo:\n");
            sb.AppendFormat("count: {0}\n", op.result.receiveInfo.count);
            sb.AppendFormat("laststamp: {0}\n", op.result.receiveInfo.lastTime);
            sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        // Each record is logged as its own entry, keyed by the dictionary. It carries the friend's
        // userId, the count and the last time.
        if (op.result.sendRecords != null)
        {
            foreach (var kvp in op.result.sendRecords)
            {
                var date = TimeUtility.ToDateTimeUTC(kvp.Value.lastTime / 1000);

                var sb = new System.Text.StringBuilder();
                sb.Append("<color=green>");
                // This header has no trailing newline, so "userId:" follows it on the same log
                // line.
                sb.Append("SendGiftRecordInfo:");
                sb.AppendFormat("userId: {0}\n", kvp.Value.userId);
                sb.AppendFormat("count: {0}\n", kvp.Value.count);
                sb.AppendFormat("laststamp: {0}\n", kvp.Value.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");
                Debug.Log(sb.ToString());
            }
        }
    }

    /// <summary>
    /// Sends a gift to friendUserId. On success it logs the same three optional sections as
    /// GetFriendGiftRecord, using the state returned by this call.
    /// </summary>
    private IEnumerator SendGiftToFriend()
    {
        var param = new SendGiftToFriendParameter();
        param.userId = friendUserId;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<ISendGiftToFriendAPI, SendGiftToFriendParameter, SendGiftToFriendResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>SendGiftToFriend failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>SendGiftToFriend success</color>"));

        if (op.result.sendInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(op.result.sendInfo.lastTime / 1000);

            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("SendGiftInfo:\n");
            sb.AppendFormat("count: {0}\n", op.result.sendInfo.count);
            sb.AppendFormat("laststamp: {0}\n", op.result.sendInfo.lastTime);
            sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        if (op.result.receiveInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(op.result.receiveInfo.lastTime / 1000);

            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("ReceiveGiftInfo:\n");
            sb.AppendFormat("count: {0}\n", op.result.receiveInfo.count);
            sb.AppendFormat("laststamp: {0}\n", op.result.receiveInfo.lastTime);
            sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        if (op.result.sendRecords != null)
        {
            foreach (var kvp in op.result.sendRecords)
            {
                var date = TimeUtility.ToDateTimeUTC(kvp.Value.lastTime / 1000);

                var sb = new System.Text.StringBuilder();
                sb.Append("<color=green>");
                sb.Append("SendGiftRecordInfo:");
                sb.AppendFormat("userId: {0}\n", kvp.Value.userId);
                sb.AppendFormat("count: {0}\n", kvp.Value.count);
                sb.AppendFormat("laststamp: {0}\n", kvp.Value.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");
                Debug.Log(sb.ToString());
            }
        }
    }

    /// <summary>
    /// Claims a gift from friendUserId. The reply is logged with the same send, receive and record
    /// sections as SendGiftToFriend.
    /// </summary>
    private IEnumerator ReceiveGiftFromFriend()
    {
        var param = new ReceiveGiftFromFriendParameter();
        param.userId = friendUserId;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IReceiveGiftFromFriendAPI, ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult>(param, customErrorHandler: (NetError e) => {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code);
            Debug.Log(string.Format("<color=red>ReceiveGiftFromFriend failed with error: {0}</color>", op.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>ReceiveGiftFromFriend success</color>"));

        if (op.result.sendInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(op.result.sendInfo.lastTime / 1000);

            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("SendGiftInfo:\n");
            sb.AppendFormat("count: {0}\n", op.result.sendInfo.count);
            sb.AppendFormat("laststamp: {0}\n", op.result.sendInfo.lastTime);
            sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        if (op.result.receiveInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(op.result.receiveInfo.lastTime / 1000);

            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.Append("ReceiveGiftInfo:\n");
            sb.AppendFormat("count: {0}\n", op.result.receiveInfo.count);
            sb.AppendFormat("laststamp: {0}\n", op.result.receiveInfo.lastTime);
            sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        if (op.result.sendRecords != null)
        {
            foreach (var kvp in op.result.sendRecords)
            {
                var date = TimeUtility.ToDateTimeUTC(kvp.Value.lastTime / 1000);

                var sb = new System.Text.StringBuilder();
                sb.Append("<color=green>");
                sb.Append("SendGiftRecordInfo:");
                sb.AppendFormat("userId: {0}\n", kvp.Value.userId);
                sb.AppendFormat("count: {0}\n", kvp.Value.count);
                sb.AppendFormat("laststamp: {0}\n", kvp.Value.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");
                Debug.Log(sb.ToString());
            }
        }
    }


    /// <summary>
    /// Signs in using the Facebook token. Unlike Login, it does not write userId or nickname back
    /// into the panel.
    /// </summary>
    private IEnumerator LoginWithFacebook()
    {
        var param = new LoginWithFacebookParameter();
        param.facebookToken = facebookToken;
        // createAccount is always false here, so this button cannot ask the server to create an
        // account for the token.
        param.createAccount = false;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<ILoginWithFacebookAPI, LoginWithFacebookParameter, LoginResult>(param, customErrorHandler: (NetError e) =>
        {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code.ToString());
            // Logs the whole error object through ToString rather than only its message, as the
            // link and unlink calls do too.
            Debug.Log(string.Format("<color=red>LoginWithFacebook failed with error: {0}</color>", op.error.ToString()));
            yield break;
        }

        Debug.Log(string.Format("<color=green>LoginWithFacebook success</color>"));

        if (op.result.accountInfo != null)
        {
            var accountInfo = op.result.accountInfo;
            var sb = new System.Text.StringBuilder();
            sb.Append("<color=green>");
            sb.AppendFormat("UserId {0}\n", accountInfo.userId);
            sb.AppendFormat("UserName {0}\n", accountInfo.userName);
            sb.AppendFormat("NickName {0}\n", accountInfo.nickName);
            sb.AppendFormat("DeviceId {0}\n", accountInfo.deviceId);
            sb.AppendFormat("DeviceName {0}\n", accountInfo.deviceName);
            sb.AppendFormat("WelviNorId {0}\n", accountInfo.welvinorId);
            sb.AppendFormat("WelviNorName {0}\n", accountInfo.welvinorName);
            sb.AppendFormat("FacebookId {0}\n", accountInfo.facebookId);
            sb.AppendFormat("FacebookName {0}\n", accountInfo.facebookName);
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }
    }


    /// <summary>
    /// Sends facebookToken to link a Facebook account. No user id is sent, so which account gets
    /// linked depends on the state held by the network side.
    /// </summary>
    private IEnumerator LinkFacebookAccount()
    {
        var param = new LinkFacebookAccountParameter();
        param.facebookToken = facebookToken;

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<ILinkFacebookAccountAPI, LinkFacebookAccountParameter, LinkFacebookAccountResult>(param, customErrorHandler: (NetError e) =>
        {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code.ToString());
            Debug.Log(string.Format("<color=red>LinkFacebookAccount failed with error: {0}</color>", op.error.ToString()));
            yield break;
        }

        Debug.Log(string.Format("<color=green>LinkFacebookAccount success</color>"));
    }

    private IEnumerator UnlinkFacebookAccount()
    {
        // The unlink parameter has no fields set, so the call depends entirely on state outside
        // this class.
        var param = new UnlinkFacebookAccountParameter();

        var op = MonoSingleton<NetworkManager>.instance.SendMessage<IUnlinkFacebookAccountAPI, UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult>(param, customErrorHandler: (NetError e) =>
        {
            return false;
        });
        yield return StartCoroutine(op);

        if (op.hasError)
        {
            Debug.Log(op.error.code.ToString());
            Debug.Log(string.Format("<color=red>UnlinkFacebookAccount failed with error: {0}</color>", op.error.ToString()));
            yield break;
        }

        Debug.Log(string.Format("<color=green>UnlinkFacebookAccount success</color>"));
    }
    
    /// <summary>
    /// Bypasses NetworkManager and calls PlayFab's GetFriendsList directly. It turns the callback
    /// API into a coroutine by polling a flag the callbacks set.
    /// </summary>
    private IEnumerator GetFacebookFriends()
    {
        // Both callbacks set this flag. Without it the loop below would never end after an error
        // reply.
        var finished = false;
        var request = new PlayFab.ClientModels.GetFriendsListRequest();
        PlayFab.ClientModels.GetFriendsListResult result  = null;
        PlayFab.PlayFabError error = null;


        // result and error are captured by the two lambdas and read only after the loop, once one
        // of the callbacks has run.
        PlayFab.PlayFabClientAPI.GetFriendsList(request, r =>
        {
            result = r;
            Debugger.Log(String.Format("[Message] GetFriendList result. friend count: {0}", r.Friends == null ? "Null" : r.Friends.Count.ToString()));
            finished = true;
        },
        e =>
        {
            error = e;
            finished = true;
            Debugger.Log(String.Format("[Error] GetFriendList failed with error {0}", e.ErrorMessage));
        });

        // Yielding null waits one frame between checks. If neither callback ever runs, the
        // coroutine waits until the object is destroyed or disabled.
        while(!finished)
        {
            yield return null;
        }

        // The error and result checks are separate ifs, so each one logs only when its own
        // callback filled its variable.
        if (error!=null)
        {
            Debug.Log(error.Error.ToString());
            Debug.Log(string.Format("<color=red>GetFacebookFriends failed with error: {0}</color>", error.ErrorMessage));
        }

        if(result!=null)
        {
            Debug.Log(String.Format("Friends count: {0}", result.Friends == null ? "Null" : result.Friends.Count.ToString()));
            if(result.Friends != null)
            {
                for (int i = 0; i < result.Friends.Count; i++)
                {
                    PlayFab.ClientModels.FriendInfo friend = result.Friends[i];
                    // FacebookInfo is read for every friend without a null check, so each friend
                    // in the list must carry Facebook data for this line to log.
                    Debug.Log(String.Format("PlayFabId:{0}, Facebook: {1} {2}", friend.FriendPlayFabId, friend.FacebookInfo.FacebookId, friend.FacebookInfo.FullName));
                }
            }
        }


      }

}
