namespace Lorvelin.PlayReal.UI
{
    // The WelviNor (PlayReal) account's sign-up form, shown over the game's screens.
    public class PlayRealSignUpUI : UIBase
    {
    }
}
