using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AiPVPGetBattleResultAPI : PlayFabAPI<AiPVPGetBattleResultParameter, AiPVPGetBattleResultResult>, IAiPVPGetBattleResultAPI
    {
        protected override void Run(AiPVPGetBattleResultParameter param, AsyncResult<AiPVPGetBattleResultParameter, AiPVPGetBattleResultResult, NetError> async)
        {
            CloudScript(async, "getAiPVPBattleResult", null, Read);
        }

        static void Read(JsonData data, AiPVPGetBattleResultResult result)
        {
            JsonData user = data["userData"];
            result.userData = new UserDataTemplate();
            result.userData.duelPoint = (int)user["duelPoint"];
            result.userData.experience = (int)user["experience"];
            result.userData.gold = (int)user["gold"];
            result.userData.pvpStar = (int)user["pvpStar"];
            result.boxStatus = BoxStatus(data["boxStatus"]);
            Records(data["attacks"], result.attackInfos);
            Records(data["defenses"], result.defenseInfos);
            result.battleBoxStatus = DataModelHelper.ToPVPBattleBoxStatusInfos(null, data["battleBoxes"]);
            result.battleBoxRecord = (int)data["battleBoxRecord"];
        }

        public static AiPVPArenaBoxStatusInfo BoxStatus(JsonData data)
        {
            AiPVPArenaBoxStatusInfo info = DataModelHelper.ToAiPVPArenaBoxStatusInfo(null, data);
            info.boxNum = (int)data["box_num"];
            info.cooldown = (bool)data["cooldown"];
            return info;
        }

        // A battle as the server recorded it: {time, modeId, themeId, battleType, attacker, defender, defenderAi, rewards}.
        static void Records(JsonData list, Dictionary<int, AiPVPBattleResultInfo> infos)
        {
            foreach (string key in list.Keys)
            {
                JsonData record = list[key];
                AiPVPBattleResultInfo info = new AiPVPBattleResultInfo();
                info.gameInfo = DataModelHelper.ToAiPVPGameInfo(null, record);
                info.attackerInfo = DataModelHelper.ToAiPVPPlayerInfo(null, record["attacker"]);
                info.defenderInfo = DataModelHelper.ToAiPVPPlayerInfo(null, record["defender"]);
                info.defenderAiInfo = DataModelHelper.ToAiBattleInfo(null, record["defenderAi"]);
                info.rewards = DataModelHelper.ToAiPVPBattleReward(null, record["rewards"]);
                infos[int.Parse(key)] = info;
            }
        }
    }
}
