/*
 * Converts game request parameter objects into flat dictionaries of string keys and string values,
 * with structured values serialized to JSON text. Every ToParamData overload returns an empty
 * dictionary when its parameter is null. Otherwise it copies fields under fixed key names, turning
 * numbers and booleans into strings. Nested data goes through LitJson JsonData trees or
 * DataModelHelper and is then serialized. ToJsonArray is the shared step that turns any
 * collection, including a null or empty one, into a JSON array. Several overloads build it as a
 * value and serialize it in place.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl
{
    /// <summary>
    /// Holds no state: every member is static and each call builds and returns a new dictionary, so
    /// overloads can be called in any order.
    /// </summary>
    public static class ParameterHelper
    {
        /// <summary>
        /// Produces a single "syncData" entry whose JSON has up to three groups: VirtualCurrency,
        /// PlayerAttribute and Actives. A group appears only when at least one of its fields is
        /// set. For example, a parameter with only gold = 100 yields
        /// {"VirtualCurrency":{"SC":100}}.
        /// </summary>
        public static Dictionary<string, string> ToParamData(InitPlayerParameter param)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // With a null parameter the result has no "syncData" key at all, so callers reading
            // that key must allow for it being absent.
            if (null == param)
                return data;

            JsonData syncData = new JsonData();

            // Testing the fields before creating the group keeps unset values out of the JSON
            // entirely rather than sending them as nulls.
            if (param.energy != null || param.gold != null)
            {
                JsonData syncVirtualCurrency = new JsonData();
                syncData["VirtualCurrency"] = syncVirtualCurrency;

                if (param.gold != null)
                {
                    // The value is cast to long before the JsonData conversion, so it is stored as
                    // a JSON integer. Gold goes under "SC" and energy under "AP".
                    syncVirtualCurrency["SC"] = param.gold == null ? null : ((JsonData)((long)param.gold.Value));
                }

                if (param.energy != null)
                {
                    syncVirtualCurrency["AP"] = param.energy == null ? null : ((JsonData)((long)param.energy.Value));
                }
            }

            // An empty nickname counts as unset, just like null, and progresses must hold at least
            // one entry to open this group.
            if (!string.IsNullOrEmpty(param.nickname) || param.level != null ||
                param.experience != null || (param.progresses != null && param.progresses.Count > 0))
            {
                JsonData playerAttribute = new JsonData();
                syncData["PlayerAttribute"] = playerAttribute;

                if (!string.IsNullOrEmpty(param.nickname))
                {
                    playerAttribute["NickName"] = param.nickname;
                }

                if (param.level != null)
                {
                    playerAttribute["Level"] = param.level == null ? null : ((JsonData)((long)param.level.Value));
                }

                if (param.experience != null)
                {
                    playerAttribute["Experience"] = param.experience == null ? null : ((JsonData)((long)param.experience.Value));
                }

                if (param.progresses != null && param.progresses.Count > 0)
                {
                    // Serialization of the progress collection is delegated to DataModelHelper, so
                    // its JSON shape is defined there.
                    playerAttribute["PVEProgressInfo"] = DataModelHelper.ToJsonData(param.progresses);
                }
            }

            // Actives carries only the keys of these collections, and their values are dropped. A
            // non-null but empty collection still opens the group and sends an empty array,
            // because ToJsonArray turns an empty collection into [].
            if (param.dobbles != null || param.powers != null || param.symbols != null)
            {
                JsonData activeObj = new JsonData();
                syncData["Actives"] = activeObj;

                if (param.dobbles != null)
                {
                    List<string> dobbleIds = new List<string>();
                    // Ids come out in the enumeration order of the source keys. For example, keys
                    // "a" and "b" become "DobbleCharacters":["a","b"].
                    dobbleIds.AddRange(param.dobbles.Keys);
                    activeObj["DobbleCharacters"] = ToJsonArray(dobbleIds);
                }
                if (param.powers != null)
                {
                    List<string> powerIds = new List<string>();
                    powerIds.AddRange(param.powers.Keys);
                    activeObj["Powers"] = ToJsonArray(powerIds);
                }
                if (param.symbols != null)
                {
                    List<string> symbolIds = new List<string>();
                    symbolIds.AddRange(param.symbols.Keys);
                    activeObj["Symbols"] = ToJsonArray(symbolIds);
                }
            }

            // The whole tree is serialized into one string. Add cannot clash here, because the
            // dictionary is new and this is its only key.
            data.Add("syncData", syncData.ToJson());

            return data;
        }

        /// <summary>
        /// Builds the same syncData layout as the InitPlayerParameter overload, but sends no
        /// nickname and can add TutorialProgress inside PlayerAttribute.
        /// </summary>
        public static Dictionary<string, string> ToParamData( InitializePlayerParameter param ) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if(null == param)
                return data;

            var syncData = new JsonData();
            if( param.energy != null || param.gold != null ) {
                var syncVirtualCurrency = new JsonData();
                syncData[ "VirtualCurrency" ] = syncVirtualCurrency;
                if( param.gold != null ) {
                    syncVirtualCurrency[ "SC" ] = param.gold == null ? null : ( (JsonData)( (long)param.gold.Value ) );
                }

                if( param.energy != null ) {
                    syncVirtualCurrency[ "AP" ] = param.energy == null ? null : ( (JsonData)( (long)param.energy.Value ) );
                }
            }

            // Only level, experience or a non-empty progresses collection opens PlayerAttribute
            // here. A tutorialProgress on its own does not.
            if(param.level != null ||
                param.experience != null ||
                (param.progresses != null && param.progresses.Count > 0)) {
                JsonData playerAttribute = new JsonData();
                syncData[ "PlayerAttribute" ] = playerAttribute;

                if( param.level != null ) {
                    playerAttribute[ "Level" ] = param.level == null ? null : ( (JsonData)( (long)param.level.Value ) );
                }

                if( param.experience != null ) {
                    playerAttribute[ "Experience" ] = param.experience == null ? null : ( (JsonData)( (long)param.experience.Value ) );
                }

                if( param.progresses != null && param.progresses.Count > 0 ) {
                    playerAttribute[ "PVEProgressInfo" ] = DataModelHelper.ToJsonData( param.progresses );
                }

                // Reached only when one of the fields in the test above has already created
                // PlayerAttribute.
                if( param.tutorialProgress != null ) {
                    playerAttribute[ "TutorialProgress" ] = DataModelHelper.ToJsonData( param.tutorialProgress );
                }
            }

            if(param.dobbles != null || param.powers != null || param.symbols != null) {
                JsonData activeObj = new JsonData();
                syncData[ "Actives" ] = activeObj;
                if( param.dobbles != null ) {
                    List<string> dobbleIds = new List<string>();
                    dobbleIds.AddRange( param.dobbles.Keys );
                    activeObj[ "DobbleCharacters" ] = ToJsonArray( dobbleIds );
                }
                if( param.powers != null ) {
                    List<string> powerIds = new List<string>();
                    powerIds.AddRange( param.powers.Keys );
                    activeObj[ "Powers" ] = ToJsonArray( powerIds );
                }
                if( param.symbols != null ) {
                    List<string> symbolIds = new List<string>();
                    symbolIds.AddRange( param.symbols.Keys );
                    activeObj[ "Symbols" ] = ToJsonArray( symbolIds );
                }
            }

            data.Add( "syncData" , syncData.ToJson() );

            return data;
        }

        /// <summary>
        /// Sends the rival id and a game_type JSON object, plus score, battle type and the chosen
        /// dobbles and powers as string values.
        /// </summary>
        public static Dictionary<string, string> ToParamData( BeginPVPBattleParameter param) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if(null == param)
                return data;

            data[ "rival_id" ] = param.rivalId;
            JsonData gameTypeJsonData = new JsonData();
            // gameId is written under "battleId" and themeId under "ThemeId", both as long
            // integers. For example, gameId 2 and themeId 7 give {"battleId":2,"ThemeId":7}.
            gameTypeJsonData[ "battleId" ] = (long)param.gameId;
            gameTypeJsonData[ "ThemeId" ] = (long)param.themeId;
            data[ "game_type" ] = gameTypeJsonData.ToJson();
            // Both values are sent as whatever their ToString returns, so the receiver must parse
            // that text form.
            data[ "battle_type" ] = param.battleType.ToString( );
            data[ "score" ] = param.score.ToString( );
            // The lists go straight into ToJsonArray, so a null or empty list is sent as "[]"
            // rather than being left out.
            data[ "dobbles" ] = ToJsonArray( param.dobbles ).ToJson( );
            data[ "powers" ] = ToJsonArray( param.powers ).ToJson( );

            return data;
        }

        /// <summary>
        /// The battle id is sent under "battle_key". The other keys match those of the
        /// BeginPVPBattleParameter overload.
        /// </summary>
        public static Dictionary<string, string> ToParamData(EndPVPBattleParameter param) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if(null == param)
                return data;

            data.Add("battle_key", param.battleId.ToString());
            data.Add("battle_type", param.battleType.ToString());
            data.Add("score", param.score.ToString());

            data.Add("dobbles", ToJsonArray(param.dobbles).ToJson());
            data.Add("powers", ToJsonArray(param.powers).ToJson());

            return data;
        }

        public static Dictionary<string, string> ToParamData(GetMailAttachmentsParameter param) {
            Dictionary<string, string> data = new Dictionary<string, string>();

            if(null == param)
                return data;

            // The mail ids are sent as one JSON array string. A null or empty list becomes "[]".
            data[ "email_tokens" ] = ToJsonArray( param.mailIds ).ToJson();
            return data;
        }

        /// <summary>
        /// Builds the same syncData layout as InitializePlayerParameter, with one difference in
        /// when PlayerAttribute is created.
        /// </summary>
        public static Dictionary<string, string> ToParamData( SyncDataParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            var syncData = new JsonData();
            if( param.energy != null || param.gold != null ) {
                var syncVirtualCurrency = new JsonData();
                syncData[ "VirtualCurrency" ] = syncVirtualCurrency;
                if( param.gold != null ) {
                    syncVirtualCurrency[ "SC" ] = param.gold == null ? null : ( (JsonData)( (long)param.gold.Value ) );
                }

                if( param.energy != null ) {
                    syncVirtualCurrency[ "AP" ] = param.energy == null ? null : ( (JsonData)( (long)param.energy.Value ) );
                }
            }

            // Here tutorialProgress alone is enough to open PlayerAttribute, so a request carrying
            // only tutorial progress still sends it.
            if(param.level != null || param.tutorialProgress != null ||
                param.experience != null ||
                (param.progresses != null && param.progresses.Count > 0)) {
                JsonData playerAttribute = new JsonData();
                syncData[ "PlayerAttribute" ] = playerAttribute;

                if( param.level != null ) {
                    playerAttribute[ "Level" ] = param.level == null ? null : ( (JsonData)( (long)param.level.Value ) );
                }

                if( param.experience != null ) {
                    playerAttribute[ "Experience" ] = param.experience == null ? null : ( (JsonData)( (long)param.experience.Value ) );
                }

                if( param.progresses != null && param.progresses.Count > 0 ) {
                    playerAttribute[ "PVEProgressInfo" ] = DataModelHelper.ToJsonData( param.progresses );
                }

                if( param.tutorialProgress != null ) {
                    playerAttribute[ "TutorialProgress" ] = DataModelHelper.ToJsonData( param.tutorialProgress );
                }
            }

            if(param.dobbles != null || param.powers != null || param.symbols != null) {
                JsonData activeObj = new JsonData();
                syncData[ "Actives" ] = activeObj;
                if( param.dobbles != null ) {
                    List<string> dobbleIds = new List<string>();
                    dobbleIds.AddRange( param.dobbles.Keys );
                    activeObj[ "DobbleCharacters" ] = ToJsonArray( dobbleIds );
                }
                if( param.powers != null ) {
                    List<string> powerIds = new List<string>();
                    powerIds.AddRange( param.powers.Keys );
                    activeObj[ "Powers" ] = ToJsonArray( powerIds );
                }
                if( param.symbols != null ) {
                    List<string> symbolIds = new List<string>();
                    symbolIds.AddRange( param.symbols.Keys );
                    activeObj[ "Symbols" ] = ToJsonArray( symbolIds );
                }
            }

            // The indexer is used instead of Add. On this new dictionary the two behave the same.
            data[ "syncData" ] = syncData.ToJson();

            return data;
        }

        public static Dictionary<string, string> ToParamData( GetPVEChapterRewardsParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(param == null)
                return data;

            // The box id is sent under the "itemId" key.
            data[ "pveChapterId" ] = param.chapterId;
            data[ "itemId" ] = param.boxId;

            return data;
        }

        public static Dictionary<string, string> ToParamData( GetPVEMissionRewardsParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(param == null)
                return data;

            // The chapter and level ids are joined with an underscore. For example, chapterId "3"
            // and levelId 5 give "3_5".
            data["pveCompleteChapterId"] = string.Format("{0}_{1}" , param.chapterId , param.levelId);
            data[ "pveMissionId" ] = param.missionId;

            return data;
        }

        public static Dictionary<string, string> ToParamData(EndPVPBotBattleParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(param == null)
                return data;

            // The battle model is serialized by DataModelHelper into one JSON string under
            // "battleInfo".
            data[ "battleInfo" ] = DataModelHelper.ToJsonData( param.battle ).ToJson();

            return data;
        }

        public static Dictionary<string, string> ToParamData( OpenBoxParameter param) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if(null == param)
                return data;

            // Both ids are stringified. boxType is the fixed text "3" whatever the input, and the
            // OpenRewardBoxParameter overload sends the same three keys.
            data.Add( "itemId" , param.id.ToString() );
            data.Add( "itemInstanceId" , param.uid.ToString() );
            data.Add( "boxType" , "3" );

            return data;
        }

        public static Dictionary<string, string> ToParamData(OpenRewardBoxParameter param) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if(null == param)
                return data;

            data.Add( "itemId" , param.id.ToString() );
            data.Add( "itemInstanceId" , param.uid.ToString() );
            data.Add( "boxType" , "3" );

            return data;
        }

        /// <summary>
        /// Sends the day id and score only when present, and always sends a ranks array.
        /// </summary>
        public static Dictionary<string, string> ToParamData(RefreshDailySoloInfoParameter param) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if(null == param)
                return data;

            // A null or empty day id leaves "solo_group_id" out of the request.
            if(!string.IsNullOrEmpty(param.curDayID)) {
                data[ "solo_group_id" ] = param.curDayID.ToString( );
            }

            // Comparing score with null means it can be absent, and in that case no "score" key is
            // sent.
            if(param.score != null) {
                data[ "score" ] = param.score.ToString( );
            }
            
            // Each rank is shifted down by one before sending, so [1, 2, 5] becomes [0, 1, 4].
            // ranks must not be null, because the loop reads its Count.
            List<int> rankList = new List<int>();
            for(int i = 0;i < param.ranks.Count;i++) {
                rankList.Add( param.ranks[i] - 1 );
            }
            data[ "ranks" ] = ToJsonArray( rankList ).ToJson();

            return data;
        }

        public static Dictionary<string , string> ToParamData(DobbleLevelUpParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data.Add("dobbleId" , param.dobbleId);

            return data;
        }

        public static Dictionary<string , string> ToParamData(PowerLevelUpParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The power id is sent under the "dobbleId" key, the same key the
            // DobbleLevelUpParameter overload uses.
            data.Add("dobbleId" , param.powerId);

            return data;
        }

        public static Dictionary<string , string> ToParamData(ResetProfileParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The player id list becomes a JSON array string. A null or empty list becomes "[]".
            data["playerIds"] = ParameterHelper.ToJsonArray(param.playerIds).ToJson();

            return data;
        }

        public static Dictionary<string , string> ToParamData(GetSimplifiedPlayerInfoParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data["playerIds"] = ParameterHelper.ToJsonArray(param.playerIds).ToJson();
            
            // The key lists below are fixed, so every request asks for the same fields whatever
            // players are named: NickName, IconId and IconUrl as read-write keys, Experience as
            // read-only, and DuelPoint as a statistic.
            List<string> readwritekeys = new List<string>();
            readwritekeys.Add("NickName");
            readwritekeys.Add("IconId");
            readwritekeys.Add("IconUrl");
            data["readwritekeys"] = ParameterHelper.ToJsonArray(readwritekeys).ToJson();

            List<string> readonlykeys = new List<string>();
            readonlykeys.Add("Experience");
            data["readonlykeys"] = ParameterHelper.ToJsonArray(readonlykeys).ToJson();

            List<string> statisticskeys = new List<string>();
            statisticskeys.Add("DuelPoint");

            data["statisticskeys"] = ParameterHelper.ToJsonArray(statisticskeys).ToJson();

            return data;
        }

        public static Dictionary<string , string> ToParamData(GetLastBattleDobbleInfoParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data["playfabId"] = param.playfabId;

            return data;
        }

        public static Dictionary<string, string> ToParamData( SendUpdateEquipedParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            List<JsonData> dobbleList = new List<JsonData>();
            // Each (id, level) tuple becomes an object. For example, ("d1", 3) becomes
            // {"id":"d1","level":3}, and the resulting list is serialized as an array under
            // "dobbles".
            foreach(Tuple<string , int> dobbleData in param.equipedDobbleList) {
                JsonData jsonDobble = new JsonData();
                jsonDobble[ "id" ] = dobbleData.Item1;
                jsonDobble[ "level" ] = (long)dobbleData.Item2;
                dobbleList.Add( jsonDobble );
            }

            List<JsonData> powerList = new List<JsonData>();
            // Powers are encoded the same way as dobbles and sent under "powers".
            foreach(Tuple<string , int> powerData in param.equipedPowerList) {
                JsonData jsonPower = new JsonData();
                jsonPower[ "id" ] = powerData.Item1;
                jsonPower[ "level" ] = (long)powerData.Item2;
                powerList.Add( jsonPower );
            }

            data[ "dobbles" ] = ParameterHelper.ToJsonArray( dobbleList ).ToJson();
            data[ "powers" ] = ParameterHelper.ToJsonArray( powerList ).ToJson();

            return data;
        }

        /// <summary>
        /// Packs item changes into one JSON array string under "mailContent", pairing each id with
        /// the count at the same index.
        /// </summary>
        public static Dictionary<string, string> ToParamData( CheatParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            string mailContent = string.Empty;
            // With no ids, the literal "[]" is sent instead of serializing an empty JsonData.
            if(param.modifyItemIds.Count == 0) {
                mailContent = "[]";
            }
            else {
                JsonData modifyContent = new JsonData();
                for(int i = 0;i < param.modifyItemIds.Count;i++) {
                    string id = param.modifyItemIds[i];
                    // modifyItemCounts is read in step with modifyItemIds, so it needs at least as
                    // many entries. An index past its end throws. For example, ids ["a","b"] with
                    // counts [2,5] give [{"id":"a","count":2},{"id":"b","count":5}].
                    int count = param.modifyItemCounts[i];
                    JsonData jsonData = new JsonData();
                    jsonData["id"] = id;
                    jsonData["count"] = (long)count;
                    modifyContent.Add(jsonData);
                }
                mailContent = JsonMapper.ToJson(modifyContent);
            }
            data["mailContent"] = mailContent;

            return data;
        }

        public static Dictionary<string , string> ToParamData( PVPActiveMatchParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The defender id list is sent as a JSON array string under "battling_players".
            data [ "battling_players" ] =  ToJsonArray( param.deffenderIDList ).ToJson();

            return data;
        }

        public static Dictionary<string, string> ToParamData( AddFriendRequestParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data[ "TargetPlayFabId" ] = param.userId;

            return data;
        }

        public static Dictionary<string, string> ToParamData( ConfirmMakeFriendParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data[ "RequestPlayFabId" ] = param.userId;
            // bool.ToString yields "True" or "False", and lowering it gives the JSON-style
            // literals "true" and "false".
            data[ "Agree" ] = param.agree.ToString( ).ToLower( );

            return data;
        }

        public static Dictionary<string, string> ToParamData( GetRandomActivePlayersParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The requested count is sent as its decimal text.
            data[ "RecommendCount" ] = param.count.ToString();

            return data;
        }

        public static Dictionary<string, string> ToParamData( RemoveFriendParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data[ "TargetPlayFabId" ] = param.userId;

            return data;
        }

        public static Dictionary<string, string> ToParamData( SendGiftToFriendParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data[ "TargetPlayFabId" ] = param.userId;

            return data;
        }

        public static Dictionary<string , string> ToParamData(ReceiveGiftFromFriendParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The user id is sent as a plain string under "email_tokens". It is not wrapped in an
            // array the way GetMailAttachmentsParameter wraps its ids.
            data[ "email_tokens" ] = param.userId;

            return data;
        }

        public static Dictionary<string, string> ToParamData( GetSocialRewardParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // socialId is used as given here. The SocialFollowGetRewardParameter overload calls
            // ToString on it under the same "reward_type" key.
            data.Add("reward_type" , param.socialId);

            return data;
        }

        public static Dictionary<string , string> ToParamData(SetAiPVPDefenseSettingParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // Both id lists go through ToJsonArray, so null or empty lists are sent as "[]".
            data.Add("dobbles" , ToJsonArray(param.dobbleIds).ToJson());
            data.Add("powers" , ToJsonArray(param.powerIds).ToJson());

            return data;
        }

        public static Dictionary<string , string> ToParamData(AiPVPGetAiInfoParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data.Add("playfabId" , param.userId);

            return data;
        }

        /// <summary>
        /// Sends a full battle report. Each model is serialized into its own JSON string, so the
        /// receiver parses every field separately.
        /// </summary>
        public static Dictionary<string , string> ToParamData(AiPVPUploadBattleResultParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data["battle_type"] = param.battleType.ToString();
            // The attacker is sent as "player_*" and the defender as "opponent_*". Each goes
            // through DataModelHelper.ToJsonData, so the field layout is defined there.
            data["player_info"] = DataModelHelper.ToJsonData(param.attackerInfo).ToJson();
            data["player_game_info"] = DataModelHelper.ToJsonData(param.trackGameInfo).ToJson();
            data["opponent_info"] = DataModelHelper.ToJsonData(param.defenderInfo).ToJson();
            data["opponent_ai"] = DataModelHelper.ToJsonData(param.defenderAiInfo).ToJson();

            data["mode_id"] = param.modeId;
            data["theme_id"] = param.themeId;
            // The reduced duel points are sent as their ToString text.
            data["reduce_duel"] = param.reducedDuelPoint.ToString( );

            // Always the text "False", as bool.ToString yields it. Unlike isTutorial below, it is
            // not lower-cased.
            data["cool_down"] = false.ToString();

            //attacker獎勵
            data["playerReward"] = DataModelHelper.ToJsonData(param.playerReward).ToJson();
            //defender獎勵
            data["opponentReward"] = DataModelHelper.ToJsonData(param.opponentReward).ToJson();

            // Lower-cased to "true" or "false".
            data["isTutorial"] = param.isTutorial.ToString().ToLower();

            return data;
        }

        public static Dictionary<string, string> ToParamData( GetPvpVideoRewardParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The gold amount goes under "gold" and the experience under "experience", both as
            // text.
            data[ "gold" ] = param.goldnum.ToString();
            data[ "experience" ] = param.experience.ToString();

            return data;
        }

        public static Dictionary<string , string> ToParamData(GoldRushEventGetRoundRewardParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data[ "eventId" ] = param.eventId;
            // The round number is sent as text next to the event id. The task overload below adds
            // a "task" key in the same way.
            data[ "round" ] = param.round.ToString();

            return data;
        }

        public static Dictionary<string , string> ToParamData(GoldRushEventGetTaskRewardParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data[ "eventId" ] = param.eventId;
            data[ "round" ] = param.round.ToString();
            data[ "task" ] = param.task.ToString();

            return data;
        }

        public static Dictionary<string, string> ToParamData( GetPveVideoRewardParameter param ) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data.Add("gold" , param.gold.ToString());

            return data;
        }

        public static Dictionary<string, string> ToParamData( GetEnergyVideoRewardParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The energy amount is sent under the key "energe", together with the current energy,
            // both as text.
            data.Add( "energe" , param.energy.ToString() );
            data.Add( "currentEnergy" , param.currentEnergy.ToString() );

            return data;
        }

        public static Dictionary<string , string> ToParamData( GetGachaVideoRewardParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data.Add( "gold" , param.gold.ToString() );

            return data;
        }

        public static Dictionary<string , string> ToParamData(SocialFollowGetRewardParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data.Add( "reward_type" , param.socialId.ToString() );

            return data;
        }

        /// <summary>
        /// Sends the target id and a JSON object of messages keyed by language, plus extra data
        /// when there is any.
        /// </summary>
        public static Dictionary<string , string> ToParamData(PushNotificationParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data.Add( "playfabId" , param.targetId );

            JsonData messageJson = new JsonData( );
            // Each pair becomes one property of the content object. For example, ("en", "Hi")
            // gives {"en":"Hi"}.
            foreach(KeyValuePair<string , string> message in param.language2Message) {
                messageJson[ message.Key ] = message.Value;
            }
            string messageData = JsonMapper.ToJson( messageJson );
            data.Add("content" , messageData);
            // Null or empty extra data leaves the "addtionalData" key out rather than sending an
            // empty value.
            if(!string.IsNullOrEmpty(param.addtionalData)) {
                data.Add("addtionalData" , param.addtionalData);
            }
            
            return data;
        }

        public static Dictionary<string , string> ToParamData(UpdateNotificationStatusParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            data.Add( "playfabId" , param.targetId );

            return data;
        }

        public static Dictionary<string , string> ToParamData(FacebookAcceptFriendInvitationParameter param)
        {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            // The sender id goes under "sender" and the recipient id under "facebookId".
            data.Add("sender" , param.senderId);
            data.Add("facebookId" , param.recipientId);

            return data;
        }

        /// <summary>
        /// Sends the reward items as an id/count array, together with the mission id and a
        /// lower-cased progress flag.
        /// </summary>
        public static Dictionary<string , string> ToParamData(GetDailyMissionRewardParameter param) {
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(null == param)
                return data;

            List<JsonData> playerReward = new List<JsonData>();
            // Each ItemInfo becomes {"id":…,"count":…}, with count cast to long. rewardItems must
            // not be null, because foreach enumerates it.
            foreach(ItemInfo reward in param.rewardItems) {
                JsonData jsonObj = new JsonData();
                jsonObj[ "id" ] = reward.id;
                jsonObj[ "count" ] = (long)reward.count;
                playerReward.Add(jsonObj);
            }
            data[ "playerReward" ] = ParameterHelper.ToJsonArray( playerReward ).ToJson( );
            // The mission id is sent under the "reward_type" key.
            data[ "reward_type" ] = param.MissionID;
            data[ "progressReward" ] = param.isProgressReward.ToString().ToLower();

            return data;
        }

        /// <summary>
        /// Encodes reward items the same way as the GetDailyMissionRewardParameter overload, and
        /// adds the lower-cased tutorial flag.
        /// </summary>
        public static Dictionary<string , string> ToParamData(GetKeyBoxRewardParameter param)
        {
            
            Dictionary<string , string> data = new Dictionary<string , string>();
            if(param == null)
                return data;

            List<JsonData> playerReward = new List<JsonData>();
            foreach(ItemInfo reward in param.rewardItems) {
                JsonData jsonObj = new JsonData();
                jsonObj[ "id" ] = reward.id;
                jsonObj[ "count" ] = (long)reward.count;
                playerReward.Add(jsonObj);
            }
            data[ "playerReward" ] = ParameterHelper.ToJsonArray( playerReward ).ToJson( );

            data["isTutorial"] = param.isTutorial.ToString().ToLower();

            return data;
        }

        /// <summary>
        /// 將clientRequest的string陣列 , 轉換成需要送到cloudScript裡的Json string格式
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static JsonData ToJsonArray(System.Collections.ICollection collection) {
            // The returned value is always a JSON array, so callers can call ToJson on it directly
            // and get at least "[]".
            JsonData json = null;
            if( collection == null || collection.Count == 0 ) {
                // Parsing "[]" gives a JsonData already typed as an array. A bare new JsonData
                // with nothing added has no JSON type yet, so this is how the empty case still
                // serializes as an array.
                json = JsonMapper.ToObject( "[]" );
            }
            else {
                json = new JsonData( );
                foreach(var id in collection) {
                    // The first Add turns the empty JsonData into an array. Elements keep the
                    // collection's enumeration order, and JsonData elements are nested as they
                    // are.
                    json.Add( id );
                }
            }
            return json;
        }
    }
}
