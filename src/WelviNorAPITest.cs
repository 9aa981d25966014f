/*
 * Provides a debug screen for exercising WelviNor account calls by hand. OnGUI draws an editable
 * text field for each request parameter and a button per call. Each button starts a coroutine that
 * builds a parameter object from the fields, sends it through NetworkManager.instance, waits for
 * it, and then logs either the result in green or the error in red. The fields are state shared
 * between calls: Connect, Login and RefreshToken write accessToken (Login and RefreshToken also
 * write refreshToken), which the lookup and link calls read, and LoginWithDeviceId fills customId
 * and genericId for the custom-id and generic-id calls. A token-producing call therefore has to
 * succeed before the token-using calls have a useful token to send. Two send styles appear:
 * SendMessageWithAPI selects the call by a WelviNorAPI value and types the error as NetError,
 * while SendMessage selects it by an interface type argument.
 */
using UnityEngine;
using System.Collections;
using Dobble;
using Dobble.Net;
using Dobble.WelviNor;
using UnityEngine.UI;

public class WelviNorAPITest : MonoBehaviour
{
	/// <summary>
	/// Pixel width used for both the label and the text field of every parameter row, before the
	/// 1.5 GUI scale set in OnGUI, so 200 draws as 300 on screen.
	/// </summary>
	[Header("Config")]
	[SerializeField]
	int titleWidth = 200;

	/// <summary>
	/// These private fields are serialized so they can be set in the Inspector and also edited at
	/// runtime through the text fields OnGUI draws for them.
	/// </summary>
	[SerializeField]
	[Header("Parameters")]
	string playfabId = string.Empty;

	[SerializeField]
	string accessToken = string.Empty;

	[SerializeField]
	string refreshToken = string.Empty;

	[SerializeField]
	string userName = string.Empty;

	[SerializeField]
	string email = string.Empty;

	[SerializeField]
	string password = string.Empty;

	[SerializeField]
	string userId = string.Empty;

	/// <summary>
	/// Read only by GetUserByPartnerUserId; the link and unlink calls set their own literal "19"
	/// instead.
	/// </summary>
	[SerializeField]
	string partnerId = "19";

	[SerializeField]
	string partnerUserId = string.Empty;

	[SerializeField]
	string customId = string.Empty;

	[SerializeField]
	string deviceId = string.Empty;

	[SerializeField]
	string genericId = string.Empty;

