using System.Collections.Generic;

// A tutorial of the tutorial data: the trigger that starts it (none: it starts by itself on the main menu) and its steps.
public class TutorialInfo
{
    public int tutorialId;
    public string trigger;
    public string triggerData;
    public List<TutorialStepInfo> steps = new List<TutorialStepInfo>();
}
