// Whether the player's taps reach the battle now.
public class GlobleStateController : MonoSingleton<GlobleStateController>
{
    public enum GameStates
    {
        ENABLE_INPUT,
        DISABLE_INPUT,
    }

    public GameStates currentState = GameStates.ENABLE_INPUT;
}
