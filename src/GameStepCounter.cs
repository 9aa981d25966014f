// The steps of a step-by-step battle: each good tap takes one; survivalStep is what the last tap gave back.
public class GameStepCounter
{
    public int leftStep;
    public int survivalStep;

    public GameStepCounter(int steps)
    {
        leftStep = steps;
    }

    public void UseStep(int bonusSteps)
    {
        survivalStep = bonusSteps;
        leftStep = leftStep - 1 + bonusSteps;
    }
}
