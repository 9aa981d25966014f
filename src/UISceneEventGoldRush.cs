// The gold rush event screen (form "UISceneEventGoldRush").
public class UISceneEventGoldRush : UIBase
{
    public UILayoutArenaLoading uiLayoutGoldRushLoading;

    public void SetEventIsFinish(bool isFinish)
    {
    }

    public void InitGoldRush(GoldRushEventRoundTemplateInfo roundInfo, GoldRushEventRoundStatusInfo roundStatus, int roundCount)
    {
    }

    public void InitRemainTime(long remainSeconds)
    {
    }
}
