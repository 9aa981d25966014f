// The friend screen (form "UISceneFriend").
public class UISceneFriends : UIBase
{
}
