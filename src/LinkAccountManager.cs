/*
 * Links and unlinks the current game account with PlayReal and Facebook identities, and also
 * handles Facebook friend invites and link rewards. Each public method starts a coroutine on this
 * singleton. The coroutines chain SDK logins, PlayFab and PlayReal network calls, message boxes
 * and the LoginSelectBox, waiting on AsyncHandle or AsyncResult objects between steps. When the
 * signed-in identity already owns a different cloud account, the user chooses between switching to
 * that account, which reloads the login scene, and moving the identity onto the current device's
 * account. Outcomes reach callers only through the public callback fields or passed delegates, and
 * completed links are recorded in LinkedAccountInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using Dobble.Net;
using PlayFab;
using Facebook.Unity;
using Dobble.WelviNor;
using Dobble.PlayFabWWWAPI;
using LoginResult = Dobble.Net.LoginResult;
using AccessToken = Facebook.Unity.AccessToken;

/// <summary>
/// Every coroutine below runs on this component through StartCoroutine. Unity stops them if the
/// component is destroyed or its GameObject is deactivated, and a flow stopped that way never
/// reaches its HideLoading call or its result callback. The link flows read and write the static
/// LinkedAccountInfo and LinkedSocialRewardInfo, and the static delegates on LoginSelectBox. The
/// shared state on this instance is limited to the callback fields and the analytics source.
/// </summary>
public class LinkAccountManager : MonoSingleton<LinkAccountManager>
{
    /// <summary>
    /// Receives the outcome of the Facebook link and unlink flows. The value is "Success" for
    /// completed flows and also for flows that were skipped, user-cancelled or stopped by an
    /// account mismatch. It is "Canceled" when the LoginSelectBox is closed. Every call site checks
    /// for null first. This field and the three other link callbacks are cleared when the flow
    /// switches to a cloud profile.
    /// </summary>
    public Callback<string> onFacebookLinkResult = null;
    /// <summary>
    /// Receives a text when a Facebook step fails. The text is the SDK error string, "FBNoResponse"
    /// when the login callback has not fired within three frames, or the message of a failed
    /// network call. The coroutine logs out of Facebook, or tries to, before calling this.
    /// </summary>
    public Callback<string> onFacebookLinkError = null;
    /// <summary>
    /// Receives the PlayReal counterpart of the Facebook result strings: "Success" for completed,
    /// skipped or cancelled flows and "Canceled" from the LoginSelectBox close button. The unlink
    /// flow's final call passes "success" in lower case, so a caller comparing this text should
    /// ignore case.
    /// </summary>
    public Callback<string> onPlayRealLinkResult = null;
    /// <summary>
    /// Receives the error text when a PlayReal step fails. Before the call the coroutine has
    /// already logged out of PlayRealSDK and hidden the loading overlay, so a retry starts again
    /// from an SDK login.
    /// </summary>
    public Callback<string> onPlayRealLinkError = null;
    /// <summary>
    /// Invoked with "finished" once the missed-reward pass ends, both from GetMissedSocialRewards
    /// and from the end of RunGetMissedSocialRewards.
    /// </summary>
    public Callback<string> onGetSocialRewardFinish = null;
    /// <summary>
    /// Passed to LogSocialNetworkConenct each time a PlayReal or Facebook link completes its
    /// custom-id or Facebook-account link step. Callers should set it before starting a link flow,
    /// because the coroutines read it only when they log.
    /// </summary>
    public AnalyticsLogger.ESocialNetworkConnectFrom from;

    /// <summary>
    /// Each public entry point only starts its coroutine and returns at once. Calls are not queued,
    /// so two flows started together run side by side and share the loading overlay and the
    /// callback fields.
    /// </summary>
    public void LinkPlayRealAccount()
    {
        StartCoroutine(RunLinkToPlayRealAccount());
    }

    public void UnlinkPlayRealAccount()
    {
        StartCoroutine(RunUnlinkPlayRealAccount());
    }

    public void LinkFacebookAccount()
    {
        StartCoroutine(RunLinkToFacebookAccount());
    }

    public void UnlinkFacebookAccount()
    {
        StartCoroutine(RunUnlinkFacebookAccount());
    }

    /// <summary>
    /// The callback always receives "Success", whether or not an invite was sent. A missing link, a
    /// missing login, a user mismatch or no SDK response all end the same way, so the callback
    /// marks only the end of the flow.
    /// </summary>
    public void InviteFacebookFriends(Action<string> resultCallback)
    {
        StartCoroutine(RunInviteFacebookFriends(resultCallback));
    }

    /// <summary>
    /// The handler receives an inviter user id and an error text. A failure gives an empty id with
    /// a message. When no game account matches the inviter, it gives an empty id with null. On
    /// success it gives the id with null.
    /// </summary>
    public void AcceptFacebookInviteRequest(Action<string, string> resultHandle)
    {
        StartCoroutine(RunAcceptFacebookInvite(resultHandle));
    }

    /// <summary>
    /// Calls the finish callback at once and sends no network request. RunGetMissedSocialRewards,
    /// which fetches missing link rewards and then invokes the same callback, is not started from
    /// here.
    /// </summary>
    public void GetMissedSocialRewards()
    {
        if (onGetSocialRewardFinish != null)
        {
            onGetSocialRewardFinish("finished");
        }
    }

    /// <summary>
    /// Keeps the SDK sessions consistent with the stored links. When a PlayReal or Facebook session
    /// is open for a user other than the one recorded in LinkedAccountInfo, that session is logged
    /// out. For example, if the stored Facebook id is "A" and the current token belongs to "B",
    /// FB.LogOut runs. If the stored id is empty, any open session differs from it and is also
    /// logged out.
    /// </summary>
    public void ValidateLinkedInfo()
    {
        // The SDK user id goes through GetCustomId before the comparison because the link
        // coroutines store the GetCustomId form in playrealId, not the raw SDK id.
        if (PlayRealSDK.instance.isLogedIn && PlayRealSDK.instance.user != null)
        {
            string id = PlayRealUtils.GetCustomId(PlayRealSDK.instance.user.userid);
            // An empty converted id leaves the session alone, so only a known, different user
            // causes a logout.
            if (!string.IsNullOrEmpty(id) && id != LinkedAccountInfo.playrealId)
            {
                PlayRealSDK.instance.Logout();
            }
        }

        // Facebook ids are compared raw, since the link flows store
        // AccessToken.CurrentAccessToken.UserId unchanged as facebookId.
        if (FB.IsInitialized && FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
        {
            string id = AccessToken.CurrentAccessToken.UserId;
            if (!string.IsNullOrEmpty(id) && id != LinkedAccountInfo.facebookId)
            {
                FB.LogOut();
            }
        }
    }

    /// <summary>
    /// Main PlayReal link flow. It logs in through the SDK, reads the PlayReal user's partner ids,
    /// and then branches. If an id is already linked locally, it re-adds the links or reports a
    /// mismatch. Otherwise it probes for a cloud account that already owns this identity. With no
    /// cloud account it hands off to the fresh-link coroutine. With one, it fills the
    /// LoginSelectBox and ends, leaving the box's delegates to start the next coroutine.
    /// </summary>
    IEnumerator RunLinkToPlayRealAccount()
    {
        LoadingManager.instance.ShowLoading();

        // An existing SDK session counts as already handled and no login is attempted. The session
        // is dropped only when no PlayFab id is known, so the next call starts with a fresh login.
        if (PlayRealSDK.instance.isLogedIn)
        {
            if (string.IsNullOrEmpty(LinkedAccountInfo.playfabId))
            {
                PlayRealSDK.instance.Logout();
            }
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>Begin login playreal.</color>"));
        // The three SDK callbacks share this handle. Success sets data and finished, failure sets
        // error and finished, and cancel sets only finished. The checks after the yield tell the
        // cases apart by which fields are filled.
        AsyncHandle itt = new AsyncHandle();
        itt.Reset();
        PlayRealSDK.instance.Login(delegate (User u)
        {
            Debugger.Log(string.Format("<color=green>Login playreal success.</color>"));
            itt.data = u;
            itt.finished = true;
            MonoSingleton<AnalyticsLogger>.instance.SetupUserId(u.userid);
        }, delegate ()
        {
            Debugger.Log(string.Format("<color=yellow>Login playreal canceled.</color>"));
            itt.finished = true;
        }
        , delegate (Dobble.WelviNor.Error e)
        {
            Debugger.Log(string.Format("<color=red>Login playreal failed with error: {0}.</color>", e));
            itt.error = e;
            itt.finished = true;
        });

        yield return StartCoroutine(itt);

        Debugger.Log(string.Format("<color=green>End login playreal.</color>"));

        User user = itt.data as User;
        // The error is checked before the user, because a failed login also leaves data null. A
        // cancelled login has no error and no user, so it falls through to the null-user branch
        // below.
        if (itt.error != null)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(itt.error.ToString());
            }
            yield break;
        }

        // A cancelled login reports "Success" rather than an error, so callers do not show an
        // error for a user who backed out.
        if (user == null)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();

            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        // The customId form is used for every later comparison with LinkedAccountInfo.playrealId
        // and for the custom and generic id calls.
        string customId = PlayRealUtils.GetCustomId(user.userid);

        Debugger.Log(string.Format("<color=green>Begin get user detailed information.</color>"));

        itt.Reset();

        string accessToken = PlayRealSDK.instance.accessToken;
        GetUserInfoParameter gciParameter = new GetUserInfoParameter();
        gciParameter.accessToken = accessToken;
        // Uses the PlayReal access token to fetch the user's details. The partnerIds it returns
        // let the later steps skip partner links that already exist.
        AsyncResult<GetUserInfoParameter, GetUserInfoResult, NetError> gcAsync = NetworkManager.instance.SendMessageWithAPI<GetUserInfoParameter, GetUserInfoResult, NetError>(PlayRealAPI.GetUserInfoN, gciParameter);

        yield return StartCoroutine(gcAsync);

        // On failure the SDK session is logged out, as in every error branch of this flow, so no
        // half-linked PlayReal session stays open after an error callback.
        if (gcAsync.hasError)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(itt.error != null ? itt.error.ToString() : "user detailed data is null");
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>End get user detailed information.</color>"));

        List<string> partnerIds = new List<string>(gcAsync.result.partnerIds);

        // A PlayReal id is already recorded locally. No cloud-account probe or profile choice
        // happens in this branch, and both outcomes below end with "Success".
        if (!string.IsNullOrEmpty(LinkedAccountInfo.playrealId))
        {
            // Same PlayReal user as the stored link. The generic id is added again through
            // IAddGenericIdAPI, which carries no explicit token, unlike the session-ticket form
            // used for a cloud account further down.
            if (LinkedAccountInfo.playrealId == customId)
            {
                // Begin add generic id.
                Debugger.Log("<color=green>Begin add generic id.</color>");


                // Link generic id.
                AddGenericIdParameter lgParam = new AddGenericIdParameter();
                lgParam.genericId = customId;
                lgParam.serviceName = "zenmerix";
                var lgAsync = NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(lgParam);

                yield return StartCoroutine(lgAsync);

                Debugger.Log("<color=green>End add generic id.</color>");

                if (lgAsync.hasError)
                {
                    Debugger.Log(string.Format("<color=red>Add generic id failed with error: {0}</color>", lgAsync.error.message));
                    PlayRealSDK.instance.Logout();
                    LoadingManager.instance.HideLoading();

                    if (onPlayRealLinkError != null)
                    {
                        onPlayRealLinkError(string.Format("<color=red>Add generic id failed with error {0}</color>", lgAsync.error.message));
                    }
                    yield break;
                }

                // The partner link is sent only when the user-info response does not already list
                // this account. For example, if partnerIds holds the current account id, the call
                // is skipped and the flow goes straight to reporting success.
                if (!partnerIds.Contains(UserProfile.current.account.id))
                {
                    Debugger.Log(string.Format("<color=green>Begin link playfab account to playreal account</color>"));

                    LinkPartnerUserIdParameter lkParam = new LinkPartnerUserIdParameter();
                    // The same partner id literal is used in every partner link and unlink call in
                    // this class, so all of them must be kept in step if it changes.
                    lkParam.partnerId = "19";
                    lkParam.partnerUserId = UserProfile.current.account.id;
                    lkParam.accessToken = accessToken;
                    // The lambda returns false only for PlayRealPartnerLinkConflict, and the check
                    // after the yield lets that code through. A conflict therefore counts as an
                    // existing link, not as a failure.
                    var lkAsync = NetworkManager.instance.SendMessageWithAPI<LinkPartnerUserIdParameter, LinkPartnerUserIdResult, NetError>(PlayRealAPI.LinkPartnerUserIdN, lkParam, null, null, true, 0, false, (NetError e)=>
                    {
                        return e.code != ErrorCode.PlayRealPartnerLinkConflict;
                    });
                    yield return StartCoroutine(lkAsync);

                    Debugger.Log(string.Format("<color=green>End link playfab account to playreal account</color>"));

                    if (lkAsync.hasError && lkAsync.error.code != ErrorCode.PlayRealPartnerLinkConflict)
                    {
                        Debugger.Log(string.Format("<color=red>Link playfab account to playreal account failed with error: {0}</color>", lkAsync.error.message));
                        PlayRealSDK.instance.Logout();
                        LoadingManager.instance.HideLoading();

                        if (onPlayRealLinkError != null)
                        {
                            onPlayRealLinkError(lkAsync.error.ToString());
                        }
                        yield break;
                    }
                }
            }
            else
            {
                // A different PlayReal user is signed in than the one linked. The flow logs out
                // and shows a message naming the stored account, using playrealName when set and
                // otherwise the user id recovered by GetUserId. It waits for OK through the reset
                // handle before continuing.
                PlayRealSDK.instance.Logout();
                itt.Reset();
                MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_NOT_SAME_ACCOUNT_PLAYREAL"), (string.IsNullOrEmpty(LinkedAccountInfo.playrealName) ? PlayRealUtils.GetUserId(LinkedAccountInfo.playrealId) : LinkedAccountInfo.playrealName)), MessageBox.MBType.MB_OK, LocalizationManager.Get("LOC_OK")).onResult = delegate (MessageBox mb, MBButton btnId)
                    {
                        itt.finished = true;
                    };
                yield return StartCoroutine(itt);
            }

            // Both sub-branches meet here, so the caller sees "Success" even after the mismatch
            // message. The message box is the only sign to the user that nothing was linked.
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        Debugger.Log("<color=green>Begin try login with custom id</color>.");


        // With no local link recorded, a login by custom id with createAccount false shows whether
        // a cloud account already owns this PlayReal identity, without creating one when none
        // exists.
        LoginWithCustomIdParameter lcParam = new LoginWithCustomIdParameter();
        lcParam.customId = customId;
        lcParam.createAccount = false;
        // AccountNotFound is the expected answer for a PlayReal user who never linked before. It
        // is let through by both the lambda and the check below, and leaves playfabId empty.
        AsyncResult<LoginWithCustomIdParameter, LoginResult, NetError> lcAsync = NetworkManager.instance.SendMessageWithAPI<LoginWithCustomIdParameter, LoginResult, NetError>(PlayFabAPIWithWWW.instance.LoginWithCustomId, lcParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.AccountNotFound;
        });

        yield return StartCoroutine(lcAsync);

        Debugger.Log(string.Format("<color=green>End try login with custom id.</color>"));

        string playfabId = string.Empty;
        string sessionTicket = string.Empty;

        // The "??" placeholders stay in the cloud profile row when the login payload carries no
        // currency values, so the user sees unknown amounts rather than zeros.
        string sc = "??";
        string hc = "??";

        string iconId = string.Empty;
        string iconUrl = string.Empty;
        string nickname = string.Empty;

        // Three outcomes follow. An error other than AccountNotFound aborts the flow.
        // AccountNotFound continues with an empty playfabId. A successful login fills the cloud
        // profile fields and links that cloud account.
        if (lcAsync.hasError)
        {
            if (lcAsync.error.code != ErrorCode.AccountNotFound)
            {
                Debugger.Log(string.Format("<color=green>Login with custom id failed with error: {0}.</color>", lcAsync.error.message));

                PlayRealSDK.instance.Logout();
                LoadingManager.instance.HideLoading();
                if (onPlayRealLinkError != null)
                {
                    onPlayRealLinkError(lcAsync.error.message);
                }
                yield break;
            }
            else
            {
                Debugger.Log(string.Format("<color=green>No playfab account is linked to the playreal account {0}.</color>", customId));
            }
        }
        else
        {
            Hashtable data = lcAsync.result.data;

            // The session ticket and PlayFab id are read only when both keys are present.
            // Otherwise they stay empty and the check after the payload parsing aborts the flow.
            if (data != null && data.ContainsKey("SessionTicket") && data.ContainsKey("PlayFabId"))
            {
                sessionTicket = (string)data["SessionTicket"];
                playfabId = (string)data["PlayFabId"];
            }

            if (data.ContainsKey("InfoResultPayload"))
            {
                Hashtable payload = (Hashtable)data["InfoResultPayload"];
                if (payload.ContainsKey("UserVirtualCurrency"))
                {
                    // Currency values are cast straight to int and turned into text. For example,
                    // an HC entry of 120 becomes "120" and is later shown in the gem column of the
                    // cloud row.
                    Hashtable virtualcurrency = (Hashtable)payload["UserVirtualCurrency"];
                    if (virtualcurrency.ContainsKey("HC"))
                    {
                        int h = (int)virtualcurrency["HC"];
                        hc = h.ToString();
                    }
                    if (virtualcurrency.ContainsKey("SC"))
                    {
                        int s = (int)virtualcurrency["SC"];
                        sc = s.ToString();
                    }
                }

                if (payload.ContainsKey("UserData"))
                {
                    Hashtable userdata = (Hashtable)payload["UserData"];
                    if (userdata != null)
                    {
                        // tb is reused for each of NickName, IconId and IconUrl. Each entry is a
                        // table whose "Value" key holds the string, and a missing key or a null
                        // table leaves the matching field empty.
                        Hashtable tb = null;
                        if (userdata.ContainsKey("NickName"))
                        {
                            tb = (Hashtable)userdata["NickName"];
                            if (tb != null && tb.ContainsKey("Value"))
                            {
                                nickname = (string)tb["Value"];
                            }
                        }

                        if (userdata.ContainsKey("IconId"))
                        {
                            tb = (Hashtable)userdata["IconId"];
                            if (tb != null && tb.ContainsKey("Value"))
                            {
                                iconId = (string)tb["Value"];
                            }
                        }

                        if (userdata.ContainsKey("IconUrl"))
                        {
                            tb = (Hashtable)userdata["IconUrl"];
                            if (tb != null && tb.ContainsKey("Value"))
                            {
                                iconUrl = (string)tb["Value"];
                            }
                        }
                    }
                }
            }
            // The ticket is required to add the generic id on the cloud account, and the PlayFab
            // id decides whether the profile chooser is shown. A successful login without them is
            // therefore treated as an error.
            if (string.IsNullOrEmpty(sessionTicket) || string.IsNullOrEmpty(playfabId))
            {
                Debugger.Log(string.Format("Failed to get sessionTicket or playfabId, {0}, {1}", sessionTicket ?? "null", playfabId ?? "null"));
                PlayRealSDK.instance.Logout();
                LoadingManager.instance.HideLoading();
                if (onPlayRealLinkError != null)
                {
                    onPlayRealLinkError(string.Format("Failed to get sessionTicket or playfabId, {0}, {1}", sessionTicket ?? "null", playfabId ?? "null"));
                }
                yield break;
            }

            // Add generic id.
            AddGenericIdParameter agParam = new AddGenericIdParameter();
            agParam.serviceName = "zenmerix";
            agParam.genericId = customId;
            // The cloud account's session ticket is passed as the access token, so the generic id
            // is added to that account and not to the account signed in on this device.
            agParam.accessToken = sessionTicket;
            AsyncResult<AddGenericIdParameter, AddGenericIdResult, NetError> agAsync = NetworkManager.instance.SendMessageWithAPI<AddGenericIdParameter, AddGenericIdResult, NetError>(PlayFabAPIWithWWW.instance.AddGenericId, agParam, null, null, true, 0, false, (NetError e) =>
            {
                return e.code != ErrorCode.IdentifierAlreadyClaimed;
            });

            yield return StartCoroutine(agAsync);

            if (agAsync.hasError)
            {
                Debugger.Log(string.Format("<color=red>Add generic id failed with error: {0}</color>", agAsync.error.message));
                PlayRealSDK.instance.Logout();
                LoadingManager.instance.HideLoading();
                if (onPlayRealLinkError != null)
                {
                    onPlayRealLinkError(string.Format("<color=red>Add generic id failed with error {0}</color>", agAsync.error.message));
                }
                yield break;
            }

            Debugger.Log(string.Format("<color=green>Add generic id success.</color>"));
            Debugger.Log(string.Format("<color=green>End add generic id.</color>"));

            // The cloud account is linked as a PlayReal partner only when the user-info response
            // does not already list it. A conflict answer is again accepted as already linked.
            if (!partnerIds.Contains(playfabId))
            {
                // Link playfab account to playreal account
                Debugger.Log(string.Format("<color=green>Begin link playfab account to playreal account</color>"));

                LinkPartnerUserIdParameter lkParam = new LinkPartnerUserIdParameter();
                lkParam.partnerId = "19";
                lkParam.partnerUserId = playfabId;
                lkParam.accessToken = accessToken;
                var lkAsync = NetworkManager.instance.SendMessageWithAPI<LinkPartnerUserIdParameter, LinkPartnerUserIdResult, NetError>(PlayRealAPI.LinkPartnerUserIdN, lkParam, null, null, true, 0, false, (NetError e) =>
                {
                    return e.code != ErrorCode.PlayRealPartnerLinkConflict;
                });
                yield return StartCoroutine(lkAsync);

                Debugger.Log(string.Format("<color=green>End link playfab account to playreal account</color>"));

                if (lkAsync.hasError && lkAsync.error.code != ErrorCode.PlayRealPartnerLinkConflict)
                {
                    Debugger.Log(string.Format("<color=red>Link playfab account to playreal account failed with error: {0}</color>", lkAsync.error.message));

                    PlayRealSDK.instance.Logout();
                    LoadingManager.instance.HideLoading();
                    if (onPlayRealLinkError != null)
                    {
                        onPlayRealLinkError(lkAsync.error.ToString());
                    }
                    yield break;
                }
            }
        }

        // An empty playfabId here means the custom-id login returned AccountNotFound. The fresh
        // link then attaches PlayReal to the current device's account. The loading overlay is
        // hidden first because the started coroutine shows its own.
        if (string.IsNullOrEmpty(playfabId))
        {
            Debugger.Log(string.Format("<color=green>Start link fresh PlayRealId</color>"));
            LoadingManager.instance.HideLoading();
            // Run link fresh playreal id directly.
            StartCoroutine(RunLinkToPlayRealAccountWithNoProgress(user.userid, user.username));
            yield break;
        }

        // Both rows are filled by position. The local list is nickname, gem, gold and the cloud
        // list is nickname, HC, SC, so HC is shown under gem and SC under gold.
        LoginSelectBox lsBox = LoginSelectBox.Find();

        lsBox.ShowSimpliedProfileInfo(
        new List<string>() { UserProfile.current.userInfo.nickname,
                             UserProfile.current.gameInfo.gem.ToString(),
                             UserProfile.current.gameInfo.gold.ToString()},
        LoginSelectBox.LinkProfileType.Local,
        UserProfile.current.userInfo.iconId,
        UserProfile.current.userInfo.iconUrl);

        lsBox.ShowSimpliedProfileInfo(
        new List<string>() { nickname,
                             hc,
                             sc},
        LoginSelectBox.LinkProfileType.Cloud,
        iconId,
        iconUrl);

        // The coroutine ends after assigning these static delegates, and the LoginSelectBox calls
        // one of them later. Each lambda captures playfabId, user and sessionTicket from this run,
        // so the next step uses this login's values even if another flow has started since.
        LoginSelectBox.RunLinkToPlayRealAccountWithProgress = () =>
        {
            LoadingManager.instance.HideLoading();
            // Run link using new progress.
            StartCoroutine(RunLinkToPlayRealAccountWithProgress(playfabId, user.username));
        };

        // Keeping the device's progress needs the cloud account's session ticket, because the next
        // coroutine removes the generic and custom ids from that account before linking them to
        // the current one.
        LoginSelectBox.RunLinkToPlayRealAccountToCurrentDevice = () =>
        {
            LoadingManager.instance.HideLoading();
            // Run link to current device with playfab id.
            StartCoroutine(RunLinkToPlayRealAccountToCurrentDevice(playfabId, user.userid, user.username, sessionTicket));
        };

        // Closing the box logs out of the SDK and reports "Canceled", the only place in the
        // PlayReal flows where that value is sent.
        LoginSelectBox.CloseButtonCall = () =>
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Canceled");
            }
        };
    }

    /// <summary>
    /// Links a PlayReal identity that no cloud account owns yet to the current device's account.
    /// The order is: custom id link, analytics, the one-time reward, generic id, partner link, and
    /// finally recording the link. Any failure logs out and reports the error, and
    /// LinkedAccountInfo is updated only when all steps pass.
    /// </summary>
    IEnumerator RunLinkToPlayRealAccountWithNoProgress(string playrealId, string userName)
    {
        LoadingManager.instance.ShowLoading();
        string customId = PlayRealUtils.GetCustomId(playrealId);

        // Link custom id.
        Debugger.Log(string.Format("<color=green>Begin link custom id.</color>"));

        LinkCustomIdParameter logParam = new LinkCustomIdParameter();
        logParam.customId = customId;
        // The custom id is linked through ILinkCustomIdAPI with no explicit token, so it goes onto
        // the account signed in on this device.
        var logAsync = NetworkManager.instance.SendMessage<ILinkCustomIdAPI, LinkCustomIdParameter, LinkCustomIdResult>(logParam);

        yield return StartCoroutine(logAsync);

        Debugger.Log(string.Format("<color=green>End link custom id.</color>"));

        if (logAsync.hasError)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(logAsync.error.message == null ? "null" : logAsync.error.message);
            }
            yield break;
        }
        MonoSingleton<AnalyticsLogger>.instance.LogSocialNetworkConenct(AnalyticsLogger.ESocialNetworkName.PLAYREAL, from);
        // check nordadex account drop
        if (!NordadexAccountDobbleUtility.IsUnlocked())
        {
            // The reward coroutine only logs its own errors and never ends the link, so the flow
            // goes on to the generic id whether or not the reward arrived.
            yield return StartCoroutine(RunGetLinkPlayRealReward());
        }

        // Link generic id
        Debugger.Log(string.Format("<color=green>Begin link generic id.</color>"));
        AddGenericIdParameter agiParam = new AddGenericIdParameter();
        agiParam.serviceName = "zenmerix";
        agiParam.genericId = customId;
        var agiAsync = NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(agiParam);

        yield return StartCoroutine(agiAsync);

        Debugger.Log(string.Format("<color=green>End link generic id.</color>"));

        if (agiAsync.hasError)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(agiAsync.error.message);
            }
            yield break;
        }

        // Link playfab account to playreal account
        Debugger.Log(string.Format("<color=green>Begin link playfab account to playreal account</color>"));

        LinkPartnerUserIdParameter lkParam = new LinkPartnerUserIdParameter();
        lkParam.partnerId = "19";
        // The partner user id is the current device's account id, since this flow keeps the local
        // account rather than a cloud one.
        lkParam.partnerUserId = UserProfile.current.account.id;
        lkParam.accessToken = PlayRealSDK.instance.accessToken;
        var lkAsync = NetworkManager.instance.SendMessageWithAPI<LinkPartnerUserIdParameter, LinkPartnerUserIdResult, NetError>(PlayRealAPI.LinkPartnerUserIdN, lkParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.PlayRealPartnerLinkConflict;
        });
        yield return StartCoroutine(lkAsync);

        Debugger.Log(string.Format("<color=green>End link playfab account to playreal account</color>"));

        // A partner-link conflict is accepted as success, matching the lambda passed with the
        // request.
        if (lkAsync.hasError && lkAsync.error.code != ErrorCode.PlayRealPartnerLinkConflict)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(lkAsync.error.message);
            }
            yield break;
        }

        // The stored id is the customId form, which ValidateLinkedInfo and the unlink flow compare
        // against the converted SDK user id.
        LinkedAccountInfo.playrealId = customId;
        LinkedAccountInfo.playrealName = userName;

        LoadingManager.instance.HideLoading();
        if (onPlayRealLinkResult != null)
        {
            onPlayRealLinkResult("Success");
        }
        yield break;
    }

    /// <summary>
    /// Switches the game to the cloud account that already owns the identity. It logs out of
    /// Facebook, saves the current profile, marks the loaded cloud profile for sync, saves again,
    /// clears the link callbacks and resets the game managers. It then starts loading the login
    /// scene. Nothing is linked here and LinkedAccountInfo is not changed.
    /// </summary>
    IEnumerator RunLinkToPlayRealAccountWithProgress(string playFabId, string userName)
    {
        // remove facebook login
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            // The other social session is dropped so it does not stay attached to the account
            // being left.
            Facebook.Unity.FB.LogOut();
        }

        // The current profile is saved before Load replaces it, so local progress is on disk
        // before the switch.
        UserProfileManager.instance.Save();
        UserProfile profile = UserProfileManager.instance.Load(playFabId);
        if (profile != null)
        {
            // needSync is set only when a local profile for the cloud id exists. A null result is
            // skipped and only the saves run.
            profile.profileInfo.needSync = true;
        }

        UserProfileManager.instance.Save();

        // remove call backs.

        this.onPlayRealLinkResult = null;
        // The callbacks are cleared because the scene reload removes the screens that registered
        // them, and a later result must not reach those listeners.
        this.onPlayRealLinkError = null;
        this.onFacebookLinkResult = null;
        this.onFacebookLinkError = null;

        // The managers are reset and every event listener is removed before the scene load, so no
        // state from the left account carries into the login scene.
        MonoSingleton<ResourceManager>.instance.Reset();
        MonoSingleton<LoginManager>.instance.Logout();
        MonoSingleton<GameManager>.instance.Reset();

        EventDispatcher.Instance.RemoveAllEventListener();

        // The async load is started and not awaited. The coroutine hides the loading overlay and
        // yields one frame, so the scene change finishes after this coroutine has ended.
        Application.LoadLevelAsync("LoginScene");
        
        LoadingManager.instance.HideLoading();
        yield return null;
    }

    /// <summary>
    /// Moves the PlayReal identity from its cloud account to the account on this device. It first
    /// detaches the identity from the cloud account: the partner link, the generic id and the
    /// custom id, using the cloud session ticket. It then repeats the fresh-link steps for the
    /// current account. If a step fails, the steps already done are not undone.
    /// </summary>
    IEnumerator RunLinkToPlayRealAccountToCurrentDevice(string playfabId, string playrealId, string userName, string sessionTicket)
    {
        LoadingManager.instance.ShowLoading();

        string customId = PlayRealUtils.GetCustomId(playrealId);
        // Unlink playfab to playreal first.

        Debugger.Log(string.Format("<color=green>Begin unlink playfab account to playreal account</color>"));

        UnlinkPartnerUserIdParameter ulkParam = new UnlinkPartnerUserIdParameter();
        ulkParam.partnerId = "19";
        // The partner link removed first is the cloud account's, since the identity is about to
        // point at the local account.
        ulkParam.partnerUserId = playfabId;
        ulkParam.accessToken = PlayRealSDK.instance.accessToken;
        var ulkAsync = NetworkManager.instance.SendMessageWithAPI<UnlinkPartnerUserIdParameter, UnlinkPartnerUserIdResult, NetError>(PlayRealAPI.UnlinkPartnerUserIdN, ulkParam, null, null, true, 0, false, (NetError e) =>
        {
            // PlayRealNotFound is let through so a partner link that never existed does not stop
            // the move.
            return e.code != ErrorCode.PlayRealNotFound;
        });

        yield return StartCoroutine(ulkAsync);

        Debugger.Log(string.Format("<color=green>End unlink playfab account to playreal account</color>"));

        if (ulkAsync.hasError && ulkAsync.error.code != ErrorCode.PlayRealNotFound)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(ulkAsync.error.message);
            }
            yield break;
        }

        // Remove generic id

        Debugger.Log(string.Format("<color=green>Begin remove generic id.</color>"));

        RemoveGenericIdParameter rgiParam = new RemoveGenericIdParameter();
        rgiParam.genericId = customId;
        rgiParam.serviceName = "zenmerix";
        // The cloud account's session ticket makes this removal apply to that account. The current
        // session would target the wrong account.
        rgiParam.accessToken = sessionTicket;
        var rgiAsync = NetworkManager.instance.SendMessageWithAPI<RemoveGenericIdParameter, RemoveGenericIdResult, NetError>(PlayFabAPIWithWWW.instance.RemoveGenericId, rgiParam, null, null, true, 0, false, (NetError e) =>
        {
            // IdentifierNotLinked is tolerated, so a cloud account without the generic id still
            // lets the flow go on.
            return e.code != ErrorCode.IdentifierNotLinked;
        });

        yield return StartCoroutine(rgiAsync);

        if (rgiAsync.hasError && rgiAsync.error.code != ErrorCode.IdentifierNotLinked)
        {
            Debugger.Log(string.Format("<color=red>Remove generic id failed with error {0}</color>", rgiAsync.error.message));
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(string.Format("<color=red>Remove generic id failed with error {0}</color>", rgiAsync.error.message));
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>Remove generic id success.</color>"));
        Debugger.Log(string.Format("<color=green>End remove generic id.</color>"));

        // unlink custom id.

        Debugger.Log(string.Format("<color=green>Begin unlink custom id.</color>"));

        UnlinkCustomIdParameter uciParam = new UnlinkCustomIdParameter();
        uciParam.customId = customId;
        // Unlike the two steps before it, this unlink passes no tolerance lambda and the check
        // below accepts no error code, so any failure stops the move.
        uciParam.accessToken = sessionTicket;
        var uciAsync = NetworkManager.instance.SendMessageWithAPI<UnlinkCustomIdParameter, UnlinkCustomIdResult, NetError>(PlayFabAPIWithWWW.instance.UnlinkCustomId, uciParam);

        yield return StartCoroutine(uciAsync);

        if (uciAsync.hasError)
        {
            Debugger.Log(string.Format("<color=red>Remove generic id failed with error {0}</color>", uciAsync.error.message));
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(string.Format("<color=red>Remove generic id failed with error {0}</color>", uciAsync.error.message));
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>Unlink custom id success.</color>"));
        Debugger.Log(string.Format("<color=green>End unlink custom id.</color>"));


        // link as a new account

        Debugger.Log(string.Format("<color=green>Begin link custom id to new playfab account.</color>"));

        LinkCustomIdParameter lckParam = new LinkCustomIdParameter();
        lckParam.customId = customId;
        // With the custom id freed from the cloud account, it can now be linked to the current
        // device's account.
        var lckAsync = NetworkManager.instance.SendMessage<ILinkCustomIdAPI, LinkCustomIdParameter, LinkCustomIdResult>(lckParam);

        yield return StartCoroutine(lckAsync);

        Debugger.Log(string.Format("<color=green>End link custom id to new playfab account.</color>"));

        if (lckAsync.hasError)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(lckAsync.error.message);
            }
            yield break;
        }
        MonoSingleton<AnalyticsLogger>.instance.LogSocialNetworkConenct(AnalyticsLogger.ESocialNetworkName.PLAYREAL, from);
        // check nordadex account drop
        if (!NordadexAccountDobbleUtility.IsUnlocked())
        {
            // As in the fresh link, a missing reward is only logged and never ends the link flow.
            yield return StartCoroutine(RunGetLinkPlayRealReward());
        }

        AddGenericIdParameter lgParam = new AddGenericIdParameter();
        lgParam.genericId = customId;
        lgParam.serviceName = "zenmerix";
        // The generic id goes onto the current account through the tokenless API, the reverse of
        // the cloud-ticket removal above.
        var lgAsync = NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(lgParam);

        yield return StartCoroutine(lgAsync);

        if (lgAsync.hasError)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(lgAsync.error.message);
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>Begin link playfab account to playreal account</color>"));

        LinkPartnerUserIdParameter lkParam = new LinkPartnerUserIdParameter();
        lkParam.partnerId = "19";
        // The partner link now uses the current device's account id, completing the move.
        lkParam.partnerUserId = UserProfile.current.account.id;
        lkParam.accessToken = PlayRealSDK.instance.accessToken;
        var lkAsync = NetworkManager.instance.SendMessageWithAPI<LinkPartnerUserIdParameter, LinkPartnerUserIdResult, NetError>(PlayRealAPI.LinkPartnerUserIdN, lkParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.PlayRealPartnerLinkConflict;
        });
        yield return StartCoroutine(lkAsync);

        Debugger.Log(string.Format("<color=green>End link playfab account to playreal account</color>"));

        if (lkAsync.hasError && lkAsync.error.code != ErrorCode.PlayRealPartnerLinkConflict)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(lkAsync.error.message);
            }
            yield break;
        }

        // The link is recorded only after every step has passed, so a failure part way leaves
        // LinkedAccountInfo without a PlayReal id.
        LinkedAccountInfo.playrealId = customId;
        LinkedAccountInfo.playrealName = userName;

        LoadingManager.instance.HideLoading();
        if (onPlayRealLinkResult != null)
        {
            onPlayRealLinkResult("Success");
        }
    }

    /// <summary>
    /// Unlinks PlayReal from the current account after a series of guards: a link must be recorded,
    /// the SDK must be logged in, and as the same user. The user must also confirm. It then removes
    /// the partner link, the generic id and the custom id in that order, clears the record and logs
    /// out. Every guard exit reports "Success".
    /// </summary>
    IEnumerator RunUnlinkPlayRealAccount()
    {
        LoadingManager.instance.ShowLoading();
        AsyncHandle itt = new AsyncHandle();
        // With no link recorded, the user is told so and the flow reports "Success" after OK,
        // because nothing needed undoing.
        if (string.IsNullOrEmpty(LinkedAccountInfo.playrealId))
        {
            itt.Reset();
            MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), LocalizationManager.Get("LOC_LOGIN_NO_PLAYREAL_LINKED"), MessageBox.MBType.MB_OK, LocalizationManager.Get("LOC_OK")).onResult = delegate (MessageBox mb, MBButton btnId)
            {
                itt.finished = true;
            };
            yield return StartCoroutine(itt);

            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        // GetUserId turns the stored custom id back into a user id, used only as the display name
        // when playrealName is empty.
        string playrealId = PlayRealUtils.GetUserId(LinkedAccountInfo.playrealId);
        // Unlinking needs a live SDK session, because the partner unlink below uses the SDK access
        // token.
        if (!PlayRealSDK.instance.isLogedIn)
        {
            itt.Reset();
            MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_NEED_LOGIN_PLAYREAL"),
                (string.IsNullOrEmpty(LinkedAccountInfo.playrealName) ? playrealId : LinkedAccountInfo.playrealName)), MessageBox.MBType.MB_OK, LocalizationManager.Get("LOC_OK")).onResult = delegate (MessageBox mb, MBButton btnId)
                {
                    itt.finished = true;
                };
            yield return StartCoroutine(itt);

            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        User user = PlayRealSDK.instance.user;
        if (user == null)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();

            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        string customId = PlayRealUtils.GetCustomId(user.userid);
        // A different PlayReal user is silently logged out and "Success" is reported. The stored
        // link stays, since only its owner may remove it.
        if (customId != LinkedAccountInfo.playrealId)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        itt.Reset();
        // The pressed button is kept in itt.data. Only the Cancel button stops the unlink, and any
        // other button lets it go ahead.
        MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_DISCONNECT_PLAYREAL_CONFIRM"),
            (string.IsNullOrEmpty(LinkedAccountInfo.playrealName) ? user.userid : LinkedAccountInfo.playrealName)), MessageBox.MBType.MB_YESNO, LocalizationManager.Get("LOC_LOGIN_DISCONNECT"), LocalizationManager.Get("LOC_CANCEL")).onResult = delegate (MessageBox mb, MBButton btnId)
        {
            AudioManager.Instance.PlaySFX("SFX_Button");
            itt.data = btnId;
            itt.finished = true;
        };
        yield return StartCoroutine(itt);

        if ((MBButton)itt.data == MBButton.MB_BTN_CANCEL)
        {
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkResult != null)
            {
                onPlayRealLinkResult("Success");
            }
            yield break;
        }

        // Begin unlink playfab account to playreal account
        Debugger.Log(string.Format("<color=green>Begin unlink playfab account to playreal account</color>"));
        UnlinkPartnerUserIdParameter ulkParam = new UnlinkPartnerUserIdParameter();
        ulkParam.partnerId = "19";
        // The partner link removed is the current account's, which is the account the stored link
        // belongs to.
        ulkParam.partnerUserId = UserProfile.current.account.id;
        ulkParam.accessToken = PlayRealSDK.instance.accessToken;
        var ulkAsync = NetworkManager.instance.SendMessageWithAPI<UnlinkPartnerUserIdParameter, UnlinkPartnerUserIdResult, NetError>(PlayRealAPI.UnlinkPartnerUserIdN, ulkParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.PlayRealNotFound;
        });
        yield return StartCoroutine(ulkAsync);

        Debugger.Log(string.Format("<color=green>End unlink playfab account to playreal account</color>"));

        if (ulkAsync.hasError && ulkAsync.error.code != ErrorCode.PlayRealNotFound)
        {
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(ulkAsync.error.message);
            }
            yield break;
        }

        // Begin remove playfab generic id to playreal account
        Debugger.Log(string.Format("<color=green>Begin remove generic id.</color>"));
        RemoveGenericIdParameter rgiParam = new RemoveGenericIdParameter();
        rgiParam.genericId = customId;
        rgiParam.serviceName = "zenmerix";
        // The generic id is removed through the tokenless API, so it applies to the current
        // session's account. IdentifierNotLinked counts as already removed.
        var rgiAsync = NetworkManager.instance.SendMessage<IRemoveGenericIdAPI, RemoveGenericIdParameter, RemoveGenericIdResult>(rgiParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.IdentifierNotLinked;
        });

        yield return StartCoroutine(rgiAsync);

        if (rgiAsync.hasError && rgiAsync.error.code != ErrorCode.IdentifierNotLinked)
        {
            Debugger.Log(string.Format("<color=red>Remove generic id failed with error {0}</color>", rgiAsync.error.message));
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(string.Format("<color=red>Remove generic id failed with error {0}</color>", rgiAsync.error.message));
            }
            yield break;
        }
        Debugger.Log(string.Format("<color=green>Remove generic id success.</color>"));
        Debugger.Log(string.Format("<color=green>End remove generic id.</color>"));

        // Unlink custom id
        Debugger.Log(string.Format("<color=green>Begin unlink custom id.</color>"));
        UnlinkCustomIdParameter uciParam = new UnlinkCustomIdParameter();
        uciParam.customId = customId;
        // CustomIdNotLinked counts as already unlinked, so a half-unlinked account from an earlier
        // failed attempt can still complete.
        var uciAsync = NetworkManager.instance.SendMessage<IUnlinkCustomIdAPI, UnlinkCustomIdParameter, UnlinkCustomIdResult>(uciParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.CustomIdNotLinked;
        });

        yield return StartCoroutine(uciAsync);

        if (uciAsync.hasError && uciAsync.error.code != ErrorCode.CustomIdNotLinked)
        {
            Debugger.Log(string.Format("<color=red>Unlink custom id failed with error {0}</color>", uciAsync.error.message));
            PlayRealSDK.instance.Logout();
            LoadingManager.instance.HideLoading();
            if (onPlayRealLinkError != null)
            {
                onPlayRealLinkError(string.Format("<color=red>Unlink custom id failed with error {0}</color>", uciAsync.error.message));
            }
            yield break;
        }
        Debugger.Log(string.Format("<color=green>Unlink custom id success.</color>"));
        Debugger.Log(string.Format("<color=green>End unlink custom id.</color>"));

        // The record is cleared and the SDK logged out only after all three removals have passed.
        LinkedAccountInfo.playrealId = string.Empty;
        LinkedAccountInfo.playrealName = string.Empty;

        PlayRealSDK.instance.Logout();

        LoadingManager.instance.HideLoading();
        if (onPlayRealLinkResult != null)
        {
            onPlayRealLinkResult("success");
        }
        yield break;
    }
    /// <summary>
    /// Claims the PlayReal link reward once. It returns at once when
    /// NordadexAccountDobbleUtility.IsUnlocked is set. Otherwise it requests the reward, applies
    /// and saves the items, queues the unlock dialog and logs analytics. It then waits until the
    /// dialog has shown all new items, and restores the loading overlay if it was showing before.
    /// </summary>
    IEnumerator RunGetLinkPlayRealReward()
    {
        if (NordadexAccountDobbleUtility.IsUnlocked())
        {
            yield break;
        }
        Debugger.Log("<color=green>Begin get link play real reward.</color>");

        GetNordadexRewardParameter param = new GetNordadexRewardParameter();
        var async = NetworkManager.instance.SendMessage<IGetNordadexRewardAPI, GetNordadexRewardParameter, GetNordadexRewardResult>(param);
        yield return StartCoroutine(async);
        // Errors are only logged. Callers continue their own flow whether or not the reward
        // arrived.
        if (async.hasError)
        {
            Debugger.Log(string.Format("<color=red>GetNordadexReward failed with error {0}</color>", async.error.message));
            yield break;
        }
        {
            Debugger.Log(string.Format("<color=red>GetNordadexReward success</color>"));
            // Items and inventory are written and saved before any dialog opens, so the reward is
            // kept even if the dialog is never closed.
            UserProfileManager.instance.UpdateItems(async.result.items);
            UserProfileManager.instance.UpdateInventory(async.result.inventoryItems);
            // Save changes.
            UserProfileManager.instance.Save();

            // unlock dobble card
            UIDialogNewUnlocked.newDobbles.Add("Dobble_"+9);

            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player"
                                                                  ,true
                                                                  , AnalyticsLogger.EContext.LINK_SOCIAL_ACCOUNT_PLAYREAL
                                                                  , AnalyticsLogger.EItemFrom.REWARD
                                                                  , AnalyticsLogger.EItemTo.INVENTORY
			                                                      , null
			                                                      , null
			                                                      , ItemTypeUtilty.GetItemUni("DobbleCard_" + 9)
			                                                      , false
			                                                      , ItemTypeUtilty.GetItemUni("DobbleCard_" + 9)
			                                                      , ItemTypeUtilty.GetItemType("DobbleCard").ToString()
			                                                      , 1
			                                                      , "DobbleCard_"+9
                                                                  , string.Empty);
            
            // allDobbleShown stays false until the unlock dialog reports completion, and the loop
            // below polls it every frame.
            bool allDobbleShown = true;
            // The loading state is captured first because HideLoading runs before the dialog
            // opens. A flow that was showing its loading overlay gets it back at the end.
            bool isLoading = LoadingManager.instance.isLoading;
            UIDialogProfile profileDlg = GameObject.FindObjectOfType<UIDialogProfile>();
            bool profileHided = false;
            if (UIDialogNewUnlocked.newDobbles.Count > 0)
            {

                // An open profile dialog is hidden while the unlock dialog is on screen.
                // profileHided records this, so only a dialog hidden here is shown again.
                if (profileDlg != null && profileDlg.gameObject != null && profileDlg.isActiveAndEnabled)
                {
                    profileDlg.gameObject.SetActive(false);
                    profileHided = true;
                }
                LoadingManager.instance.HideLoading();
                allDobbleShown = false;
                UIDialogNewUnlocked dialog = (UIDialogNewUnlocked)MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked");
                // The dialog calls this when all newly unlocked items have been shown. It frees
                // the wait loop and restores the profile dialog.
                dialog.onAllUnlockedShown = () =>
                {
                    allDobbleShown = true;
                    if (profileDlg != null && profileDlg.gameObject != null && profileHided)
                    {
                        profileDlg.gameObject.SetActive(true);
                    }
                };
            }
            
            while (!allDobbleShown)
            {
                yield return null;
            }
            if (isLoading)
            {
                LoadingManager.instance.ShowLoading();
            }
        }
    }


    /// <summary>
    /// Main Facebook link flow, parallel to the PlayReal one. It logs in with read permissions and
    /// waits three frames for any SDK response. It sorts the outcome into error, cancel or success.
    /// If a link is already recorded, it checks that the user matches. Otherwise it probes PlayFab
    /// for a cloud account owning this Facebook user, and either links afresh or fills the
    /// LoginSelectBox for the user's choice.
    /// </summary>
    IEnumerator RunLinkToFacebookAccount()
    {
        LoadingManager.instance.ShowLoading();

        // An existing Facebook session counts as already handled. It is logged out only when no
        // Facebook link is recorded, so the next attempt performs a full login.
        if (FB.IsLoggedIn)
        {
            if (string.IsNullOrEmpty(LinkedAccountInfo.facebookId))
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }
            yield break;
        }

        Debugger.Log("<color=green>Begin login with facebook.</color>");
        AsyncHandle itt = new AsyncHandle();
        itt.Reset();

        Debugger.Log(string.Format("<color=green>Begin login facebook</color>"));

        bool response = false;
        // The screen change to the external web page is logged before login, and the reverse
        // change is logged on each path that passes the response check.
        AnalyticsLogger.EScreenType lastScreen = MonoSingleton<AnalyticsLogger>.instance.lastScreenType;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(lastScreen, AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE);
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, result => {

            Debugger.Log("LogInWithReadPermissions responses");
            response = true;
            string strFBError = null;


            // The branches run in order: null result, error text, cancel, empty raw result,
            // success. Cancel alone sets data to "cancel" and leaves the error null, which the
            // checks after the wait use to tell cancel from failure.
            if (result == null)
            {
                Debugger.Log("[Error] FB Login: result is null");
                strFBError = "[Error] FB login result is null";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                Debugger.Log(string.Format("[Error] FB Login: Login Error {0}", result.Error));
                strFBError = "[Error] FB login result is null";
            }
            else if (result.Cancelled)
            {
                Debugger.Log(string.Format("FB Login: Login canceled"));
                itt.data = "cancel";
            }
            else if (string.IsNullOrEmpty(result.RawResult))
            {
                Debugger.Log(string.Format("FB Login: Login RawResult is null"));
                strFBError = "[Error] FB login raw result is null";
            }
            else
            {
                Debugger.Log(string.Format("FB Login: Raw Token:\n {0}", result.RawResult == null ? "null" : "<hidden>"));

                Debugger.Log(string.Format("FB Login: Success"));
                Debugger.Log(string.Format("FB Login: Status IsLogin = {0}, IsInitialized {1}", FB.IsLoggedIn, FB.IsInitialized));
                Debugger.Log(string.Format("FB Login: Token:\n {0}", result.AccessToken == null ? "null" : "<hidden>"));

                // A login reported as successful without a current access token is still an error,
                // because later steps read the user id and token string from it.
                if (AccessToken.CurrentAccessToken == null)
                {
                    strFBError = string.Format("FB Login: Facebook.Unity.AccessToken.CurrentAccessToken is null");
                }
                else
                {
                    Debugger.Log(string.Format("FB Login: UserId {0}", AccessToken.CurrentAccessToken.UserId == null ? "null" : AccessToken.CurrentAccessToken.UserId));
                }
            }
            // error stays null for both success and cancel, so the data check after the wait is
            // what separates them.
            itt.error = strFBError;
            itt.finished = true;
        });

        // The SDK gets three frames to call back. For example, a callback arriving on the fourth
        // frame is too late, and the flow reports "FBNoResponse" without waiting on the handle.
        int skipframes = 3;
        while (skipframes > 0)
        {
            yield return null;
            skipframes--;
        }

        Debugger.Log(string.Format("Check login response = {0}", response));

        // With no response the flow tries to log out inside a try block, so an SDK exception there
        // is only logged and the error callback still runs.
        if (!response)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE, lastScreen);
            LoadingManager.instance.HideLoading();
            Debugger.Log(string.Format("<color=red>Facebook Login Have no response</color>"));
            try
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }
            }
            catch (Exception ex)
            {
                Debugger.Log(ex.Message);
            }       
            if (onFacebookLinkError != null)
            {
                onFacebookLinkError("FBNoResponse");
            }
            yield break;
        }

        // The response flag is set at the start of the callback, and finished at its end, so this
        // wait normally finishes at once.
        yield return StartCoroutine(itt);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE, lastScreen);
        Debugger.Log(string.Format("<color=green>End login facebook</color>"));

        if (itt.error != null)
        {
            Debugger.Log(string.Format("<color=red>Facebook Login Error {0}</color>", itt.error.ToString()));
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkError != null)
            {
                onFacebookLinkError(itt.error.ToString());
            }

            yield break;
        }

        // A cancelled login is reported as "Success" after logging out, the same as the PlayReal
        // flow treats a cancel.
        if (itt.data != null)
        {
            Debugger.Log(string.Format("<color=red>Facebook Login Cancel Error</color>"));
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }

            yield break;
        }

        string facebookId = AccessToken.CurrentAccessToken.UserId;
        // A Facebook link is already recorded. The same user only logs a message. A different user
        // is logged out and shown a message naming the stored account. Both outcomes report
        // "Success" and no network call is made.
        if (!string.IsNullOrEmpty(LinkedAccountInfo.facebookId))
        {
            if (LinkedAccountInfo.facebookId == facebookId)
            {
                Debugger.Log("FB: login success");
            }
            else
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }
                itt.Reset();
                MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_NOT_SAME_ACCOUNT_FACEBOOK"),
                    (string.IsNullOrEmpty(LinkedAccountInfo.facebookName) ? LinkedAccountInfo.facebookId : LinkedAccountInfo.facebookName)), MessageBox.MBType.MB_OK, "OK").onResult = delegate (MessageBox mb, MBButton btnId)
                    {
                        itt.finished = true;
                    };
                yield return StartCoroutine(itt);
            }

            LoadingManager.instance.HideLoading();
            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>Begin get playfab ids.</color>"));
        Debugger.Log(string.Format("<color=green>facebook userId {0}</color>", AccessToken.CurrentAccessToken.UserId));

        Debugger.Log("<color=green>Begin login with facebook</color>");

        // Logging in to PlayFab with the Facebook token shows whether a cloud account already owns
        // this Facebook user. AccountNotFound is let through as the expected answer for a first
        // link.
        LoginWithFacebookParameter lwfParam = new LoginWithFacebookParameter();
        lwfParam.facebookToken = AccessToken.CurrentAccessToken.TokenString;
        AsyncResult<LoginWithFacebookParameter, LoginResult, NetError> lwfAsync = NetworkManager.instance.SendMessageWithAPI<LoginWithFacebookParameter, LoginResult, NetError>(PlayFabAPIWithWWW.instance.LoginWithFacebook, lwfParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.AccountNotFound;
        });

        yield return StartCoroutine(lwfAsync);

        string playfabId = string.Empty;
        string accessToken = string.Empty;
        Hashtable data = null;

        string sc = "??";
        string hc = "??";        
        string iconId = string.Empty;
        string iconUrl = string.Empty;
        string nickname = string.Empty;

        if (lwfAsync.hasError)
        {
            if (lwfAsync.error.code != ErrorCode.AccountNotFound)
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }
                LoadingManager.instance.HideLoading();
                if (onFacebookLinkError != null)
                {
                    onFacebookLinkError(lwfAsync.error.ToString());
                }
                yield break;
            }
            else
            {
                Debug.Log("Facebook Account Not Found");
            }
        }
        else
        {
            // The accessToken here is the cloud account's session from this login. It is kept for
            // the unlink step when the user chooses to keep the device's progress.
            playfabId = lwfAsync.result.id;
            accessToken = lwfAsync.result.accessToken;
            data = lwfAsync.result.data;
            Debugger.Log(string.Format("<color=green>Start link fresh Facebook id with progress</color>"));
            Debugger.Log(string.Format("<color=green>Begin get profile from {0}</color>", playfabId));

            // Unlike the PlayReal flow, the payload table is checked for null before the lookup.
            // Missing currency or profile entries keep the "??" and empty defaults.
            if (data != null && data.ContainsKey("InfoResultPayload"))
            {
                Hashtable payload = (Hashtable)data["InfoResultPayload"];
                if (payload.ContainsKey("UserVirtualCurrency"))
                {
                    Hashtable virtualcurrency = (Hashtable)payload["UserVirtualCurrency"];
                    if (virtualcurrency.ContainsKey("HC"))
                    {
                        hc = ((int)virtualcurrency["HC"]).ToString() ;
                    }
                    if (virtualcurrency.ContainsKey("SC"))
                    {
                        sc = ((int)virtualcurrency["SC"]).ToString();
                    }
                }

                if (payload.ContainsKey("UserData"))
                {
                    Hashtable userdata = (Hashtable)payload["UserData"];
                    if (userdata != null)
                    {
                        Hashtable tb = null;
                        if (userdata.ContainsKey("NickName"))
                        {
                            tb = (Hashtable)userdata["NickName"];
                            if (tb != null && tb.ContainsKey("Value"))
                            {
                                nickname = (string)tb["Value"];
                            }
                        }

                        if (userdata.ContainsKey("IconId"))
                        {
                            tb = (Hashtable)userdata["IconId"];
                            if (tb != null && tb.ContainsKey("Value"))
                            {
                                iconId = (string)tb["Value"];
                            }
                        }

                        if (userdata.ContainsKey("IconUrl"))
                        {
                            tb = (Hashtable)userdata["IconUrl"];
                            if (tb != null && tb.ContainsKey("Value"))
                            {
                                iconUrl = (string)tb["Value"];
                            }
                        }
                    }
                }
            }
        }

        // End login with facebook.

        Debugger.Log("<color=green>End login with facebook</color>");
        Debugger.Log(string.Format("<color=green>PlayFabId: {0}</color>", playfabId));

        // An empty playfabId means AccountNotFound came back, so the Facebook account is linked
        // straight to the current device's account with no profile choice.
        if (string.IsNullOrEmpty(playfabId))
        {
            Debugger.Log(string.Format("<color=green>Start link fresh Facebook id</color>"));
            LoadingManager.instance.HideLoading();
            // Run link as new facebook account with no progress.
            StartCoroutine(RunLinkToFacebookAccountWithNoProgress(AccessToken.CurrentAccessToken.TokenString));
            yield break;
        }

        LoginSelectBox lsBox = LoginSelectBox.Find();

        lsBox.ShowSimpliedProfileInfo(
            new List<string>() { UserProfile.current.userInfo.nickname,
                             UserProfile.current.gameInfo.gem.ToString(),
                             UserProfile.current.gameInfo.gold.ToString()},
            LoginSelectBox.LinkProfileType.Local,
            UserProfile.current.userInfo.iconId,
            UserProfile.current.userInfo.iconUrl);

        lsBox.ShowSimpliedProfileInfo(
        new List<string>() { nickname,
                             hc,
                             sc},
        LoginSelectBox.LinkProfileType.Cloud,
        iconId,
        iconUrl);

        // The Facebook flow reuses the LoginSelectBox delegates that carry PlayReal names.
        // Whichever flow ran last decides what the box's buttons start.
        LoginSelectBox.RunLinkToPlayRealAccountWithProgress = () =>
        {
            LoadingManager.instance.HideLoading();
            // Run link using new progress.
            StartCoroutine(RunLinkToFacebookAccountWithProgress(playfabId));
        };

        // The lambda captures the cloud session token, the cloud id and the current Facebook token
        // string, and the current-device coroutine needs all three.
        LoginSelectBox.RunLinkToPlayRealAccountToCurrentDevice = () =>
        {
            LoadingManager.instance.HideLoading();
            // Run link to current device with playfab id.
            StartCoroutine(RunLinkToFacebookAccountToCurrentDevice(accessToken, playfabId, AccessToken.CurrentAccessToken.TokenString));
        };

        // Closing the box logs out of Facebook and reports "Canceled".
        LoginSelectBox.CloseButtonCall = () =>
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                Facebook.Unity.FB.LogOut();
            }
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Canceled");
            }
        };
    }

    /// <summary>
    /// Links the Facebook account to the current device's account when no cloud account owns it.
    /// After the link it records the Facebook id, logs analytics, claims the one-time reward if not
    /// yet claimed, and accepts any pending invite before reporting "Success".
    /// </summary>
    IEnumerator RunLinkToFacebookAccountWithNoProgress(string facebookToken)
    {
        LoadingManager.instance.ShowLoading();

        Debugger.Log(string.Format("<color=green>Begin link facebook account</color>"));

        LinkFacebookAccountParameter lfParam = new LinkFacebookAccountParameter();
        lfParam.facebookToken = facebookToken;
        var lfAsync = NetworkManager.instance.SendMessage<ILinkFacebookAccountAPI, LinkFacebookAccountParameter, LinkFacebookAccountResult>(lfParam);

        yield return StartCoroutine(lfAsync);

        Debugger.Log(string.Format("<color=green>End link facebook account</color>"));

        if (lfAsync.hasError)
        {
            Facebook.Unity.FB.LogOut();
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkError != null)
            {
                onFacebookLinkError(lfAsync.error.message);
            }
            yield break;
        }

        // The id is recorded before the reward and invite steps. Neither step can fail the link,
        // since both only log their errors.
        LinkedAccountInfo.facebookId = AccessToken.CurrentAccessToken.UserId;
        MonoSingleton<AnalyticsLogger>.instance.LogSocialNetworkConenct(AnalyticsLogger.ESocialNetworkName.FACEBOOK,from);
        if (!LinkedSocialRewardInfo.facebook)
        {
            yield return StartCoroutine(RunGetLinkFacebookReward());
        }

        // The invite is accepted with a null handler, so its result is dropped and any failure
        // there does not affect this link.
        yield return StartCoroutine(RunAcceptFacebookInvite(null));

        LoadingManager.instance.HideLoading();

        if (onFacebookLinkResult != null)
        {
            onFacebookLinkResult("Success");
        }
        yield break;
    }

    /// <summary>
    /// Facebook version of the cloud profile switch. It logs out of PlayReal instead of Facebook
    /// and otherwise repeats the same save, mark-for-sync, reset and scene-load steps in the same
    /// order.
    /// </summary>
    IEnumerator RunLinkToFacebookAccountWithProgress(string playFabId)
    {
        if (PlayRealSDK.instance.isLogedIn)
        {
            PlayRealSDK.instance.Logout();
        }

        UserProfileManager.instance.Save();
        
        UserProfile profile = UserProfileManager.instance.Load(playFabId);
        if (profile != null)
        {
            profile.profileInfo.needSync = true;
        }

        UserProfileManager.instance.Save();
        // remove call backs.
        this.onPlayRealLinkResult = null;
        this.onPlayRealLinkError = null;
        this.onFacebookLinkResult = null;
        this.onFacebookLinkError = null;

        MonoSingleton<ResourceManager>.instance.Reset();
        MonoSingleton<LoginManager>.instance.Logout();
        MonoSingleton<GameManager>.instance.Reset();

        EventDispatcher.Instance.RemoveAllEventListener();
        Application.LoadLevelAsync("LoginScene");
        
        LoadingManager.instance.HideLoading();
        yield return null;
    }

    /// <summary>
    /// Moves the Facebook account from its cloud account to this device's account. The unlink uses
    /// the cloud session token, so it applies to that account, and the link uses the Facebook token
    /// on the current session. The Facebook id is recorded only after the reward step.
    /// </summary>
    IEnumerator RunLinkToFacebookAccountToCurrentDevice(string accessToken, string playfabId, string facebookToken)
    {
        LoadingManager.instance.ShowLoading();

        Debugger.Log(string.Format("<color=green>Begin unlink facebook account</color>"));

        UnlinkFacebookAccountParameter ulfParam = new UnlinkFacebookAccountParameter();
        ulfParam.accessToken = accessToken;
        var ulfAsync = NetworkManager.instance.SendMessageWithAPI<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError>(PlayFabAPIWithWWW.instance.UnlinkFacebookAccount, ulfParam, null, null, true, 0, false, (NetError ex) =>
        {
            // AccountNotLinked is let through, so a cloud account that no longer holds the
            // Facebook link still lets the move go on.
            return ex.code != ErrorCode.AccountNotLinked;
        });

        yield return StartCoroutine(ulfAsync);

        if (ulfAsync.hasError && ulfAsync.error.code != ErrorCode.AccountNotLinked)
        {
            Debugger.Log(string.Format("<color=green>End unlink facebook account</color>"));
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkError != null)
            {
                onFacebookLinkError(ulfAsync.error.message);
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=green>End unlink facebook account</color>"));
        Debugger.Log(string.Format("<color=green>Begin link facebook account</color>"));

        LinkFacebookAccountParameter lfParam = new LinkFacebookAccountParameter();
        lfParam.facebookToken = facebookToken;
        var lfAsync = NetworkManager.instance.SendMessage<ILinkFacebookAccountAPI, LinkFacebookAccountParameter, LinkFacebookAccountResult>(lfParam);

        yield return StartCoroutine(lfAsync);

        Debugger.Log(string.Format("<color=green>End link facebook account</color>"));

        if (lfAsync.hasError)
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkError != null)
            {
                onFacebookLinkError(lfAsync.error.message);
            }
            yield break;
        }
        MonoSingleton<AnalyticsLogger>.instance.LogSocialNetworkConenct(AnalyticsLogger.ESocialNetworkName.FACEBOOK, from);
        if (!LinkedSocialRewardInfo.facebook)
        {
            yield return StartCoroutine(RunGetLinkFacebookReward());
        }

        // Unlike the fresh link, the id is stored after the reward step. If the reward flow is
        // interrupted, no Facebook link is recorded locally even though the server link is done.
        LinkedAccountInfo.facebookId = AccessToken.CurrentAccessToken.UserId;

        LoadingManager.instance.HideLoading();
        if (onFacebookLinkResult != null)
        {
            onFacebookLinkResult("Success");
        }
        yield break;
    }

    /// <summary>
    /// Unlinks Facebook from the current account. It follows the same guard order as the PlayReal
    /// unlink: a link must be recorded, the session must be live, a token and user id must be
    /// present, the user must match, and the user must confirm. Every early exit reports "Success".
    /// </summary>
    IEnumerator RunUnlinkFacebookAccount()
    {
        LoadingManager.instance.ShowLoading();
        AsyncHandle itt = new AsyncHandle();
        if (string.IsNullOrEmpty(LinkedAccountInfo.facebookId))
        {
            itt.Reset();
            MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), LocalizationManager.Get("LOC_LOGIN_NO_FACEBOOK_LINKED"), MessageBox.MBType.MB_OK, LocalizationManager.Get("LOC_OK")).onResult = delegate (MessageBox mb, MBButton btnId)
            {
                itt.finished = true;
            };
            yield return StartCoroutine(itt);
            LoadingManager.instance.HideLoading();

            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }
            yield break;
        }

        string facebookId = LinkedAccountInfo.facebookId;
        if (!FB.IsLoggedIn)
        {
            itt.Reset();
            MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_NEED_LOGIN_FACEBOOK"),
                (string.IsNullOrEmpty(LinkedAccountInfo.facebookName) ? facebookId : LinkedAccountInfo.facebookName)), MessageBox.MBType.MB_OK, LocalizationManager.Get("LOC_OK")).onResult = delegate (MessageBox mb, MBButton btnId)
                {
                    itt.finished = true;
                };
            yield return StartCoroutine(itt);

            LoadingManager.instance.HideLoading();
            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }

            yield break;
        }

        // A logged-in session without a usable token is logged out and treated as a finished
        // no-op.
        if (AccessToken.CurrentAccessToken == null ||
            string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
        {
            LoadingManager.instance.HideLoading();
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }

            yield break;
        }

        facebookId = AccessToken.CurrentAccessToken.UserId;
        if (facebookId != LinkedAccountInfo.facebookId)
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();

            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }

            yield break;
        }

        itt.Reset();
        MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_DISCONNECT_FACEBOOK_CONFIRM"),
            (string.IsNullOrEmpty(LinkedAccountInfo.facebookName) ? LinkedAccountInfo.facebookId : LinkedAccountInfo.facebookName)), MessageBox.MBType.MB_YESNO, LocalizationManager.Get("LOC_LOGIN_DISCONNECT"), LocalizationManager.Get("LOC_CANCEL")).onResult = delegate (MessageBox mb, MBButton btnId)
        {
            itt.data = btnId;
            itt.finished = true;
        };
        yield return StartCoroutine(itt);

        // Only Cancel stops the unlink, as in the PlayReal version. This confirm handler plays no
        // button sound.
        if ((MBButton)itt.data == MBButton.MB_BTN_CANCEL)
        {
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkResult != null)
            {
                onFacebookLinkResult("Success");
            }
            yield break;
        }

        // Start unlink facebook account
        UnlinkFacebookAccountParameter ukfParam = new UnlinkFacebookAccountParameter();
        // The tokenless API removes the link from the current session's account. AccountNotLinked
        // counts as already unlinked.
        var ukfAsync = NetworkManager.instance.SendMessage<IUnlinkFacebookAccountAPI, UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult>(ukfParam, null, null, true, 0, false, (NetError e) =>
        {
            return e.code != ErrorCode.AccountNotLinked;
        });

        yield return StartCoroutine(ukfAsync);

        // End unlink facebook account

        if (ukfAsync.hasError && ukfAsync.error.code != ErrorCode.AccountNotLinked)
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();
            if (onFacebookLinkError != null)
            {
                onFacebookLinkError(ukfAsync.error.message);
            }
            yield break;
        }

        // The record is cleared before logging out, so later flows see no Facebook link.
        LinkedAccountInfo.facebookId = string.Empty;
        LinkedAccountInfo.facebookName = string.Empty;
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }

        LoadingManager.instance.HideLoading();
        if (onFacebookLinkResult != null)
        {
            onFacebookLinkResult("Success");
        }
        yield break;
    }

    /// <summary>
    /// Sends a Facebook app request to friends who do not use the app, after the same link and
    /// session guards as the unlink. It waits three frames for the SDK callback and shows a hint
    /// when at least one recipient was chosen.
    /// </summary>
    IEnumerator RunInviteFacebookFriends(Action<string> resultCallback)
    {
        LoadingManager.instance.ShowLoading();
        AsyncHandle itt = new AsyncHandle();
        if (string.IsNullOrEmpty(LinkedAccountInfo.facebookId))
        {
            itt.Reset();
            MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), LocalizationManager.Get("LOC_LOGIN_NO_FACEBOOK_LINKED"), MessageBox.MBType.MB_OK, LocalizationManager.Get("LOC_OK")).onResult = delegate (MessageBox mb, MBButton btnId)
            {
                itt.finished = true;
            };
            yield return StartCoroutine(itt);
            LoadingManager.instance.HideLoading();

            if (resultCallback != null)
            {
                resultCallback("Success");
            }
            yield break;
        }

        string facebookId = LinkedAccountInfo.facebookId;
        if (!FB.IsLoggedIn)
        {
            itt.Reset();
            MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"), string.Format(LocalizationManager.Get("LOC_LOGIN_NEED_LOGIN_FACEBOOK"),
                (string.IsNullOrEmpty(LinkedAccountInfo.facebookName) ? facebookId : LinkedAccountInfo.facebookName)), MessageBox.MBType.MB_OK, LocalizationManager.Get("LOC_OK")).onResult = delegate (MessageBox mb, MBButton btnId)
                {
                    itt.finished = true;
                };
            yield return StartCoroutine(itt);

            LoadingManager.instance.HideLoading();
            if (resultCallback != null)
            {
                resultCallback("Success");
            }

            yield break;
        }

        if (AccessToken.CurrentAccessToken == null ||
            string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
        {
            LoadingManager.instance.HideLoading();
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            if (resultCallback != null)
            {
                resultCallback("Success");
            }

            yield break;
        }

        facebookId = AccessToken.CurrentAccessToken.UserId;
        if (facebookId != LinkedAccountInfo.facebookId)
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            LoadingManager.instance.HideLoading();

            if (resultCallback != null)
            {
                resultCallback("Success");
            }

            yield break;
        }

        Debugger.Log(string.Format("<color=magenta>Begin invite facebook friends.</color>"));

        bool response = false;
        IAppRequestResult aprl = null;

        // The "app_non_users" filter limits the picker to friends who do not use the app. The
        // callback logs the result through OnFacebookResult before storing it.
        FB.AppRequest("App Request Message",null, new List<object>() { "app_non_users" }, null, null, null, "Invite Friends", delegate(IAppRequestResult r)
        {
            response = true;
            OnFacebookResult(r);
            aprl = r;
        });

        // The same three-frame wait as the login. A slower callback is reported as no response and
        // the hint never appears.
        int skipframes = 3;
        while (skipframes > 0)
        {
            yield return null;
            skipframes--;
        }

        Debugger.Log(string.Format("Check invite response = {0}", response));

        if (!response)
        {
            LoadingManager.instance.HideLoading();
            Debugger.Log(string.Format("<color=red>Facebook Invite Have no response</color>"));         
            if (resultCallback != null)
            {
                resultCallback("Success");
            }
            yield break;
        }

        // response and aprl are set in the same callback, so once a response is seen this loop
        // normally ends at once.
        while (aprl == null)
        {
            yield return null;
        }

        // To is counted by walking it. For example, choosing two friends gives count 2 and shows
        // the hint, while closing the picker without a choice shows nothing.
        if (aprl.To != null)
        {
            int count = 0;
            foreach (string user in aprl.To)
            {
                count++;
            }

            Debugger.Log(string.Format("count = {0}", count));
            if(count > 0)
            {
                //success
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_NOTIFICATION2"), 1, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3F, 0.5F, false);
            }
        }
        else
        {
            Debugger.Log("To is null");
        }

        LoadingManager.instance.HideLoading();
        if (resultCallback != null)
        {
            resultCallback("Success");
        }
        yield break;
    }

    /// <summary>
    /// Claims the one-time Facebook link reward. The social reward request returns a mail. The
    /// mail's attachments are then claimed, the first attachment is shown in a dialog, and the
    /// items are applied and saved after the user closes it.
    /// </summary>
    IEnumerator RunGetLinkFacebookReward()
    {
        if (LinkedSocialRewardInfo.facebook)
        {
            yield break;
        }

        Debugger.Log("<color=green>Begin get link play real reward.</color>");

        GetSocialRewardParameter gsrParam = new GetSocialRewardParameter();
        gsrParam.socialId = "Facebook";
        var gsrAsync = NetworkManager.instance.SendMessage<IGetSocialRewardAPI, GetSocialRewardParameter, GetSocialRewardResult>(gsrParam);

        yield return StartCoroutine(gsrAsync);

        Debugger.Log("<color=green>End get link play real reward.</color>");

        if (gsrAsync.hasError)
        {
            Debugger.Log(string.Format("<color=red>Get link play real reward failed with {0}.</color>", gsrAsync.error.message));
            yield break;
        }

        // The claimed flag is set as soon as the reward request succeeds and before the
        // attachments are fetched. This coroutine does not request the reward again even if
        // claiming the attachments fails.
        LinkedSocialRewardInfo.facebook = true;

        // Only the first attachment is shown in the dialog. All items returned by the attachment
        // claim are applied later.
        ItemInfo attachedItem = gsrAsync.result.mail.attachements[0];
        Debugger.Log(string.Format("<color=green>Begin get mail attachments.</color>"));
        GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
        gmaParam.mailIds = new List<string>() { gsrAsync.result.mail.uniqueKey };
        var gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);
        Dictionary<string,int> rewards = new Dictionary<string,int>();
        
        yield return StartCoroutine(gmaResult);
        Debugger.Log(string.Format("<color=green>End get mail attachments.</color>"));

        if (gmaResult.hasError)
        {
            Debugger.Log(string.Format("<color=red>Get mail attachments failed with error: {0}</color>", gmaResult.error.message));
            yield break;
        }
        // The logged quantity comes from the config value, not from the mail contents.
        int quantity = GameConfig.GetValue<int>("connect_facebook_reward_gem");
        // The time parts are joined with no separators. For example, 9:05:07.042 gives "95742"
        // after the account id.
        string tx_id = "connect_facebook_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;

        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true
                                                                 , AnalyticsLogger.EContext.LINK_SOCIAL_ACCOUNT_FACEBOOK
                                                                 , AnalyticsLogger.EItemFrom.REWARD
                                                                 , AnalyticsLogger.EItemTo.INVENTORY
                                                                 , null
                                                                 , null
                                                                 , ItemTypeUtilty.GetItemUni("HC")
                                                                 , false
                                                                 , ItemTypeUtilty.GetItemUni("HC")
                                                                 , ItemTypeUtilty.GetItemType("HC").ToString()
                                                                 , quantity
                                                                 , tx_id
                                                                 , string.Empty);

        // The loading state is saved before it is hidden for the dialog, and it is shown again at
        // the end only if it was on before.
        bool isLoading = LoadingManager.instance.isLoading;

        LoadingManager.instance.HideLoading();

        AsyncHandle itt = new AsyncHandle();

        itt.Reset();
        UIDialogSingleReward dialog = UIDialogSingleReward.Show(attachedItem);
        dialog.onClickOk = (UIDialogSingleReward dlg) =>
        {
            itt.finished = true;
        };
        yield return StartCoroutine(itt);

        // Items are applied only after the dialog is closed, so the profile does not change while
        // the reward is on screen.
        UserProfileManager.instance.UpdateItems(gmaResult.result.items);

        // Save changes.
        UserProfileManager.instance.Save();
        if (isLoading)
        {
            LoadingManager.instance.ShowLoading();
        }
    }

    /// <summary>
    /// Accepts the oldest pending Facebook app request. It reads the requests from the Graph API,
    /// keeps the well-formed ones and sorts them by creation time. It accepts the sender's invite
    /// on the server and deletes the request, then looks up the sender's game account and uploads
    /// it as the inviter. Each failure ends the flow with an empty id and a message.
    /// </summary>
    IEnumerator RunAcceptFacebookInvite(Action<string, string> resultHandle)
    {	
        Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite begin</color>"));
        Debugger.Log(string.Format("<color=magenta>Initialized = {0}, IsLoggedIn = {1}, AccessToken = {2}</color>", 
            FB.IsInitialized, FB.IsLoggedIn, AccessToken.CurrentAccessToken == null ? "null" : AccessToken.CurrentAccessToken.ToString()));
        // The Graph calls below need an initialized SDK, a login and a token, so without them the
        // flow stops early.
        if (!FB.IsInitialized || !FB.IsLoggedIn || AccessToken.CurrentAccessToken == null)
        {
            Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite end = Invalid Facebook Status</color>"));
            if (resultHandle != null)
            {
                resultHandle(string.Empty, "Invalid Facebook Status");
            }
            yield break;
        }

        // The app id is added only when one is set. For example, it becomes
        // "me/apprequests?app_id=" followed by FB.AppId, so only requests for this app are
        // returned.
        string query = "me/apprequests";
        if (!string.IsNullOrEmpty(FB.AppId))
        {
            query = string.Format("{0}?app_id={1}", query, FB.AppId);
        }
        Debugger.Log(string.Format("<color=magenta>Query = {0}</color>", query));
        
        Debugger.Log(string.Format("<color=magenta>Get requests begin</color>"));
        IGraphResult rqsResult = null;
        FB.API(query, HttpMethod.GET, ir =>
        {
            rqsResult = ir;
            OnFacebookResult(rqsResult);
        });
        // Waits frame by frame until the callback stores a result. There is no frame limit here,
        // unlike the login and invite waits.
        while (rqsResult == null)
        {
            yield return null;
        }
        Debugger.Log(string.Format("<color=magenta>Get requests end</color>"));

        if (rqsResult.Error != null ||
            rqsResult.ResultDictionary == null ||
            !rqsResult.ResultDictionary.ContainsKey("data"))
        {
            Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite end = {0}</color>", rqsResult.Error ?? "error is null"));
            if (resultHandle != null)
            {
                resultHandle(string.Empty, rqsResult.Error ?? "error is null");
            }
            yield break;
        }

        List<object> reqs = rqsResult.ResultDictionary["data"] as List<object>;
        if (reqs == null || reqs.Count == 0)
        {
            Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite end = No Requests</color>"));
            if (resultHandle != null)
            {
                resultHandle(string.Empty, "No Requests");
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=magenta>Parse result begin </color>"));

        List<Tuple<int, string, string, string, DateTime>> requests = new List<Tuple<int, string, string, string, DateTime>>();

        int index = 0;
        // Entries that are not dictionaries or lack "id", "created_time" or "from" are skipped. A
        // missing sender id or name, or a value that is not a string, throws and is caught, so
        // only that entry is dropped.
        for (int requestIndex = 0; requestIndex < reqs.Count; requestIndex++)
        {
            try
            {
                Dictionary<string, object> request = reqs[requestIndex] as Dictionary<string, object>;
                if (request == null)
                {
                    continue;
                }
                string itemRequestId = string.Empty;
                string itemFromId = string.Empty;
                string itemFromName = string.Empty;
                DateTime createdTime = DateTime.Now;
                if (!request.ContainsKey("id") || !request.ContainsKey("created_time"))
                {
                    continue;
                }
                itemRequestId = (string)request["id"];
                // When parsing fails, DateTime.TryParse sets the time to DateTime.MinValue. Such a
                // request sorts ahead of every dated one and is the one accepted.
                DateTime.TryParse((string)request["created_time"], out createdTime);
                if (!request.ContainsKey("from"))
                {
                    continue;
                }
                Dictionary<string, object> sender = request["from"] as Dictionary<string, object>;
                if (sender == null)
                {
                    continue;
                }
                itemFromId = (string)sender["id"];
                itemFromName = (string)sender["name"];

                // index counts only the entries kept. It gives the sort a tie-break that keeps the
                // Graph order for requests with equal times.
                Tuple<int, string, string, string, DateTime> req = new Tuple<int, string, string, string, DateTime>(index, itemRequestId, itemFromId, itemFromName, createdTime);
                requests.Add(req);
                index++;
            }
            catch
            {
                continue;
            }
        }

        // Sorts by time, oldest first, then by index. For example, two requests at the same time
        // with indexes 0 and 1 keep that order, so the first one listed is accepted.
        requests.Sort(delegate(Tuple<int, string, string, string, DateTime> o1, Tuple<int, string, string, string, DateTime> o2)
        {
            int c = o1.Item5.CompareTo(o2.Item5);
            if (c == 0)
            {
                return o1.Item1.CompareTo(o2.Item1);
            }
            return c;
        }
        );

        if (requests.Count == 0)
        {
            Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite end = No filtered requests</color>"));
            if (resultHandle != null)
            {
                resultHandle(string.Empty, "No filtered requests");
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=magenta>Parse result end </color>"));

        // Only the oldest request is handled on each call. The others stay pending for later
        // calls.
        string requestId = requests[0].Item2;
        string fromId = requests[0].Item3;
        string fromName = requests[0].Item4;

        Debugger.Log(string.Format("<color=magenta>Accept invite begin</color>"));
        FacebookAcceptFriendInvitationParameter fafioParam = new FacebookAcceptFriendInvitationParameter();
        fafioParam.senderId = fromId;
        // The recipient is the current Facebook user and the sender comes from the request's
        // "from" entry.
        fafioParam.recipientId = AccessToken.CurrentAccessToken.UserId;
        var fafioAsync = NetworkManager.instance.SendMessage<IFacebookAcceptFriendInvitationAPI, FacebookAcceptFriendInvitationParameter, FacebookAcceptFriendInvitationResult>(fafioParam, null, null, true, 0, false, (NetError ex) =>
        {
            // PlayerNotExist is let through, so a sender without a game account still has the
            // request deleted and the inviter lookup attempted.
            return ex.code != ErrorCode.PlayerNotExist;
        }
        );

        yield return StartCoroutine(fafioAsync);

        if (fafioAsync.hasError && fafioAsync.error.code != ErrorCode.PlayerNotExist)
        {
            Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite end = {0}</color>", fafioAsync.error.message));
            if (resultHandle != null)
            {
                resultHandle(string.Empty, fafioAsync.error.message);
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=magenta>Accept invite end</color>"));

        Debugger.Log(string.Format("<color=magenta>Delete request id begin</color>"));
        IGraphResult drRequest = null;
        // The request is deleted after the server accepts it, so the same invite is not accepted
        // again on a later call.
        FB.API(requestId, HttpMethod.DELETE, ir =>
        {
            drRequest = ir;
        });
        while (drRequest == null)
        {
            yield return null;
        }
        Debugger.Log(string.Format("<color=magenta>Delete request id end</color>"));

        if (drRequest.Error != null)
        {
            Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite end = {0}</color>", (drRequest.Error ?? "null")));
            if (resultHandle != null)
            {
                resultHandle(string.Empty, drRequest.Error);
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=magenta>GetInviterId begin</color>"));

        GetUserIdsWithFacebookIdsParameter guriwfParam = new GetUserIdsWithFacebookIdsParameter();
        guriwfParam.facebookIds.Add(fromId);
        var guriwfAsync = NetworkManager.instance.SendMessage<IGetUserIdsWithFacebookIdsAPI, GetUserIdsWithFacebookIdsParameter, GetUserIdsWithFacebookIdsResult>(guriwfParam, null, null, true, 0, false, (NetError ex) =>
        {
            return ex.code != ErrorCode.AccountNotFound;
        }
        );

        yield return StartCoroutine(guriwfAsync);

        // AccountNotFound means the sender has no game account. It gives an empty id with a null
        // error, which callers receive as "no inviter" rather than as a failure.
        if (guriwfAsync.hasError)
        {
            if (guriwfAsync.error.code != ErrorCode.AccountNotFound)
            {
                Debugger.Log(string.Format("<color=magenta>GetInviterId end = {0}</color>", guriwfAsync.error.message));
                if (resultHandle != null)
                {
                    resultHandle(string.Empty, guriwfAsync.error.message);
                }
            }
            else
            {
                Debugger.Log(string.Format("<color=magenta>GetInviterId invite end = Inviter Id Not found</color>"));
                if (resultHandle != null)
                {
                    resultHandle(string.Empty, null);
                }
            }
            yield break;
        }

        if (guriwfAsync.result.ids.Count <= 0)
        {
            if (resultHandle != null)
            {
                resultHandle(string.Empty, null);
            }
            yield break;
        }

        // Only the first pair's key is used as the inviter id, since exactly one Facebook id was
        // sent.
        string inviterId = guriwfAsync.result.ids[0].Key;
        Debugger.Log(string.Format("<color=magenta>GetInviterId invite end</color>"));

        Debugger.Log(string.Format("<color=magenta>UploadInviterId begin</color>"));

        UploadInvitorIdParameter uiiParam = new UploadInvitorIdParameter();
        uiiParam.inviterId = inviterId;
        var uiiAsync = NetworkManager.instance.SendMessage<IUploadInvitorIdAPI, UploadInvitorIdParameter, UploadInvitorIdResult>(uiiParam);

        yield return StartCoroutine(uiiAsync);

        if (uiiAsync.hasError)
        {
            Debugger.Log(string.Format("<color=magenta>UploadInviterId end = {0}</color>", uiiAsync.error.message));
            if (resultHandle != null)
            {
                resultHandle(string.Empty, uiiAsync.error.message);
            }
            yield break;
        }

        Debugger.Log(string.Format("<color=magenta>UploadInviterId invite end</color>"));

        // The handler receives the inviter id with a null error only after the upload succeeds.
        if (resultHandle != null)
        {
            resultHandle(inviterId, null);
        }
        Debugger.Log(string.Format("<color=magenta>AcceptFacebookInvite end</color>"));
    }

    /// <summary>
    /// Logging helper for Facebook results. It writes the error, the raw result, the cancel flag
    /// and whether the result dictionary is missing. Any exception thrown while reading them is
    /// caught and logged, so a bad result never breaks the calling callback.
    /// </summary>
    void OnFacebookResult(IResult result)
    {
        Debug.Log("LinkAccountManager::" + "OnResult");
        Debug.Log(string.Format("IResult {0}", result == null ? "null" : result.ToString()));
        try
        {
            if (result != null)
            {
                if (result.Error == null)
                {
                    Debug.Log(string.Format("Error is {0}", "null"));
                }
                else
                {
                    Debug.Log(string.Format("Error is {0}", result.Error));
                }
                if (result.RawResult == null)
                {
                    Debug.Log(string.Format("RawResult is {0}", "null"));
                }
                else
                {
                    Debug.Log(string.Format("RawResult is {0}", result.RawResult));
                }

                Debug.Log(string.Format("Cancelled is {0}", result.Cancelled));

                if (result.ResultDictionary == null)
                {
                    Debug.Log(string.Format("ResultDictionary is {0}", "null"));
                }
            }
        }
        catch(Exception ex)
        {
            Debugger.Log(ex.Message);
        }
    }

    /// <summary>
    /// Fetches each link reward still owed. PlayReal is checked when a PlayReal id is recorded and
    /// its reward flag is unset, and Facebook under the same two conditions. The loading overlay is
    /// shown throughout, and the finish callback runs at the end.
    /// </summary>
    IEnumerator RunGetMissedSocialRewards()
    {
        LoadingManager.instance.ShowLoading();
        // RunGetLinkPlayRealReward also checks NordadexAccountDobbleUtility.IsUnlocked and returns
        // at once when it is set, whatever the playreal flag says.
        if (!string.IsNullOrEmpty(LinkedAccountInfo.playrealId) && !LinkedSocialRewardInfo.playreal)
        {
            yield return StartCoroutine(RunGetLinkPlayRealReward());
        }
        if (!string.IsNullOrEmpty(LinkedAccountInfo.facebookId) && !LinkedSocialRewardInfo.facebook)
        {
            yield return StartCoroutine(RunGetLinkFacebookReward());
        }

        LoadingManager.instance.HideLoading();
        if (onGetSocialRewardFinish != null)
        {
            onGetSocialRewardFinish("finished");
        }
        yield break;
    }

    /// <summary>
    /// Decodes a PlayFab JSON response. An "error" key fills the out error and returns null. Code
    /// 200 with status "OK" returns the "data" table, or an empty table when there is none. Any
    /// other code or status returns null with no error set, and an empty or null response returns
    /// null at once.
    /// </summary>
    private Hashtable ParsePlayFabResponse(string response, out PlayFabError error)
    {
        error = null;
        if (string.IsNullOrEmpty(response)) return null;
        Hashtable data = null;
        try
        {
            Hashtable result = JSON.JsonDecode(response) as Hashtable;
            // A missing or non-integer "code" throws here, and the catch returns null with the
            // error left null. For example, the body {"status":"OK"} gives null and no error.
            int code = (int)result["code"];

            // The error branch runs before the status check, so a response holding both "error"
            // and status "OK" is still treated as an error.
            if (result.ContainsKey("error"))
            {
                error = new PlayFabError();
                error.HttpStatus = (string)result["status"];
                error.HttpCode = code;
                error.Error = (PlayFabErrorCode)((int)result["errorCode"]);
                error.ErrorMessage = (string)result["errorMessage"];
                return null;
            }
            // For example, code 200 with status "OK" and no "data" key gives an empty Hashtable,
            // while code 201 gives null.
            if (code == 200 && (string)result["status"] == "OK")
            {
                data = result.ContainsKey("data") ? (result["data"] as Hashtable) : new Hashtable();
            }
        }
        catch (Exception)
        {
            return null;
        }
        return data;
    }
}
