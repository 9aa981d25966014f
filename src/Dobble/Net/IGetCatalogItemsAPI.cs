using System.Collections.Generic;
using PlayFab.ClientModels;

namespace Dobble.Net
{
    public class GetCatalogItemsParameter : NetParameter
    {
    }

    public class GetCatalogItemsResults : NetResult
    {
        public List<CatalogItem> Catalog = new List<CatalogItem>();
    }

    public interface IGetCatalogItemsAPI : INetGameAPI<GetCatalogItemsParameter, GetCatalogItemsResults, NetError>
    {
    }
}
