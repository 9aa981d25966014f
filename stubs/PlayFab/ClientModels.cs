// Stands in for PlayFab's SDK client models: the requests and results of the client calls used.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class PlayFabResultCommon
    {
        public object CustomData;
    }

    public class EmptyResult : PlayFabResultCommon
    {
    }

    // Sign-in
    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool CreateAccount;
    }

    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool CreateAccount;
    }

    public class LoginWithFacebookRequest
    {
        public string AccessToken;
        public bool CreateAccount;
    }

    public class LoginWithEmailAddressRequest
    {
        public string Email;
        public string Password;
    }

    public class LoginWithPlayFabRequest
    {
        public string Username;
        public string Password;
    }

    public class RegisterPlayFabUserRequest
    {
        public string Username;
        public string Password;
        public string Email;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public Dictionary<string, string> TitleData;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public string Username;
        public string Email;
        public string DisplayName;
        public string CustomId;
        public string AndroidDeviceId;
        public string AndroidDevice;
        public UserFacebookInfo FacebookInfo;
    }

    public class UserFacebookInfo
    {
        public string FacebookId;
        public string FullName;
    }

    // Linked accounts
    public class LinkCustomIDRequest
    {
        public string CustomId;
    }

    public class UnlinkCustomIDRequest
    {
        public string CustomId;
    }

    public class UnlinkFacebookAccountRequest
    {
    }

    public class GenericServiceId
    {
        public string ServiceName;
        public string UserId;
    }

    public class AddGenericIDRequest
    {
        public GenericServiceId GenericId;
    }

    public class RemoveGenericIDRequest
    {
        public GenericServiceId GenericId;
    }

    public class GetPlayFabIDsFromGenericIDsRequest
    {
        public List<GenericServiceId> GenericIDs;
    }

    public class GetPlayFabIDsFromGenericIDsResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data = new Dictionary<string, string>();
    }

    public class GetPlayFabIDsFromFacebookIDsRequest
    {
        public List<string> FacebookIDs;
    }

    public class GetPlayFabIDsFromFacebookIDsResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data = new Dictionary<string, string>();
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    // Player data
    public class UserDataRecord
    {
        public string Value;
    }

    public class GetUserDataRequest
    {
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public class SharedGroupDataRecord
    {
        public string Value;
    }

    public class GetSharedGroupDataRequest
    {
        public string SharedGroupId;
        public bool GetMembers;
    }

    public class GetSharedGroupDataResult : PlayFabResultCommon
    {
        public Dictionary<string, SharedGroupDataRecord> Data = new Dictionary<string, SharedGroupDataRecord>();
        public List<string> Members = new List<string>();
    }

    // Friends
    public class AddFriendRequest
    {
        public string FriendPlayFabId;
    }

    public class AddFriendResult : PlayFabResultCommon
    {
        public bool Created;
    }

    public class RemoveFriendRequest
    {
        public string FriendPlayFabId;
    }

    public class RemoveFriendResult : PlayFabResultCommon
    {
    }

    public class GetFriendsListRequest
    {
    }

    public class GetFriendsListResult : PlayFabResultCommon
    {
        public List<FriendInfo> Friends = new List<FriendInfo>();
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string Username;
        public string TitleDisplayName;
        public UserFacebookInfo FacebookInfo;
    }

    // Catalog, stores and inventory
    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems = new List<string>();
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices = new Dictionary<string, uint>();
        public CatalogItemBundleInfo Bundle;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices = new Dictionary<string, uint>();
    }

    public class ItemInstance
    {
        public string ItemInstanceId;
        public string ItemId;
        public string ItemClass;
        public int? RemainingUses;
    }

    public class GetCatalogItemsRequest
    {
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog = new List<CatalogItem>();
    }

    public class GetStoreItemsRequest
    {
        public string StoreId;
    }

    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public List<StoreItem> Store = new List<StoreItem>();
    }

    public class PurchaseItemRequest
    {
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
        public string StoreId;
    }

    public class PurchaseItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items = new List<ItemInstance>();
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
    }

    // Store receipts
    public class ValidateGooglePlayPurchaseRequest
    {
        public string ReceiptJson;
        public string Signature;
        public uint? PurchasePrice;
        public string CurrencyCode;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    public class ValidateIOSReceiptRequest
    {
        public string ReceiptData;
        public int PurchasePrice;
        public string CurrencyCode;
    }

    public class ValidateIOSReceiptResult : PlayFabResultCommon
    {
    }

    // Server functions
    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
        public ScriptExecutionError Error;
        public int Revision;
    }
}
