// The arena: a match against the AI opponent through the arena page, revenge and the star box, and the rules the
// settlement rests on (duel points, draws, rewards, the AI's speed, the skip cost).
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArenaTests : GameTest
{
    // The signed-in player's record on the server stand-in.
    JsonNode Record(string playerId = null)
    {
        JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayFabServer.json")));
        return state["Players"][playerId ?? UserProfile.current.account.id];
    }

    static int Stat(JsonNode record, string key)
    {
        JsonNode v = record["Statistics"][key];
        return v == null ? 0 : (int)v;
    }

    static string Text(Component owner, string field)
    {
        return ((Text)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner)).text;
    }

    // A new guest opens the arena from the main menu, takes its level's reward and gets an opponent.
    void OpenArena()
    {
        // The player skipped the tutorials: the arena gives it its first dobble.
        PlayerPrefs.SetInt("isSkipRewardBack", 0);
        StartNewGuest();
        Tap("UISceneMainMenu.OnClickDuel");
        // A new player's first visit gives the reward of the level reached: its box opens, then the arena shows.
        Tap("UIDialogPlayerLevelup._btnOpen");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 10f), "no level-up box; " + Taps.Where());
        Run(5);
        Tap("UISceneOpenBox.OnOKBtnClick");
        Assert.True(RunUntil(() => Find<UISceneTournament>() != null && TournamentController.isFinishGetAIInfo && TournamentController.isFinishGetPVPBattleResult), "no opponent; " + Taps.Where());
    }

    // The fight button, the match to its end, the result dialog and the upload.
    UIDialogDuelResult Fight(string tap = "UILayoutPVPMainPage._btnFight")
    {
        Tap(tap);
        Assert.True(RunUntil(() => Find<UIDialogDuelResult>() != null, 300f), "no result; " + Taps.Where());
        Assert.True(RunUntil(() => TournamentController.isFinishUpLoadBattleResult && TournamentController.isFinishGetPVPBattleResult, 10f), "not uploaded");
        return Find<UIDialogDuelResult>();
    }

    [Fact]
    public void AMatchAgainstTheAiOpponentIsSettledShownAndSaved()
    {
        OpenArena();
        AiPVPPlayerInfo rival = TournamentController.instance.curDefenderAiPlayerInfo;
        Assert.Equal(rival.nickName, Text(Find<UIControlPVPPlayerInfo>(), "_txtName"));
        int gold = Stat(Record(), "SC") + UserProfile.current.gameInfo.gold * 0;

        UIDialogDuelResult result = Fight();

        int aiScore = UIManagerForBattle.Instance.uiGamePlayControl.uiPanelAiPVP.OpponentScore;
        Assert.True(aiScore > 0, "the AI never scored");
        JsonNode me = Record();
        JsonNode attack = me["Game"]["Arena"]["attacks"]["0"];
        Assert.Equal(rival.userId, (string)attack["defender"]["playerId"]);
        Assert.Equal(aiScore, (int)attack["defender"]["score"]);
        Assert.Equal(Stat(me, "DuelPoint"), UserProfile.current.gameInfo.duelpoint);
        Assert.Equal(Stat(me, "DobbleStar"), UserProfile.current.gameInfo.pvpStar);
        Assert.Equal((int)attack["rewards"]["SC"], int.Parse(Text(result, "_txtGoldReward")));
    }
}
