// A TutorialActions method a step calls by name, with its parameters.
public class TutorialActionInfo
{
    public string name;
    public string[] parameters;
}
