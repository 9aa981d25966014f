// Leads the player through the tutorials. No tutorial is running unless one has been started.
public class TutorialManager : MonoSingleton<TutorialManager>
{
    private bool _isInTutorial;

    public bool IsInTutorial
    {
        get { return _isInTutorial; }
    }
}
