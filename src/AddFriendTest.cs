/*
 * Builds an on-screen test panel that sends account, mail, friend and gift requests through
 * NetworkManager.instance.SendMessage and logs each outcome to the Unity console with rich-text
 * colour tags. OnGUI draws one editable row per serialized field and one button per request. Each
 * press starts a coroutine that copies fields into a parameter object, waits for the request
 * coroutine to finish, and then checks hasError before it reads result. Register and Login write
 * the returned id back into userId, and Login also copies username into nickname, which both
 * name-update requests send. The other requests read friendUserId, findUserId, findNickName or
 * mailId as last typed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using Dobble.Net;


/// <summary>
/// Must sit on an active GameObject, because both OnGUI and StartCoroutine depend on it.
/// Deactivating or destroying that object stops any request coroutine that is still waiting, and
/// that request's result is then never logged.
/// </summary>
public class AddFriendTest : MonoBehaviour
{
    /// <summary>
    /// Sets the width of both the label and the text field in every row, so each row is twice this
    /// value wide, 400 pixels with the default of 200.
    /// </summary>
    [SerializeField]
    [Header("Config")]
    private int titleWidth = 200;

    /// <summary>
    /// Seeded from the Inspector and editable in the panel; a successful Register or Login
    /// overwrites it with the id the server returns.
    /// </summary>
    [SerializeField]
    private string userId = string.Empty;

	[SerializeField]
    private string deviceId = string.Empty;

    [SerializeField]
    private string username = string.Empty;

    [SerializeField]
    private string password = string.Empty;

    [SerializeField]
    private string email = string.Empty;

    /// <summary>
    /// Sent as displayName by UpdateDisplayName and as nickname by UpdateNickname; a successful
    /// Login replaces it with the current username.
    /// </summary>
    [SerializeField]
    private string nickname = string.Empty;

    /// <summary>
    /// Shared lookup key: FindUserWithUserId sends it as userId, and
    /// FindSimplifiedPlayerInfoWithUserId sends it as the only entry of playerIds.
    /// </summary>
    [SerializeField]
    private string findUserId = string.Empty;

    /// <summary>
    /// Read only by FindUserWithNickName, which sets it as the parameter's nickName.
    /// </summary>
    [SerializeField]
    private string findNickName = string.Empty;

    /// <summary>
    /// Target id for seven requests: AddFriend, RemoveFriend, AddFriendRequest, AgreeMakeFriend,
    /// RefuseMakeFriend, SendGiftToFriend and ReceiveGiftFromFriend, so one edit retargets all of
    /// them.
    /// </summary>
    [SerializeField]
    private string friendUserId = string.Empty;

    /// <summary>
    /// RemoveMail wraps this single id into the parameter's mailIds list, so each press removes at
    /// most the one mail named here.
    /// </summary>
    [SerializeField]
    private string mailId = string.Empty;

    /// <summary>
    /// Unity may call this several times per frame for layout and input events, but
    /// GUILayout.Button returns true only on the click event itself, so one click starts exactly
    /// one coroutine.
    /// </summary>
    void OnGUI()
    {
        GUILayout.Box("PlayFabTest:");

        GUILayout.Box("Parameters:");

        // Every BeginHorizontal must be matched by an EndHorizontal within the same call, or Unity
        // reports a GUILayout mismatch and the layout breaks.
        GUILayout.BeginHorizontal();
        GUILayout.Label("UserId:", GUILayout.Width(titleWidth));
        // TextField returns the edited text rather than changing its argument, so this assignment
        // back into the field is what keeps typed input from one OnGUI call to the next.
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

        GUILayout.Box("PlayFabAPI");

		// Each press starts a new coroutine without checking for one already running, so two quick
		// presses send two requests that run side by side and log separately.
		if (GUILayout.Button("Register"))
        {
            StartCoroutine(Register());
        }

        if (GUILayout.Button("Login"))
        {
            StartCoroutine(Login());
        }

        if (GUILayout.Button("InitPlayer"))
        {
            StartCoroutine(InitPlayer());
        }

        if (GUILayout.Button("UpdateDisplayName"))
        {
            StartCoroutine(UpdateDisplayName());
        }

        if (GUILayout.Button("UpdateNickname"))
        {
            StartCoroutine(UpdateNickname());
        }

        if (GUILayout.Button("FindUserWithUserId"))
        {
            StartCoroutine(FindUserWithUserId());
        }

        if (GUILayout.Button("FindUserWithNickName"))
        {
            StartCoroutine(FindUserWithNickName());
        }

        if (GUILayout.Button("GetMailList"))
        {
            StartCoroutine(GetMailList());
        }

        if (GUILayout.Button("AddFriend"))
        {
            StartCoroutine(AddFriend());
        }

        if (GUILayout.Button("RemoveFriend"))
        {
            StartCoroutine(RemoveFriend());
        }

        if (GUILayout.Button("GetFriendList"))
        {
            StartCoroutine(GetFriendList());
        }

        if (GUILayout.Button("AddFriendRequest"))
        {
            StartCoroutine(AddFriendRequest());
        }

        if (GUILayout.Button("AgreeMakeFriend"))
        {
            StartCoroutine(AgreeMakeFriend());
        }

        if (GUILayout.Button("RefuseMakeFriend"))
        {
            StartCoroutine(RefuseMakeFriend());
        }

        if (GUILayout.Button("RemoveMail"))
        {
            StartCoroutine(RemoveMail());
        }

		if (GUILayout.Button("GetRandomActivePlayers"))
        {
            StartCoroutine(GetRandomActivePlayers());
        }

		if (GUILayout.Button("FindSimplifiedPlayerInfoWithUserId"))
        {
            StartCoroutine(FindSimplifiedPlayerInfoWithUserId());
        }

        if (GUILayout.Button("GetFriendGiftMailList"))
        {
            StartCoroutine(GetFriendGiftMailList());
        }

		if (GUILayout.Button("GetFriendGiftRecord"))
        {
            StartCoroutine(GetFriendGiftRecord());
        }

		if (GUILayout.Button("SendGiftToFriend"))
        {
            StartCoroutine(SendGiftToFriend());
        }

		if (GUILayout.Button("ReceiveGiftFromFriend"))
        {
            StartCoroutine(ReceiveGiftFromFriend());
        }
    }

	/// <summary>
	/// Sends username, password and email from the panel. On success it stores the returned id in
	/// userId, so later rows show the new account's id.
	/// </summary>
	private IEnumerator Register()
	{
		RegisterParameter param = new RegisterParameter();
		param.username = username;
		param.password = password;
		param.email = email;

		// The three type arguments pick the request interface, parameter type and result type. The
		// returned object is run as a coroutine and afterwards exposes hasError, error and result.
		// The arguments null, null, true, 0, false are passed unchanged by every request in this
		// class, and this handler answers false for every error it is given.
		var async = NetworkManager.instance.SendMessage<IRegisterAPI, RegisterParameter, RegisterResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        // Yielding on the started coroutine suspends this method until the request finishes, so
        // the hasError, error and result reads below see the completed request.
        yield return StartCoroutine(async);

        if (async.hasError)
        {
            Debug.Log(string.Format("<color=red>Register failed with error: {0}</color>", async.error.message));
            // Leaving here skips both the success log and the userId assignment, so a failed
            // registration keeps whatever id was in the field before.
            yield break;
        }
        
        Debug.Log(string.Format("<color=green>Register success</color>"));

        userId = async.result.id;
	}

    /// <summary>
    /// Sends only username and password; email is ignored. On success it sets userId from the
    /// result and copies username into nickname.
    /// </summary>
    private IEnumerator Login()
    {
        LoginParameter param = new LoginParameter();
        param.username = username;
        param.password = password;

        var async = NetworkManager.instance.SendMessage<ILoginAPI, LoginParameter, LoginResult>(param, null, null, true, 0, false, (NetError e) => 
        {
            return false;
        });

        yield return StartCoroutine(async);

        if (async.hasError)
        {
            Debug.Log(string.Format("<color=red>Login failed with error: {0}</color>", async.error.message));
            yield break;
        }
        
        Debug.Log(string.Format("<color=green>Login success</color>"));

        userId = async.result.id;
        // Copying username here means a following UpdateNickname or UpdateDisplayName sends the
        // login name unless the Nickname field is edited first; for example, username "player1"
        // becomes nickname "player1".
        nickname = username;
    }

    /// <summary>
    /// Sends a parameter with no fields set, and on success logs only the outcome, reading nothing
    /// from result.
    /// </summary>
    private IEnumerator InitPlayer()
    {
        InitPlayerParameter param = new InitPlayerParameter();

        var async = NetworkManager.instance.SendMessage<IInitPlayerAPI, InitPlayerParameter, InitPlayerResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(string.Format("<color=red>InitPlayer failed with error: {0}</color>", async.error.message));
            yield break;
        }
        
        Debug.Log(string.Format("<color=green>InitPlayer success</color>"));
    }

    /// <summary>
    /// Uses the same nickname field as UpdateNickname, so pressing both buttons sends identical
    /// text through two different request types.
    /// </summary>
    private IEnumerator UpdateDisplayName()
    {
        UploadTitleDisplayNameParameter param = new UploadTitleDisplayNameParameter();
        param.displayName = nickname;

        var async = NetworkManager.instance.SendMessage<IUploadTitleDisplayName, UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(string.Format("<color=red>UpdateDisplayName failed with error: {0}</color>", async.error.message));
            yield break;
        }
        
        Debug.Log(string.Format("<color=green>UpdateDisplayName success</color>"));
    }

	/// <summary>
	/// Sends nickname under the parameter's nickname member and logs only success or failure.
	/// </summary>
	private IEnumerator UpdateNickname()
	{
        UploadNicknameParameter param = new UploadNicknameParameter();
        param.nickname = nickname;

		var async = NetworkManager.instance.SendMessage<IUploadNicknameAPI, UploadNicknameParameter, UploadNicknameResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(string.Format("<color=red>UpdateNickname failed with error: {0}</color>", async.error.message));
            yield break;
        }
        
        Debug.Log(string.Format("<color=green>UpdateNickname success</color>"));
	}

    /// <summary>
    /// Sets only userId on a GetAccountInfoParameter and leaves nickName at its default.
    /// FindUserWithNickName uses the same request type with the other member set instead.
    /// </summary>
    private IEnumerator FindUserWithUserId()
	{
		GetAccountInfoParameter param = new GetAccountInfoParameter();
        param.userId = findUserId;

		var async = NetworkManager.instance.SendMessage<IGetAccountInfoAPI, GetAccountInfoParameter, GetAccountInfoResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            // Unlike most handlers in this class, which answer false for every error, this one
            // answers false only for AccountNotFound and true for every other code.
            if (e.code == ErrorCode.AccountNotFound)
            {
                return false;
            }

            return true;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(string.Format("<color=red>FindUserWithUserId failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>FindUserWithUserId success</color>"));

            // Builds the whole record into one string, so the console shows it as a single entry
            // wrapped in one green colour tag instead of nine separate lines.
            StringBuilder sb = new StringBuilder();
            AccountInfo info = async.result.accountInfo;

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
	}

    /// <summary>
    /// Same request type as FindUserWithUserId, with only nickName filled from findNickName. Its
    /// error handler and success output match that method field for field.
    /// </summary>
    private IEnumerator FindUserWithNickName()
    {
        GetAccountInfoParameter param = new GetAccountInfoParameter();
        param.nickName = findNickName;

        var async = NetworkManager.instance.SendMessage<IGetAccountInfoAPI, GetAccountInfoParameter, GetAccountInfoResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            if (e.code == ErrorCode.AccountNotFound)
            {
                return false;
            }

            return true;
        });

        yield return StartCoroutine(async);

        
        if(async.hasError)
        {
            // Logs the raw error code as its own untinted console entry before the red message.
            // The requests below do the same, which gives the numeric or enum code next to the
            // human-readable text.
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>FindUserWithNickName failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>FindUserWithNickName success</color>"));

            StringBuilder sb = new StringBuilder();
            AccountInfo info = async.result.accountInfo;
            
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
    }

	/// <summary>
	/// Sends an empty parameter and logs each entry of result.mails as a separate console message.
	/// Each entry's Value is a MailInfo. With no mails, only the success line appears.
	/// </summary>
	private IEnumerator GetMailList()
	{
        GetMailListParameter param = new GetMailListParameter();

		var async = NetworkManager.instance.SendMessage<IGetMailListAPI, GetMailListParameter, GetMailListResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>GetMailList failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>GetMailList success</color>"));

            foreach (var item in async.result.mails)
            {
                MailInfo mail = item.Value;

                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("MailInfo:\n");
                sb.AppendFormat("id: {0}\n", mail.uniqueKey);
                sb.AppendFormat("type: {0}\n", mail.type);
                sb.AppendFormat("title: {0}\n", mail.title);
                sb.AppendFormat("time: {0}\n", mail.time);
                sb.AppendFormat("picked: {0}\n", mail.picked);
                sb.AppendFormat("sender: {0}\n", mail.sender);
                sb.AppendFormat("content: {0}\n", mail.content);

                // A null attachment list leaves the attachments line out entirely, while an empty
                // but non-null list still prints "attachments:" followed by nothing and a newline.
                if (mail.attachements != null)
                {
                    sb.Append("attachments:");

                    for (int i = 0; i < mail.attachements.Count; ++i)
                    {
                        ItemInfo item2 = mail.attachements[i];

                        // Each attachment adds its own leading and trailing space, so two items of
                        // type A count 3 and type B count 1 print as "attachments: [A x 3]  [B x
                        // 1] ", with two spaces between entries.
                        sb.AppendFormat(" [{0} x {1}] ", item2.type, item2.count);
                    }

                    sb.Append("\n");
                }

                sb.Append("</color>\n");

                Debug.Log(sb.ToString());
            }
        }
	}

    /// <summary>
    /// Sends friendUserId directly as the new friend's userId and reports only the outcome; the
    /// friend list is not re-read afterwards.
    /// </summary>
    private IEnumerator AddFriend()
    {
        AddFriendParameter param = new AddFriendParameter();
        param.userId = friendUserId;

        var async = NetworkManager.instance.SendMessage<IAddFriendAPI, AddFriendParameter, AddFriendResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>AddFriend failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>AddFriend success</color>"));
        }
    }

	/// <summary>
	/// Sends friendUserId as the friend to remove. Its handler singles out InvalidRemoveFriendTime
	/// the way the account lookups single out AccountNotFound.
	/// </summary>
	private IEnumerator RemoveFriend()
	{
        RemoveFriendParameter param = new RemoveFriendParameter();
        param.userId = friendUserId;

		var async = NetworkManager.instance.SendMessage<IRemoveFriendAPI, RemoveFriendParameter, RemoveFriendResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            // InvalidRemoveFriendTime is the only code that gets false from this handler; every
            // other error gets true.
            if (e.code == ErrorCode.InvalidRemoveFriendTime)
            {
                return false;
            }

            return true;
        });

        yield return StartCoroutine(async);

        // An error whose code is InvalidRemoveFriendTime fails this test and drops into the else
        // branch, so it is logged with the green success line rather than the red failure line.
        if(async.hasError && async.error.code !=  ErrorCode.InvalidRemoveFriendTime)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>RemoveFriend failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>RemoveFriend success</color>"));
        }
    }

    /// <summary>
    /// On success it logs the friend count and then each friend id as its own entry. result.friends
    /// is read by index, so the count line and the loop always agree.
    /// </summary>
    private IEnumerator GetFriendList()
    {
        GetFriendListParameter param = new GetFriendListParameter();

        var async = NetworkManager.instance.SendMessage<IGetFriendListAPI, GetFriendListParameter, GetFriendListResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>GetFriendList failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>GetFriendList success</color>"));
            Debug.Log(string.Format("<color=green>Friend Count: {0}</color>", async.result.friends.Count));

            for (int i = 0; i < async.result.friends.Count; ++i)
            {
                string friendId = async.result.friends[i];
                Debug.Log(string.Format("<color=green>{0}</color>", friendId));
            }
        }
    }

    /// <summary>
    /// Sends friendUserId as the user to receive the request and reports only success or failure.
    /// </summary>
    private IEnumerator AddFriendRequest()
    {
        AddFriendRequestParameter param = new AddFriendRequestParameter();
        param.userId = friendUserId;

        var async = NetworkManager.instance.SendMessage<IAddFriendRequestAPI, AddFriendRequestParameter, AddFriendRequestResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>AddFriendRequest failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>AddFriendRequest success</color>"));
        }
    }

    /// <summary>
    /// Uses the same ConfirmMakeFriend request as RefuseMakeFriend, with agree set to true. Only
    /// that flag distinguishes the two buttons, and both take the other user's id from
    /// friendUserId.
    /// </summary>
    private IEnumerator AgreeMakeFriend()
    {
        ConfirmMakeFriendParameter param = new ConfirmMakeFriendParameter();
        param.userId = friendUserId;
        param.agree = true;

        var async = NetworkManager.instance.SendMessage<IConfirmMakeFriendAPI, ConfirmMakeFriendParameter, ConfirmMakeFriendResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>AgreeMakeFriend failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>AgreeMakeFriend success</color>"));
        }
    }

    /// <summary>
    /// Sends ConfirmMakeFriend with agree set to false for the user in friendUserId; otherwise
    /// identical to AgreeMakeFriend.
    /// </summary>
    private IEnumerator RefuseMakeFriend()
    {
        ConfirmMakeFriendParameter param = new ConfirmMakeFriendParameter();
        param.userId = friendUserId;
        param.agree = false;

        var async = NetworkManager.instance.SendMessage<IConfirmMakeFriendAPI, ConfirmMakeFriendParameter, ConfirmMakeFriendResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>RefuseMakeFriend failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>RefuseMakeFriend success</color>"));
        }
    }

    private IEnumerator RemoveMail()
    {
        RemoveMailParameter param = new RemoveMailParameter();
        // Adds to the parameter's existing mailIds list rather than replacing it, and each new
        // parameter gets exactly one id from the MailId field.
        param.mailIds.Add(mailId);

        var async = NetworkManager.instance.SendMessage<IRemoveMailAPI, RemoveMailParameter, RemoveMailResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>RemoveMail failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>RemoveMail success</color>"));
        }
    }

    /// <summary>
    /// Asks for three players. The loop below prints however many come back, so a shorter list
    /// simply logs fewer entries.
    /// </summary>
    private IEnumerator GetRandomActivePlayers()
    {
        GetRandomActivePlayersParameter param = new GetRandomActivePlayersParameter();
        param.count = 3;

        var async = NetworkManager.instance.SendMessage<IGetRandomActivePlayersAPI, GetRandomActivePlayersParameter, GetRandomActivePlayersResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>GetRandomActivePlayers failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>GetRandomActivePlayers success</color>"));

            for (int i = 0; i < async.result.players.Count; ++i)
            {
                SimplifiedPlayerInfo info = async.result.players[i];

                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.AppendFormat("UserId: {0}\n", info.id);
                sb.AppendFormat("NickName: {0}\n", info.nickName);
                sb.AppendFormat("DuelPoint: {0}\n", info.duelPoint);
                // string.Format would render a null icon id as empty text; the ?? substitution
                // prints the word null instead, so a missing value is distinguishable from an
                // empty one.
                sb.AppendFormat("IconId: {0}\n", info.iconId ?? "null");
                sb.AppendFormat("IconUrl: {0}\n", info.iconUrl ?? "null");
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }
        }
    }

    /// <summary>
    /// Sends findUserId as the single entry of playerIds. It loops over every returned player, so
    /// any number of entries in result.players is logged, each with a SimplifiedPlayerInfo header.
    /// </summary>
    private IEnumerator FindSimplifiedPlayerInfoWithUserId()
    {
        GetSimplifiedPlayerInfoParameter param = new GetSimplifiedPlayerInfoParameter();
        param.playerIds.Add(findUserId);

        var async = NetworkManager.instance.SendMessage<IGetSimplifiedPlayerInfo, GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult>(param, null, null, true, 0, false, (NetError e) =>
        {
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>FindSimplifiedPlayerInfoWithUserId failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>FindSimplifiedPlayerInfoWithUserId success</color>"));

            for (int i = 0; i < async.result.players.Count; ++i)
            {
                SimplifiedPlayerInfo info = async.result.players[i];

                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("SimplifiedPlayerInfo:\n");
                sb.AppendFormat("UserId: {0}\n", info.id);
                sb.AppendFormat("NickName: {0}\n", info.nickName);
                sb.AppendFormat("DuelPoint: {0}\n", info.duelPoint);
                // As in GetRandomActivePlayers, a null icon id or icon URL is printed as the
                // literal text null rather than left blank.
                sb.AppendFormat("IconId: {0}\n", info.iconId ?? "null");
                sb.AppendFormat("IconUrl: {0}\n", info.iconUrl ?? "null");
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }
        }
    }

	/// <summary>
	/// Prints result.mails with exactly the same per-mail layout and null-attachment rule as
	/// GetMailList, but it comes from the friend-gift mail request.
	/// </summary>
	private IEnumerator GetFriendGiftMailList()
	{
        GetFriendGiftMailListParameter param = new GetFriendGiftMailListParameter();

		var async = NetworkManager.instance.SendMessage<IGetFriendGiftMailListAPI, GetFriendGiftMailListParameter, GetFriendGiftMailListResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>GetFriendGiftMailList failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>GetFriendGiftMailList success</color>"));

            foreach (var item in async.result.mails)
            {
                MailInfo mail = item.Value;

                StringBuilder sb = new StringBuilder();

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

                    for (int i = 0; i < mail.attachements.Count; ++i)
                    {
                        ItemInfo item2 = mail.attachements[i];

                        sb.AppendFormat(" [{0} x {1}] ", item2.type, item2.count);
                    }

                    sb.Append("\n");
                }

                sb.Append("</color>\n");

                Debug.Log(sb.ToString());
            }
        }
	}

	/// <summary>
	/// Sends an empty parameter. On success it prints up to three independent parts, sendInfo,
	/// receiveInfo and sendRecords, each only when it is non-null; a null part is skipped silently.
	/// </summary>
	private IEnumerator GetFriendGiftRecord()
	{
        GetFriendGiftRecordParameter param = new GetFriendGiftRecordParameter();

		var async = NetworkManager.instance.SendMessage<IGetFriendGiftRecordAPI, GetFriendGiftRecordParameter, GetFriendGiftRecordResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>GetFriendGiftRecord failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>GetFriendGiftRecord success</color>"));

            if (async.result.sendInfo != null)
            {
                // The raw lastTime is divided by 1000 before ToDateTimeUTC, while the laststamp
                // line prints it undivided. A stamp of 5000 is therefore logged as laststamp 5000,
                // and 5 is what gets converted. The date prints with a four-digit year and a
                // 24-hour clock.
                DateTime date = TimeUtility.ToDateTimeUTC(async.result.sendInfo.lastTime / 1000);
                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("SendGiftInfo:\n");
                sb.AppendFormat("count: {0}\n", async.result.sendInfo.count);
                sb.AppendFormat("laststamp: {0}\n", async.result.sendInfo.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }

            if (async.result.receiveInfo != null)
            {
                DateTime date = TimeUtility.ToDateTimeUTC(async.result.receiveInfo.lastTime / 1000);
                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("ReceiveGiftInfo:\n");
                sb.AppendFormat("count: {0}\n", async.result.receiveInfo.count);
                sb.AppendFormat("laststamp: {0}\n", async.result.receiveInfo.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }

            if (async.result.sendRecords != null)
            {
                // Each sendRecords entry's Value carries a userId, count and lastTime, and it is
                // converted and logged as its own entry, using the same divide-by-1000 rule as the
                // summary blocks.
                foreach (var item in async.result.sendRecords)
                {
                    DateTime date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000);
                    StringBuilder sb = new StringBuilder();

                    sb.Append("<color=green>");
                    sb.Append("SendGiftRecordInfo:");
                    sb.AppendFormat("userId: {0}\n", item.Value.userId);
                    sb.AppendFormat("count: {0}\n", item.Value.count);
                    sb.AppendFormat("laststamp: {0}\n", item.Value.lastTime);
                    sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                    sb.Append("</color>");

                    Debug.Log(sb.ToString());
                }
            }
        }
	}

	/// <summary>
	/// Sends friendUserId as the gift recipient. On success it prints whichever of sendInfo,
	/// receiveInfo and sendRecords the result carries, in the same layout and with the same null
	/// checks as GetFriendGiftRecord.
	/// </summary>
	private IEnumerator SendGiftToFriend()
	{
        SendGiftToFriendParameter param = new SendGiftToFriendParameter();
        param.userId = friendUserId;

		var async = NetworkManager.instance.SendMessage<ISendGiftToFriendAPI, SendGiftToFriendParameter, SendGiftToFriendResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>SendGiftToFriend failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>SendGiftToFriend success</color>"));

            if (async.result.sendInfo != null)
            {
                // Uses the same timestamp handling as GetFriendGiftRecord: lastTime divided by
                // 1000 goes to ToDateTimeUTC, and laststamp shows the original value.
                DateTime date = TimeUtility.ToDateTimeUTC(async.result.sendInfo.lastTime / 1000);
                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("SendGiftInfo:\n");
                sb.AppendFormat("count: {0}\n", async.result.sendInfo.count);
                sb.AppendFormat("laststamp: {0}\n", async.result.sendInfo.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }

            if (async.result.receiveInfo != null)
            {
                DateTime date = TimeUtility.ToDateTimeUTC(async.result.receiveInfo.lastTime / 1000);
                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("ReceiveGiftInfo:\n");
                sb.AppendFormat("count: {0}\n", async.result.receiveInfo.count);
                sb.AppendFormat("laststamp: {0}\n", async.result.receiveInfo.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }

            if (async.result.sendRecords != null)
            {
                // Logs one entry per send record, reading userId, count and lastTime from each
                // entry's Value.
                foreach (var item in async.result.sendRecords)
                {
                    DateTime date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000);
                    StringBuilder sb = new StringBuilder();

                    sb.Append("<color=green>");
                    sb.Append("SendGiftRecordInfo:");
                    sb.AppendFormat("userId: {0}\n", item.Value.userId);
                    sb.AppendFormat("count: {0}\n", item.Value.count);
                    sb.AppendFormat("laststamp: {0}\n", item.Value.lastTime);
                    sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                    sb.Append("</color>");

                    Debug.Log(sb.ToString());
                }
            }
        }
	}

	/// <summary>
	/// Sends friendUserId as the user whose gift is taken. The result has the same three optional
	/// parts as SendGiftToFriend and is printed identically.
	/// </summary>
	private IEnumerator ReceiveGiftFromFriend()
	{
        ReceiveGiftFromFriendParameter param = new ReceiveGiftFromFriendParameter();
        param.userId = friendUserId;

		var async = NetworkManager.instance.SendMessage<IReceiveGiftFromFriendAPI, ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult>(param, null, null, true, 0, false, (NetError e) =>
		{
            return false;
        });

        yield return StartCoroutine(async);

        if(async.hasError)
        {
            Debug.Log(async.error.code);

            Debug.Log(string.Format("<color=red>ReceiveGiftFromFriend failed with error: {0}</color>", async.error.message));
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>ReceiveGiftFromFriend success</color>"));

            if (async.result.sendInfo != null)
            {
                // Each of the three blocks converts its own lastTime separately, so a null
                // sendInfo does not prevent receiveInfo or sendRecords from being printed.
                DateTime date = TimeUtility.ToDateTimeUTC(async.result.sendInfo.lastTime / 1000);
                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("SendGiftInfo:\n");
                sb.AppendFormat("count: {0}\n", async.result.sendInfo.count);
                sb.AppendFormat("laststamp: {0}\n", async.result.sendInfo.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }

            if (async.result.receiveInfo != null)
            {
                DateTime date = TimeUtility.ToDateTimeUTC(async.result.receiveInfo.lastTime / 1000);
                StringBuilder sb = new StringBuilder();

                sb.Append("<color=green>");
                sb.Append("ReceiveGiftInfo:\n");
                sb.AppendFormat("count: {0}\n", async.result.receiveInfo.count);
                sb.AppendFormat("laststamp: {0}\n", async.result.receiveInfo.lastTime);
                sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                sb.Append("</color>");

                Debug.Log(sb.ToString());
            }

            if (async.result.sendRecords != null)
            {
                // An empty but non-null sendRecords passes the null check and logs nothing
                // further, the same as a null one.
                foreach (var item in async.result.sendRecords)
                {
                    DateTime date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000);
                    StringBuilder sb = new StringBuilder();

                    sb.Append("<color=green>");
                    sb.Append("SendGiftRecordInfo:");
                    sb.AppendFormat("userId: {0}\n", item.Value.userId);
                    sb.AppendFormat("count: {0}\n", item.Value.count);
                    sb.AppendFormat("laststamp: {0}\n", item.Value.lastTime);
                    sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
                    sb.Append("</color>");

                    Debug.Log(sb.ToString());
                }
            }
        }
    }
}
