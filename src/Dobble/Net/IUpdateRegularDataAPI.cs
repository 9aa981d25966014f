using System.Collections.Generic;

namespace Dobble.Net
{
    public class UpdateRegularDataParameter : NetParameter
    {
    }

    public class UpdateRegularDataResult : NetResult
    {
        public Dictionary<string, PVPBattleInfo> battleInfos;
        public Dictionary<string, PVPBattleInfo> battleRecords;
    }

    public interface IUpdateRegularDataAPI : INetGameAPI<UpdateRegularDataParameter, UpdateRegularDataResult, NetError>
    {
    }
}
