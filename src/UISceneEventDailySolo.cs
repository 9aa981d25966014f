// The daily solo event screen (form "UISceneEventDailySolo").
public class UISceneEventDailySolo : UIBase
{
    public static bool isFromMainMenu;
}
