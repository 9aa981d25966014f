// The events hub (form "UISceneEvent").
public class UISceneEvent : UIBase
{
    public static bool isFromMainMenu;
}
