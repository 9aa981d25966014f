// The arena page: its layouts and dialogs.
public class UISceneTournament : UIBase
{
}
