using System.Collections.Generic;

// A tutorial step: the TutorialActions it calls, then what it waits for before the next step: a trigger (with its
// data), a TutorialConditions flag or method, or nothing.
public class TutorialStepInfo
{
    public List<TutorialActionInfo> actions = new List<TutorialActionInfo>();
    public string trigger;
    public string triggerData;
    public string condition;
}
