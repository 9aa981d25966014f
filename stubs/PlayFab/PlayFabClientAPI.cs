// Stands in for PlayFab's SDK client API: each call is answered at once by the in-process title stand-in
// (PlayFabServer, CloudScript) as the signed-in player; PlayFabWebAPI makes the same calls with another session ticket.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        static string s_sessionTicket;

        internal static void Call<T>(Func<T> op, Action<T> resultCallback, Action<PlayFabError> errorCallback, object customData) where T : PlayFabResultCommon
        {
            T result;
            try
            {
                result = op();
                PlayFabServer.Save();
            }
            catch (PlayFabException e)
            {
                PlayFabServer.Discard();
                PlayFabErrorCode code;
                if (!Enum.TryParse(e.code, out code))
                {
                    code = PlayFabErrorCode.Unknown;
                }
                if (errorCallback != null)
                {
                    errorCallback(new PlayFabError { HttpCode = 400, HttpStatus = "BadRequest", Error = code, ErrorMessage = e.Message });
                }
                return;
            }
            result.CustomData = customData;
            if (resultCallback != null)
            {
                resultCallback(result);
            }
        }

        static LoginResult Session(LoginResult result)
        {
            s_sessionTicket = result.SessionTicket;
            return result;
        }

        static PlayerRecord Me
        {
            get { return PlayFabServer.Player(s_sessionTicket); }
        }

        // Sign-in
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Session(Logins.Device(request)), resultCallback, errorCallback, customData);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Session(Logins.CustomID(request)), resultCallback, errorCallback, customData);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Session(Logins.Facebook(request)), resultCallback, errorCallback, customData);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Session(Logins.Password(p => p.Email == request.Email, request.Password)), resultCallback, errorCallback, customData);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Session(Logins.Password(p => p.Username == request.Username, request.Password)), resultCallback, errorCallback, customData);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Session(Logins.Register(request)), resultCallback, errorCallback, customData);
        }

        // Linked accounts
        public static void LinkCustomID(LinkCustomIDRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayerRecord me = Me; PlayFabServer.Claim(me, o => o.CustomId == request.CustomId, () => me.CustomId = request.CustomId); return new EmptyResult(); }, resultCallback, errorCallback, customData);
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Logins.UnlinkCustomID(Me, request), resultCallback, errorCallback, customData);
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Logins.UnlinkFacebook(Me), resultCallback, errorCallback, customData);
        }

        public static void AddGenericID(AddGenericIDRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Logins.AddGenericID(Me, request.GenericId), resultCallback, errorCallback, customData);
        }

        public static void RemoveGenericID(RemoveGenericIDRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => Logins.RemoveGenericID(Me, request.GenericId), resultCallback, errorCallback, customData);
        }

        public static void GetPlayFabIDsFromGenericIDs(GetPlayFabIDsFromGenericIDsRequest request, Action<GetPlayFabIDsFromGenericIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                PlayerRecord me = Me;
                var result = new GetPlayFabIDsFromGenericIDsResult();
                foreach (GenericServiceId id in request.GenericIDs)
                {
                    PlayerRecord p = PlayFabServer.State.Players.Values.FirstOrDefault(o => o.GenericIds.ContainsKey(id.ServiceName) && o.GenericIds[id.ServiceName] == id.UserId);
                    if (p != null)
                    {
                        result.Data[id.UserId] = p.PlayFabId;
                    }
                }
                return result;
            }, resultCallback, errorCallback, customData);
        }

        public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                PlayerRecord me = Me;
                var result = new GetPlayFabIDsFromFacebookIDsResult();
                foreach (PlayerRecord p in PlayFabServer.State.Players.Values.Where(o => o.FacebookId != null && request.FacebookIDs.Contains(o.FacebookId)))
                {
                    result.Data[p.FacebookId] = p.PlayFabId;
                }
                return result;
            }, resultCallback, errorCallback, customData);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayFabServer.SetDisplayName(Me, request.DisplayName); return new EmptyResult(); }, resultCallback, errorCallback, customData);
        }

        // Player data
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                var result = new GetUserDataResult();
                foreach (var pair in PlayFabServer.Records(Me.UserData))
                {
                    if (request.Keys == null || request.Keys.Contains(pair.Key))
                    {
                        result.Data[pair.Key] = pair.Value;
                    }
                }
                return result;
            }, resultCallback, errorCallback, customData);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                PlayerRecord me = Me;
                foreach (var pair in request.Data)
                {
                    if (pair.Value == null)
                    {
                        me.UserData.Remove(pair.Key);
                    }
                    else
                    {
                        me.UserData[pair.Key] = pair.Value;
                    }
                }
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback, customData);
        }

        public static void GetSharedGroupData(GetSharedGroupDataRequest request, Action<GetSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                PlayerRecord me = Me;
                Dictionary<string, string> group;
                if (!PlayFabServer.State.SharedGroups.TryGetValue(request.SharedGroupId, out group))
                {
                    throw PlayFabServer.Error("InvalidParams", "No shared group " + request.SharedGroupId);
                }
                var result = new GetSharedGroupDataResult();
                foreach (var pair in group)
                {
                    result.Data[pair.Key] = new SharedGroupDataRecord { Value = pair.Value };
                }
                return result;
            }, resultCallback, errorCallback, customData);
        }

        // Friends
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                PlayerRecord me = Me;
                PlayFabServer.Find(request.FriendPlayFabId);
                bool created = !me.Friends.Contains(request.FriendPlayFabId) && request.FriendPlayFabId != me.PlayFabId;
                if (created)
                {
                    me.Friends.Add(request.FriendPlayFabId);
                }
                return new AddFriendResult { Created = created };
            }, resultCallback, errorCallback, customData);
        }

        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { Me.Friends.Remove(request.FriendPlayFabId); return new RemoveFriendResult(); }, resultCallback, errorCallback, customData);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                var result = new GetFriendsListResult();
                foreach (string id in Me.Friends)
                {
                    PlayerRecord p = PlayFabServer.Find(id);
                    UserAccountInfo info = PlayFabServer.AccountInfo(p);
                    result.Friends.Add(new FriendInfo { FriendPlayFabId = id, Username = p.Username, TitleDisplayName = p.DisplayName, FacebookInfo = info.FacebookInfo });
                }
                return result;
            }, resultCallback, errorCallback, customData);
        }

        // Catalog, stores and inventory
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayerRecord me = Me; return new GetCatalogItemsResult { Catalog = PlayFabServer.Catalog() }; }, resultCallback, errorCallback, customData);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayerRecord me = Me; return new GetStoreItemsResult { Store = PlayFabServer.Store(request.StoreId) }; }, resultCallback, errorCallback, customData);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                PlayerRecord me = Me;
                if (string.IsNullOrEmpty(request.ItemId) || !PlayFabServer.Currencies.Contains(request.VirtualCurrency))
                {
                    throw PlayFabServer.Error("InvalidParams", "An item id and a virtual currency (SC, HC) are needed");
                }
                PlayFabServer.Charge(me, request.VirtualCurrency, request.Price);
                var result = new PurchaseItemResult();
                result.Items.Add(PlayFabServer.Instance(PlayFabServer.Grant(me, request.ItemId, 1)));
                PlayFabServer.GrantBundle(me, request.ItemId);
                return result;
            }, resultCallback, errorCallback, customData);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                PlayerRecord me = Me;
                return new GetUserInventoryResult { Inventory = me.Inventory.Select(PlayFabServer.Instance).ToList(), VirtualCurrency = new Dictionary<string, int>(me.VirtualCurrency) };
            }, resultCallback, errorCallback, customData);
        }

        // Store receipts: valid when they name a product of the catalog (a paid purchase of the billing stand-in).
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayFabServer.ValidateReceipt(Me, request.ReceiptJson, "google_productId"); return new ValidateGooglePlayPurchaseResult(); }, resultCallback, errorCallback, customData);
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayFabServer.ValidateReceipt(Me, request.ReceiptData, "apple_productId"); return new ValidateIOSReceiptResult(); }, resultCallback, errorCallback, customData);
        }

        // Server functions
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => CloudScript.Execute(Me, request), resultCallback, errorCallback, customData);
        }
    }
}
