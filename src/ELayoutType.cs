// The battle screen's layouts, in the order of UIManagerForBattle.panelList.
public enum ELayoutType
{
    Story = 0,
    Duel,
    EventDailySolo,
}
