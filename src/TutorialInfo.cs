// A tutorial of the tutorial data.
public class TutorialInfo
{
    public int tutorialId;
}
