namespace Lorvelin.PlayReal.UI
{
    // The WelviNor (PlayReal) account's sign-up confirmation form, shown over the game's screens.
    public class PlayRealSignUpConfirmUI : UIBase
    {
    }
}
