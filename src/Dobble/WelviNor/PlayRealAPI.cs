using System;
using System.Collections.Generic;
using Dobble.Net;
using WelviNor.Service;

namespace Dobble.WelviNor
{
    // The WelviNor (PlayReal) account service's calls, answered by the service.
    public class PlayRealAPI
    {
        // The game's own access to the service.
        public static void ConnectN(ConnectParameter param, NetResultCallback<ConnectResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            ConnectResult result = new ConnectResult();
            result.accessToken = Guid.NewGuid().ToString("N");
            result.expiresIn = 3600;
            onResult(result);
        }

        // Signs a user in with the account's name and password.
        public static void LoginN(LoginParameter param, NetResultCallback<LoginResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByName(param.userName);
            if (found == null || (found.password != null && found.password != param.password))
            {
                onError(NotFound());
                return;
            }
            found = WelviNorService.SignIn(found.name);
            LoginResult result = new LoginResult();
            result.accessToken = found.token;
            result.refreshToken = found.token;
            result.expiresIn = 3600;
            result.tokenType = "bearer";
            onResult(result);
        }

        public static void RefreshAccessTokenN(RefreshAccessTokenParameter param, NetResultCallback<RefreshAccessTokenResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByToken(param.refreshToken);
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            RefreshAccessTokenResult result = new RefreshAccessTokenResult();
            result.accessToken = found.token;
            result.refreshToken = found.token;
            result.expiresIn = 3600;
            onResult(result);
        }

        public static void GetUserByUserEmailN(GetUserByUserEmailParameter param, NetResultCallback<GetUserResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            AnswerUser(WelviNorService.ByEmail(param.email), onResult, onError);
        }

        public static void GetUserByUsernameN(GetUserByUserNameParameter param, NetResultCallback<GetUserResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            AnswerUser(WelviNorService.ByName(param.userName), onResult, onError);
        }

        public static void GetUserByParterUserIdN(GetUserByParterUserIdParameter param, NetResultCallback<GetUserByParterUserIdResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByPartnerUserId(param.partnerId, param.partnerUserId);
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            GetUserByParterUserIdResult result = new GetUserByParterUserIdResult();
            result.user = ToUser(found);
            onResult(result);
        }

        public static void GetUserInfoByUserIdN(GetUserInfoByUserIdParameter param, NetResultCallback<GetUserInfoResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            int id;
            AnswerUserInfo(int.TryParse(param.userId, out id) ? WelviNorService.ById(id) : null, onResult, onError);
        }

        public static void GetFriendsN(GetFriendsParameter param, NetResultCallback<GetFriendsResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByToken(param.accessToken);
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            GetFriendsResult result = new GetFriendsResult();
            result.friends = WelviNorService.Friends(found).ConvertAll(ToUser);
            onResult(result);
        }

        public static void GetUserByUserIdN(GetUserByUserIdParameter param, NetResultCallback<GetUserResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            int id;
            AnswerUser(int.TryParse(param.userId, out id) ? WelviNorService.ById(id) : null, onResult, onError);
        }

        public static void GetUserInfoN(GetUserInfoParameter param, NetResultCallback<GetUserInfoResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            AnswerUserInfo(WelviNorService.ByToken(param.accessToken), onResult, onError);
        }

        // Links a partner's account (a game's player id) to the signed-in user; a partner account holds one user.
        public static void LinkPartnerUserIdN(LinkPartnerUserIdParameter param, NetResultCallback<LinkPartnerUserIdResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByToken(param.accessToken);
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            if (!WelviNorService.LinkPartner(found, param.partnerId, param.partnerUserId))
            {
                onError(new NetError("PartnerLinkConflict", "The partner account is linked to another user", "Error", 409, ErrorCode.PlayRealPartnerLinkConflict));
                return;
            }
            onResult(new LinkPartnerUserIdResult());
        }

        public static void UnlinkPartnerUserIdN(UnlinkPartnerUserIdParameter param, NetResultCallback<UnlinkPartnerUserIdResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByToken(param.accessToken);
            if (found == null || !WelviNorService.UnlinkPartner(found, param.partnerId, param.partnerUserId))
            {
                onError(NotFound());
                return;
            }
            onResult(new UnlinkPartnerUserIdResult());
        }

        private static User ToUser(WelviNorUser found)
        {
            return new User { userid = found.id.ToString(), username = found.name };
        }

        private static void AnswerUser(WelviNorUser found, NetResultCallback<GetUserResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            GetUserResult result = new GetUserResult();
            result.user = ToUser(found);
            onResult(result);
        }

        private static void AnswerUserInfo(WelviNorUser found, NetResultCallback<GetUserInfoResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            GetUserInfoResult result = new GetUserInfoResult();
            result.userId = found.id;
            result.userName = found.name;
            result.partnerIds = new List<string>(found.partnerUserIds.Values);
            onResult(result);
        }

        private static NetError NotFound()
        {
            return new NetError("NotFound", "No such WelviNor user", "Error", 404, ErrorCode.PlayRealNotFound);
        }
    }
}