	/// <summary>
	/// Unity calls this once per GUI event, several times a frame, so the whole screen is rebuilt
	/// each time. Each TextField returns the possibly edited text, and assigning it back to the
	/// field is what keeps the edit. Button returns true only during the click event, so one click
	/// starts one coroutine; clicking again while one is running starts a second that runs
	/// alongside it.
	/// </summary>
	void OnGUI()
	{
		// Copies the current GUI matrix and changes only its x and y scale to 1.5, so every later
		// control in this pass is drawn one and a half times as large; for example, a control 200
		// wide covers 300 pixels.
		Matrix4x4 matrix = GUI.matrix;

		matrix.m00 = 1.5f;
		matrix.m11 = 1.5f;

		GUI.matrix = matrix;

		GUILayout.Box("PlayFab");

		GUILayout.BeginHorizontal();
		GUILayout.Label("PlayFabId:", GUILayout.Width(titleWidth));
            // This is overwritten from UserProfile.current on every pass, or set to empty when
            // there is no current profile. The field therefore always shows the account id, and
            // any text typed into it is replaced on the next pass.
            playfabId = UserProfile.current == null ? string.Empty: UserProfile.current.account.id;
		playfabId = GUILayout.TextField(playfabId, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.Box("WelviNorAPI");

		GUILayout.Box("Parameters:");

		GUILayout.BeginHorizontal();
		GUILayout.Label("AccessToken:", GUILayout.Width(titleWidth));
		accessToken = GUILayout.TextField(accessToken, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("RefreshToken:", GUILayout.Width(titleWidth));
		refreshToken = GUILayout.TextField(refreshToken, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();


		GUILayout.BeginHorizontal();
		GUILayout.Label("UserName:", GUILayout.Width(titleWidth));
		userName = GUILayout.TextField(userName, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Email:", GUILayout.Width(titleWidth));
		email = GUILayout.TextField(email, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Password:", GUILayout.Width(titleWidth));
		password = GUILayout.TextField(password, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("ParterId:", GUILayout.Width(titleWidth));
		partnerId = GUILayout.TextField(partnerId, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("ParterUserId:", GUILayout.Width(titleWidth));
		partnerUserId = GUILayout.TextField(partnerUserId, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("UserId:", GUILayout.Width(titleWidth));
		userId = GUILayout.TextField(userId, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("DeviceId:", GUILayout.Width(titleWidth));
		deviceId = GUILayout.TextField(deviceId, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("CustomId:", GUILayout.Width(titleWidth));
		customId = GUILayout.TextField(customId, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("GenericId:", GUILayout.Width(titleWidth));
		genericId = GUILayout.TextField(genericId, GUILayout.Width(titleWidth));
		GUILayout.EndHorizontal();


		GUILayout.Box("Functions");
		// Each button starts the matching coroutine on this component. They share the fields
		// above, so the tokens and ids written by one call are what later buttons send.
		if (GUILayout.Button("Connect"))
		{
			StartCoroutine(Connect());
		}
		if (GUILayout.Button("Login"))
		{
			StartCoroutine(Login());
		}
		if (GUILayout.Button("RefreshToken"))
		{
			StartCoroutine(RefreshToken());
		}
		if (GUILayout.Button("GetUserById"))
		{
			StartCoroutine(GetUserById());
		}
		if (GUILayout.Button("GetUserByEmail"))
		{
			StartCoroutine(GetUserByEmail());
		}
		if (GUILayout.Button("GetUserByName"))
		{
			StartCoroutine(GetUserByName());
		}
		if (GUILayout.Button("LinkPartnerUserId"))
		{
			StartCoroutine(LinkPartnerUserId());
		}
		if (GUILayout.Button("UnlinkPartnerUserId"))
		{
			StartCoroutine(UnlinkPartnerUserId());
		}
		if (GUILayout.Button("GetFriends"))
		{
			StartCoroutine(GetFriends());
		}
		if (GUILayout.Button("GetUserInfo"))
		{
			StartCoroutine(GetUserInfo());
		}
		if (GUILayout.Button("GetUserByParterUserId"))
		{
			StartCoroutine(GetUserByPartnerUserId());
		}
		if (GUILayout.Button("GetUserInfoByUserId"))
		{
			StartCoroutine(GetUserInfoByUserId());
		}
		if (GUILayout.Button("LoginWithDeviceId"))
		{
			StartCoroutine(LoginWithDeviceId());
		}
		if (GUILayout.Button("LoginWithCustomId"))
		{
			StartCoroutine(LoginWithCustomId());
		}
		if (GUILayout.Button("UnlinkCustomId"))
		{
			StartCoroutine(UnlinkCustomId());
		}
		if (GUILayout.Button("GetUserIdsWithGenericIds"))
		{
			StartCoroutine(GetUserIdsWithGenericIds());
		}
		if (GUILayout.Button("RemoveGenericId"))
		{
			StartCoroutine(RemoveGenericId());
		}
		if (GUILayout.Button("RefreshDailySoloInfo"))
		{
			StartCoroutine(RefreshDailySoloInfo());
		}
		// This is the one action that is not a coroutine: it calls the SDK directly and logs
		// nothing here.
		if (GUILayout.Button("LoginSDK"))
		{
			LoginSDK();
		}
	}

	/// <summary>
	/// Sends an empty ConnectParameter and, on success, stores the returned access token so the
	/// token-using calls below can send it.
	/// </summary>
	IEnumerator Connect()
	{
		var param = new ConnectParameter();
		// The error callback returns false for every error; either way, the outcome is read from
		// hasError after the wait below.
		var sync = NetworkManager.instance.SendMessageWithAPI<ConnectParameter, ConnectResult, NetError>(WelviNorAPI.ConnectN, param, error: (e) =>
		{
			return false;
		});
		// Running sync as a nested coroutine suspends this one until the request finishes, so
		// hasError and result are read only once it is done.
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>Connect failed with error: {0}</color>", sync.error.ToString()));

			// Stops here so that result is not read after a failure and the stored token stays
			// unchanged.
			yield break;
		}

		accessToken = sync.result.accessToken;
		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	IEnumerator Login()
	{
		var param = new LoginParameter();
		// Uses userName when it is neither null nor empty; otherwise it sends email in the
		// userName slot, so login works with either field filled.
		if (!string.IsNullOrEmpty(userName))
		{
			param.userName = userName;
		}
		else
		{
			param.userName = email;
		}
		param.password = password;

		var sync = NetworkManager.instance.SendMessageWithAPI<LoginParameter, LoginResult, NetError>(WelviNorAPI.LoginN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>Login failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		// Stores both tokens; RefreshToken later sends this refresh token to get a new pair.
		accessToken = sync.result.accessToken;
		refreshToken = sync.result.refreshToken;
		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	/// <summary>
	/// Trades the stored refresh token for a new access token and refresh token, overwriting both.
	/// It needs a prior successful Login or RefreshToken to have a token to send.
	/// </summary>
	IEnumerator RefreshToken()
	{
		var param = new RefreshAccessTokenParameter();
		param.refreshToken = refreshToken;

		var sync = NetworkManager.instance.SendMessageWithAPI<RefreshAccessTokenParameter, RefreshAccessTokenResult, NetError>(WelviNorAPI.RefreshAccessTokenN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>RefreshToken failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		accessToken = sync.result.accessToken;
		refreshToken = sync.result.refreshToken;
		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}	

	/// <summary>
	/// Looks up a user by the userId field, authorised with the stored access token; the result is
	/// only logged, and no field changes.
	/// </summary>
	IEnumerator GetUserById()
	{
		var param = new GetUserByUserIdParameter();
		param.accessToken = accessToken;
		param.userId = userId;

		var sync = NetworkManager.instance.SendMessageWithAPI<GetUserByUserIdParameter, GetUserResult, NetError>(WelviNorAPI.GetUserByUserIdN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>GetUserById failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	/// <summary>
	/// Same pattern as GetUserById, but keyed by the email field.
	/// </summary>
	IEnumerator GetUserByEmail()
	{
		var param = new GetUserByUserEmailParameter();
		param.accessToken = accessToken;
		param.email = email;

		var sync = NetworkManager.instance.SendMessageWithAPI<GetUserByUserEmailParameter, GetUserResult, NetError>(WelviNorAPI.GetUserByUserEmailN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>GetUserByEmail failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	/// <summary>
	/// Same pattern again, keyed by the userName field.
	/// </summary>
	IEnumerator GetUserByName()
	{
		var param = new GetUserByUserNameParameter();
		param.accessToken = accessToken;
		param.userName = userName;

		var sync = NetworkManager.instance.SendMessageWithAPI<GetUserByUserNameParameter, GetUserResult, NetError>(WelviNorAPI.GetUserByUsernameN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>GetUserByName failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	IEnumerator LinkPartnerUserId()
	{
		var param = new LinkPartnerUserIdParameter();
		param.accessToken = accessToken;
		// The partner id is the literal "19" here, not the partnerId field, so editing that field
		// does not change what this call sends.
		param.partnerId = "19";
		param.partnerUserId = partnerUserId;

		var sync = NetworkManager.instance.SendMessageWithAPI<LinkPartnerUserIdParameter, LinkPartnerUserIdResult, NetError>(WelviNorAPI.LinkPartnerUserIdN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>Connect failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	/// <summary>
	/// Mirrors LinkPartnerUserId with the same fixed partner id and the partnerUserId field; only
	/// the result type differs.
	/// </summary>
	IEnumerator UnlinkPartnerUserId()
	{
		var param = new UnlinkPartnerUserIdParameter();
		param.accessToken = accessToken;
		param.partnerId = "19";
		param.partnerUserId = partnerUserId;

		var sync = NetworkManager.instance.SendMessageWithAPI<UnlinkPartnerUserIdParameter, UnlinkPartnerUserIdResult, NetError>(WelviNorAPI.UnlinkPartnerUserIdN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>Connect failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	/// <summary>
	/// Sends only the access token, so the friends returned are tied to whichever account that
	/// token belongs to.
	/// </summary>
	IEnumerator GetFriends()
	{
		var param = new GetFriendsParameter();
		param.accessToken = accessToken;

		var sync = NetworkManager.instance.SendMessageWithAPI<GetFriendsParameter, GetFriendsResult, NetError>(WelviNorAPI.GetFriendsN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>GetFriends failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	/// <summary>
	/// Needs only the access token; GetUserInfoByUserId adds a userId and returns the same result
	/// type.
	/// </summary>
	IEnumerator GetUserInfo()
	{
		var param = new GetUserInfoParameter();
		param.accessToken = accessToken;

		var sync = NetworkManager.instance.SendMessageWithAPI<GetUserInfoParameter, GetUserInfoResult, NetError>(WelviNorAPI.GetUserInfoN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>GetUserInfo failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	IEnumerator GetUserByPartnerUserId()
	{
		GetUserByParterUserIdParameter param = new GetUserByParterUserIdParameter();
		// Unlike the link and unlink calls, this call reads partnerId from its field.
		param.partnerId = partnerId;
		param.partnerUserId = partnerUserId;
		param.accessToken = accessToken;

		var sync = NetworkManager.instance.SendMessageWithAPI<GetUserByParterUserIdParameter, GetUserByParterUserIdResult, NetError>(WelviNorAPI.GetUserByParterUserIdN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>GetUserByName failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	IEnumerator GetUserInfoByUserId()
	{
		GetUserInfoByUserIdParameter param = new GetUserInfoByUserIdParameter();
		param.userId = userId;
		param.accessToken = accessToken;

		var sync = NetworkManager.instance.SendMessageWithAPI<GetUserInfoByUserIdParameter, GetUserInfoResult, NetError>(WelviNorAPI.GetUserInfoByUserIdN, param, error: (e) =>
		{
			return false;
		});
		yield return StartCoroutine(sync);

		if (sync.hasError)
		{
			Debug.Log(string.Format("<color=red>GetUserInfo failed with error: {0}</color>", sync.error.ToString()));

			yield break;
		}

		Debug.Log(string.Format("<color=green>{0}</color>", sync.result.ToString()));
	}

	/// <summary>
	/// Logs in by the deviceId field without creating an account, since createAccount is false. On
	/// success it logs the account details and copies welvinorId into customId and genericId for
	/// the custom-id and generic-id buttons.
	/// </summary>
	private IEnumerator LoginWithDeviceId()
	{
		var param = new LoginWithDeviceIdParameter();
		param.deviceId = deviceId;
		param.createAccount = false;

		// This style picks the call by the interface type argument rather than a WelviNorAPI
		// value; the error is then read through async.error and its code.
		var async = NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(param, error: (e) =>
		{
			return false;
		});

		yield return StartCoroutine(async);

		if (async.hasError)
		{
			// Logs the bare error code first, then the full error text.
			Debug.Log(async.error.code.ToString());
			Debug.Log(string.Format("<color=red>LoginWithDeviceId failed with error: {0}</color>", async.error.ToString()));
			yield break;
		}

		Debug.Log(string.Format("<color=green>LoginWithDeviceId success</color>"));


		// Builds one multi-line log entry inside a single color tag, so all account fields appear
		// together in the console.
		if (async.result.accountInfo != null)
		{
			var accountInfo = async.result.accountInfo;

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

		// Both ids get the same welvinorId value, so LoginWithCustomId, UnlinkCustomId and
		// RemoveGenericId can follow straight away without typing ids.
		if (async.result != null && async.result.accountInfo != null)
		{
			customId = async.result.accountInfo.welvinorId;
			genericId = async.result.accountInfo.welvinorId;
		}
	}

	/// <summary>
	/// Logs in by the customId field and logs the account details. Unlike LoginWithDeviceId, it
	/// sets no createAccount flag and writes no fields back.
	/// </summary>
	private IEnumerator LoginWithCustomId()
	{
		var param = new LoginWithCustomIdParameter();
		param.customId = customId;

		var async = NetworkManager.instance.SendMessage<ILoginWithCustomIdAPI, LoginWithCustomIdParameter, LoginResult>(param, error: (e) =>
			{
				return false;
			});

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
			var accountInfo = async.result.accountInfo;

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
	/// Sends the customId field to be unlinked and logs only success or failure.
	/// </summary>
	private IEnumerator UnlinkCustomId()
	{
		var param = new UnlinkCustomIdParameter();
		param.customId = customId;

		var async = NetworkManager.instance.SendMessage<IUnlinkCustomIdAPI, UnlinkCustomIdParameter, UnlinkCustomIdResult>(param, error: (e) =>
			{
				return false;
			});

		yield return StartCoroutine(async);

		if (async.hasError)
		{
			Debug.Log(async.error.code.ToString());
			Debug.Log(string.Format("<color=red>UnlinkCustomId failed with error: {0}</color>", async.error.ToString()));
			yield break;
		}

		Debug.Log(string.Format("<color=green>UnlinkCustomId success</color>"));
	}

	private IEnumerator GetUserIdsWithGenericIds()
	{
		var param = new GetUserIdsWithGenericIdsParameter();
		// The id list holds a single entry taken from customId, not genericId, under the fixed
		// service name "zenmerix".
		param.genericIds = new System.Collections.Generic.List<string>() { customId };
		param.serviceName = "zenmerix";

		var async = NetworkManager.instance.SendMessage<IGetUserIdsWithGenericIdsAPI, GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult>(param, error: (e) =>
			{
				return false;
			});

		yield return StartCoroutine(async);

		if (async.hasError)
		{
			Debug.Log(async.error.code.ToString());
			Debug.Log(string.Format("<color=red>GetUserIdsWithGenericIds failed with error: {0}</color>", async.error.ToString()));
			yield break;
		}

		Debug.Log(string.Format("<color=green>GetUserIdsWithGenericIds success</color>"));

		if (async.result != null)
		{
			// Logs each returned user id as its own entry, in the order the result list holds
			// them.
			for (var i = 0; i < async.result.ids.Count; ++i)
				Debug.Log(string.Format("<color=green>UserId: {0}</color>", async.result.ids[i]));
		}
	}

	private IEnumerator RemoveGenericId()
	{
		// Removes the genericId field under the same fixed service name that the generic-id lookup
		// uses.
		var param = new RemoveGenericIdParameter();
		param.genericId = genericId;
		param.serviceName = "zenmerix";

		var async = NetworkManager.instance.SendMessage<IRemoveGenericIdAPI, RemoveGenericIdParameter, RemoveGenericIdResult>(param, error: (e) =>
			{
				return false;
			});

		yield return StartCoroutine(async);

		if (async.hasError)
		{
			Debug.Log(async.error.code.ToString());
			Debug.Log(string.Format("<color=red>RemoveGenericId failed with error: {0}</color>", async.error.ToString()));
			yield break;
		}

		Debug.Log(string.Format("<color=green>RemoveGenericId success</color>"));
	}

	private IEnumerator RefreshDailySoloInfo()
	{
		var param = new RefreshDailySoloInfoParameter();
		// Fixed test values: a score of 1000, and a rank list with the single entry 1 added to the
		// list the new parameter object holds.
		param.score = 1000;
		param.ranks.Add(1);

		var async = NetworkManager.instance.SendMessage<IRefreshDailySoloInfoAPI, RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult>(param, error: (e) =>
			{
				return false;
			});

		yield return StartCoroutine(async);

		if (async.hasError)
		{
			Debug.Log(async.error.code.ToString());
			Debug.Log(string.Format("<color=red>RefreshDailySoloInfo failed with error: {0}</color>", async.error.ToString()));
			yield break;
		}

		Debug.Log(string.Format("<color=green>RefreshDailySoloInfo success</color>"));

		if (async.result != null)
		{
			// Only the day value of the result is logged.
			Debug.Log(string.Format("<color=green>Day {0}</color>", async.result.day));
		}
	}

	private void LoginSDK()
	{
		WelviNorSDK.instance.Login();
	}
}
