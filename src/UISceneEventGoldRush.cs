// The gold rush event screen (form "UISceneEventGoldRush").
public class UISceneEventGoldRush : UIBase
{
}
