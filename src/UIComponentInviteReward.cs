/*
 * A Unity panel that shows a ladder of invite-count rewards and one Facebook button that either
 * links an account or invites friends. Awake fills each reward slot from GamePlayDataManager's
 * list of (threshold, item) pairs. OnEnable then ticks the slots the user's successful invite
 * count has reached, sizes the progress bar and redraws the button. The button and its callbacks
 * share LinkAccountManager's single pair of link callbacks: each handler here assigns or clears
 * them, then revalidates the link and redraws the button. A separate coroutine runs link, login,
 * account check and app request one after another, waiting on an AsyncHandle between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentInviteReward : MonoBehaviour
{
	/// <summary>
	/// Widgets of one reward slot; slots are matched to reward entries by list index.
	/// </summary>
	[Serializable]
	public class UIItem
	{
		public GameObject goItem;

		public Image imgCheckMark;

		public Image imgIcon;

		public RectTransform rftIcon;

		public Text txtLevel;

		public Text txtAmount;
	}

	[Header("Reward Items")]
	[SerializeField]
	private List<UIItem> _uiItems;

	[SerializeField]
	private SpriteSet _uiIcons;

	[Header("Progress Bar")]
	[SerializeField]
	private Text _txtProgress;

	[SerializeField]
	private RectTransform _rtfProgress;

	[Space(10f)]
	[SerializeField]
	private List<RectTransform> _rtfProgressSizes;

	[SerializeField]
	[Header("Invite")]
	private Button _btnFacebook;

	[SerializeField]
	private Text _txtFacebook;

	[SerializeField]
	private Text _txtReward;

	[SerializeField]
	private Image _imgReward;

	[SerializeField]
	private GameObject _goReward;

	/// <summary>
	/// Runs once. It hides every check mark; OnEnable, which follows, turns on the reached ones.
	/// </summary>
	private void Awake()
	{
		_btnFacebook.onClick.AddListener(OnClickFacebook);
		List<Tuple<int, ItemInfo>> facebookInviteRewardInfos = GamePlayDataManager.instance.facebookInviteRewardInfos;
		Vector2 sizeDelta = new Vector2(200f, 200f);
		Vector2 resourceIconSize = new Vector2(145f, 145f);
		for (int i = 0; i < facebookInviteRewardInfos.Count && i < _uiItems.Count; i++)
		{
			Tuple<int, ItemInfo> tuple = facebookInviteRewardInfos[i];
			UIItem uIItem = _uiItems[i];
			// Resource-type rewards use a smaller 145x145 icon box, everything else 200x200.
			bool isResourceItem = tuple.Item2.type == ItemType.Gold || tuple.Item2.type == ItemType.Gem || tuple.Item2.type == ItemType.Energy || tuple.Item2.type == ItemType.OnlineEnergy || tuple.Item2.type == ItemType.Experience;
			// GetIcon returns null for types it has no case for, such as OnlineEnergy.
			uIItem.imgIcon.sprite = GetIcon(tuple.Item2);
			uIItem.rftIcon.sizeDelta = ((!isResourceItem) ? sizeDelta : resourceIconSize);
			uIItem.txtAmount.text = tuple.Item2.count.ToString();
			// A count of 1 or less hides the amount label.
			uIItem.txtAmount.gameObject.SetActive(tuple.Item2.count > 1);
			uIItem.imgCheckMark.gameObject.SetActive(false);
			// Item1 is the invite count needed for this reward, shown as the slot's level.
			uIItem.txtLevel.text = tuple.Item1.ToString();
		}
	}

	private void OnEnable()
	{
		// Runs every time the panel is shown, so progress and button state are re-read from the
		// profile and link manager each time.
		UpdateProgress(UserProfile.current.gameInfo.facebookInvitationSuccessCount);
		// Revalidating first lets RefreshFacebookButtonStatus read an up-to-date
		// LinkedAccountInfo.
		MonoSingleton<LinkAccountManager>.instance.ValidateLinkedInfo();
		RefreshFacebookButtonStatus();
	}

	private void UpdateProgress(int progress)
	{
		// Clamped into the template range, e.g. with 4 size templates a count of 7 becomes 3, so
		// thresholds above Count-1 are never ticked.
		progress = Mathf.Clamp(progress, 0, _rtfProgressSizes.Count - 1);
		List<Tuple<int, ItemInfo>> facebookInviteRewardInfos = GamePlayDataManager.instance.facebookInviteRewardInfos;
		for (int i = 0; i < facebookInviteRewardInfos.Count && i < _uiItems.Count; i++)
		{
			Tuple<int, ItemInfo> tuple = facebookInviteRewardInfos[i];
			UIItem uIItem = _uiItems[i];
			// A threshold equal to progress counts as reached, e.g. threshold 3 at 3 invites turns
			// green.
			bool isReached = tuple.Item1 <= progress;
			uIItem.imgCheckMark.gameObject.SetActive(isReached);
			uIItem.txtLevel.color = ((!isReached) ? Color.white : Color.green);
		}
		_txtProgress.text = progress.ToString();
		_rtfProgress.sizeDelta = _rtfProgressSizes[progress].sizeDelta;
	}

	/// <summary>
	/// Maps a reward item to its sprite; boxes go through box data, the four resource types use
	/// fixed names.
	/// </summary>
	private Sprite GetIcon(ItemInfo info)
	{
		Sprite result = null;
		switch (info.type)
		{
		case ItemType.Box:
		{
			RewardBoxTemplateInfo boxInfo = null;
			// A box listed in ShopBoxMatch resolves to a concrete box by the arena for the user's
			// duel points. Only ids absent from that map fall back to a direct rewardBoxInfos
			// lookup, so a listed box with no entry for that arena gets no icon.
			if (MonoSingleton<ShopDataManager>.instance.ShopBoxMatch.TryGetValue(info.id, out var boxDetails))
			{
				int arenaByDuelPoint = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
				if (boxDetails.TryGetValue(arenaByDuelPoint, out var boxDetail) && GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(boxDetail.boxId, out boxInfo))
				{
					result = _uiIcons[boxInfo.icon];
				}
			}
			else if (GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(info.id, out boxInfo))
			{
				result = _uiIcons[boxInfo.icon];
			}
			break;
		}
		case ItemType.Gold:
			result = _uiIcons["common_icon_monery"];
			break;
		case ItemType.Gem:
			result = _uiIcons["common_icon_diamond"];
			break;
		case ItemType.Energy:
			result = _uiIcons["common_icon_energy"];
			break;
		case ItemType.Experience:
			result = _uiIcons["common_icon_exp"];
			break;
		}
		return result;
	}

	private void OnClickFacebook()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		Debug.Log("OnClickInvite");
		// Inviting needs both a linked Facebook id and a live FB session; any other state goes to
		// the link flow.
		if (!string.IsNullOrEmpty(LinkedAccountInfo.facebookId) && FB.IsLoggedIn)
		{
			MonoSingleton<LinkAccountManager>.instance.InviteFacebookFriends(OnInviteFacebookAccountResult);
			return;
		}
		// The callbacks are assigned, not added, so they replace whatever another screen
		// registered on the shared manager.
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = OnLinkFacebookAccountResult;
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = OnLinkFacebookAccountError;
		// Tags the link attempt for analytics as coming from this screen.
		MonoSingleton<LinkAccountManager>.instance.from = AnalyticsLogger.ESocialNetworkConnectFrom.ADD_FRIEND_SCREEN;
		MonoSingleton<LinkAccountManager>.instance.LinkFacebookAccount();
	}

	private void RefreshFacebookButtonStatus()
	{
		// Three states: no linked id shows connect text with a one-off gem badge, linked but
		// logged out shows reconnect, logged in shows invite with a per-friend gem badge.
		if (string.IsNullOrEmpty(LinkedAccountInfo.facebookId))
		{
			_txtFacebook.text = LocalizationManager.Get("LOC_LOGIN_CONNECT_FACEBOOK");
			_goReward.gameObject.SetActive(LinkedSocialRewardInfo.facebook);
			// Decides the badge's final visibility: shown with the connect reward only while the
			// Facebook link reward has not been granted.
			if (!LinkedSocialRewardInfo.facebook)
			{
				_goReward.gameObject.SetActive(true);
				_txtReward.text = $"+{GameConfig.GetValue<int>("connect_facebook_reward_gem")}";
			}
			else
			{
				_goReward.gameObject.SetActive(false);
			}
		}
		else if (!FB.IsLoggedIn)
		{
			// The linked display name is used, falling back to the raw id when the name is empty.
			_txtFacebook.text = string.Format(LocalizationManager.Get("LOC_LOGIN_RECONNECT_FACEBOOK"), string.IsNullOrEmpty(LinkedAccountInfo.facebookName) ? LinkedAccountInfo.facebookId : LinkedAccountInfo.facebookName);
			_goReward.gameObject.SetActive(false);
		}
		else
		{
			_txtFacebook.text = string.Format(LocalizationManager.Get("LOC_INVITE_FRIENDS_BUTTON"), string.IsNullOrEmpty(LinkedAccountInfo.facebookName) ? LinkedAccountInfo.facebookId : LinkedAccountInfo.facebookName);
			_goReward.gameObject.SetActive(true);
			_txtReward.text = $"+{GameConfig.GetValue<int>("gem_reward_for_one_invited_friend_reaching_level3")}";
		}
	}

	/// <summary>
	/// Link success and error are handled alike: unhook both callbacks so the next attempt starts
	/// clean, then revalidate and redraw.
	/// </summary>
	private void OnLinkFacebookAccountResult(string message)
	{
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = null;
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = null;
		MonoSingleton<LinkAccountManager>.instance.ValidateLinkedInfo();
		RefreshFacebookButtonStatus();
	}

	private void OnLinkFacebookAccountError(string error)
	{
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = null;
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = null;
		MonoSingleton<LinkAccountManager>.instance.ValidateLinkedInfo();
		RefreshFacebookButtonStatus();
	}

	/// <summary>
	/// Logs an invite as sent whatever the message says, after the same cleanup and redraw as the
	/// link handlers.
	/// </summary>
	private void OnInviteFacebookAccountResult(string message)
	{
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = null;
		MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = null;
		MonoSingleton<LinkAccountManager>.instance.ValidateLinkedInfo();
		RefreshFacebookButtonStatus();
		MonoSingleton<AnalyticsLogger>.instance.LogInviteSent(AnalyticsLogger.EInviteChannel.FACEBOOK, AnalyticsLogger.EInvitePurpose.INSTALL);
	}

	private void RefreshFacebookStatus()
	{
	}

	private void FacebookInviteFriends()
	{
		StartCoroutine(RunFacebookInviteFriend());
	}

	/// <summary>
	/// Each step ends the coroutine early on failure: link if no id, re-check the id, log in if
	/// needed, reject a session for a different account, then send the request.
	/// </summary>
	private IEnumerator RunFacebookInviteFriend()
	{
		Debugger.Log($"<color=magenta>RunFacebookInviteFriend Begin</color>");
		AsyncHandle handle = new AsyncHandle();
		// The handle is reused across steps, so it is reset before each wait.
		handle.Reset();
		Debugger.Log($"<color=magenta>linked facebookId = {LinkedAccountInfo.facebookId ?? "null"}</color>");
		if (string.IsNullOrEmpty(LinkedAccountInfo.facebookId))
		{
			MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = delegate(string message)
			{
				Debugger.Log($"<color=magenta>onFacebookLinkResult message = {message ?? "null"}</color>");
				MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = null;
				MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = null;
				handle.finished = true;
			};
			MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = delegate(string error)
			{
				Debugger.Log($"<color=magenta>onFacebookLinkError error = {error ?? "null"}</color>");
				MonoSingleton<LinkAccountManager>.instance.onFacebookLinkResult = null;
				MonoSingleton<LinkAccountManager>.instance.onFacebookLinkError = null;
				handle.error = error;
				handle.finished = true;
			};
			MonoSingleton<LinkAccountManager>.instance.from = AnalyticsLogger.ESocialNetworkConnectFrom.ADD_FRIEND_SCREEN;
			MonoSingleton<LinkAccountManager>.instance.LinkFacebookAccount();
			// Waits until a callback sets finished; the extra null yield gives the link manager
			// one more frame before LinkedAccountInfo is read.
			yield return StartCoroutine(handle);
			yield return null;
			if (handle.error != null)
			{
				Debugger.Log($"<color=magenta>Link facebook account error</color>");
				yield break;
			}
		}
		// Re-checked because a link "result" callback does not by itself guarantee an id was
		// stored.
		if (string.IsNullOrEmpty(LinkedAccountInfo.facebookId))
		{
			Debugger.Log($"<color=magenta>facebook account not linked</color>");
			yield break;
		}
		if (!FB.IsLoggedIn)
		{
			Debugger.Log($"<color=magenta>Begin login with facebook.</color>");
			handle.Reset();
			Debugger.Log($"<color=magenta>Begin login facebook</color>");
			// Records leaving for the external login page; the reverse transition is logged after
			// the wait.
			AnalyticsLogger.EScreenType lastScreen = MonoSingleton<AnalyticsLogger>.instance.lastScreenType;
			MonoSingleton<AnalyticsLogger>.instance.LogScreen(lastScreen, AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE);
			FB.LogInWithReadPermissions(new List<string>
			{
				"public_profile",
				"email",
				"user_friends"
			}, delegate(ILoginResult result)
			{
				string error = null;
				if (result == null)
				{
					Debugger.Log($"<color=magenta> FB Login: result is null</color>");
					error = "[Error] FB login result is null";
				}
				else if (!string.IsNullOrEmpty(result.Error))
				{
					Debugger.Log($"<color=magenta>[Error] FB Login: Login Error {result.Error}</color>");
					error = "[Error] FB login result is null";
				}
				else if (result.Cancelled)
				{
					Debugger.Log($"<color=magenta>FB Login: Login canceled</color>");
					// A cancel is kept in data rather than error so it takes its own exit below.
					handle.data = "cancel";
				}
				else if (string.IsNullOrEmpty(result.RawResult))
				{
					Debugger.Log($"<color=magenta>FB Login: Login RawResult is null</color>");
					error = "[Error] FB login raw result is null";
				}
				else
				{
					Debugger.Log($"<color=magenta>FB Login: Success</color>");
					Debugger.Log($"<color=magenta>FB Login: Status IsLogin = {FB.IsLoggedIn}, IsInitialized {FB.IsInitialized}</color>");
					Debugger.Log($"<color=magenta>FB Login: UserId {AccessToken.CurrentAccessToken.UserId}</color>");
				}
				handle.error = error;
				handle.finished = true;
			});
			yield return StartCoroutine(handle);
			MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE, lastScreen);
			Debugger.Log($"<color=magenta>End login facebook</color>");
			if (handle.error != null)
			{
				Debugger.Log($"<color=magenta>Facebook Login Error {handle.error.ToString()}</color>");
				if (FB.IsLoggedIn)
				{
					FB.LogOut();
				}
				yield break;
			}
			if (handle.data != null)
			{
				Debugger.Log($"<color=magenta>Facebook Login Cancel Error</color>");
				if (FB.IsLoggedIn)
				{
					FB.LogOut();
				}
				yield break;
			}
			// Logged in as someone other than the linked account: log out, show a message naming
			// the linked account, wait for OK, then stop.
			if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.UserId != LinkedAccountInfo.facebookId)
			{
				FB.LogOut();
				handle.Reset();
				MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_NEED_LOGIN_FACEBOOK"), string.IsNullOrEmpty(LinkedAccountInfo.facebookName) ? LinkedAccountInfo.facebookId : LinkedAccountInfo.facebookName), 2, LocalizationManager.Get("LOC_OK")).onResult = delegate
				{
					handle.finished = true;
				};
				yield return StartCoroutine(handle);
				yield break;
			}
		}
		// Final guard covers the path that skipped login but lacks an access token.
		if (!FB.IsLoggedIn || AccessToken.CurrentAccessToken == null)
		{
			Debugger.Log($"<color=magenta>Facebook is not logged</color>");
			FB.LogOut();
			yield break;
		}
		Debugger.Log($"<color=magenta>Begin invite facebook friends.</color>");
		IAppRequestResult r = null;
		// Sends the request to people who do not use the app; the callback stores the result in r,
		// which the loop below polls once a frame.
		FB.AppRequest("App Request Message", null, new List<object> { "app_non_users" }, null, null, null, "Invite", delegate(IAppRequestResult req)
		{
			OnFacebookResult(req);
			r = req;
		});
		while (r == null)
		{
			yield return null;
		}
		// Counts recipients; the hint appears only when at least one friend was invited.
		int invitedCount = 0;
		if (r != null && r.To != null)
		{
			foreach (string item in r.To)
			{
				invitedCount++;
			}
		}
		if (invitedCount > 0)
		{
			MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_NOTIFICATION2"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f);
		}
	}

	/// <summary>
	/// Diagnostic only: logs error, raw result, cancel flag and each dictionary entry, and changes
	/// no state.
	/// </summary>
	private void OnFacebookResult(IResult result)
	{
		Debugger.Log($"<color=magenta>OnFacebookResult Begin</color>");
		Debugger.Log($"<color=magenta>IResult = {((result != null) ? result.ToString() : "null")}</color>");
		if (result != null)
		{
			if (result.Error == null)
			{
				Debugger.Log($"<color=magenta>Error = {"null"}</color>");
			}
			else
			{
				Debugger.Log($"<color=magenta>Error = {result.Error}</color>");
			}
			if (result.RawResult == null)
			{
				Debugger.Log($"<color=magenta>RawResult = {"null"}</color>");
			}
			else
			{
				Debugger.Log($"<color=magenta>RawResult = {result.RawResult}</color>");
			}
			Debugger.Log($"<color=magenta>Cancelled = {result.Cancelled}</color>");
			if (result.ResultDictionary == null)
			{
				Debugger.Log($"<color=magenta>ResultDictionary = {"null"}</color>");
			}
			else
			{
				Debugger.Log($"<color=magenta>ResultDictionary = {result.ResultDictionary.ToString()}</color>");
				foreach (KeyValuePair<string, object> item in result.ResultDictionary)
				{
					Debugger.Log($"<color=magenta>{item.Key} = {item.Value.ToString()}</color>");
				}
			}
		}
	}
}
