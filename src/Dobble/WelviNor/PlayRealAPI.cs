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

        public static void GetUserByUserIdN(GetUserByUserIdParameter param, NetResultCallback<GetUserResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            int id;
            WelviNorUser found = int.TryParse(param.userId, out id) ? WelviNorService.ById(id) : null;
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            GetUserResult result = new GetUserResult();
            result.user = new User { userid = found.id.ToString(), username = found.name };
            onResult(result);
        }

        public static void GetUserInfoN(GetUserInfoParameter param, NetResultCallback<GetUserInfoResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByToken(param.accessToken);
            if (found == null)
            {
                onError(NotFound());
                return;
            }
            GetUserInfoResult result = new GetUserInfoResult();
            result.userId = found.id;
            result.userName = found.name;
            result.partnerIds = new List<string>(found.partnerUserIds.Keys);
            onResult(result);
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
            WelviNorUser holder = WelviNorService.ByPartnerUserId(param.partnerId, param.partnerUserId);
            string linked;
            if ((holder != null && holder != found) || (found.partnerUserIds.TryGetValue(param.partnerId, out linked) && linked != param.partnerUserId))
            {
                onError(new NetError("PartnerLinkConflict", "The partner account is linked to another user", "Error", 409, ErrorCode.PlayRealPartnerLinkConflict));
                return;
            }
            found.partnerUserIds[param.partnerId] = param.partnerUserId;
            onResult(new LinkPartnerUserIdResult());
        }

        public static void UnlinkPartnerUserIdN(UnlinkPartnerUserIdParameter param, NetResultCallback<UnlinkPartnerUserIdResult> onResult, NetworkErrorCallback<NetError> onError)
        {
            WelviNorUser found = WelviNorService.ByToken(param.accessToken);
            string linked;
            if (found == null || !found.partnerUserIds.TryGetValue(param.partnerId, out linked) || linked != param.partnerUserId)
            {
                onError(NotFound());
                return;
            }
            found.partnerUserIds.Remove(param.partnerId);
            onResult(new UnlinkPartnerUserIdResult());
        }

        private static NetError NotFound()
        {
            return new NetError("NotFound", "No such WelviNor user", "Error", 404, ErrorCode.PlayRealNotFound);
        }
    }
}
