using System.Collections.Generic;

namespace Dobble.Net
{
    // The arena's battle-box slots: unlock one, speed one up, or open one (paying gems when its time is not up).
    public class BattleBoxParameter : NetParameter
    {
        public int slot;
        public int gem;
        public float accelerateTime;
    }

    public class BattleBoxResult : NetResult
    {
        public Dictionary<int, ArenaBoxEarnBoxStatusInfo> battleBoxStatus;
        public MailInfo mail;
        public int gem;
    }

    public interface IOpenBattleBoxAPI : INetGameAPI<BattleBoxParameter, BattleBoxResult, NetError>
    {
    }

    public interface IAccelerateBattleBoxAPI : INetGameAPI<BattleBoxParameter, BattleBoxResult, NetError>
    {
    }

    public interface IGetBattleBoxRewardAPI : INetGameAPI<BattleBoxParameter, BattleBoxResult, NetError>
    {
    }
}
