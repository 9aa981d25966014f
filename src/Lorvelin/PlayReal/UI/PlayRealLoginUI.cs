namespace Lorvelin.PlayReal.UI
{
    // The WelviNor (PlayReal) account's sign-in form, shown over the game's screens.
    public class PlayRealLoginUI : UIBase
    {
    }
}
