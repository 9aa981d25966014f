using System.Collections.Generic;
using PlayFab.ClientModels;

namespace Dobble.Net
{
    public class GetStoreItemsParameter : NetParameter
    {
        public string StoreId = string.Empty;
    }

    public class GetStoreItemsResults : NetResult
    {
        public List<StoreItem> Store = new List<StoreItem>();
    }

    public interface IGetStoreItemsAPI : INetGameAPI<GetStoreItemsParameter, GetStoreItemsResults, NetError>
    {
    }
}
