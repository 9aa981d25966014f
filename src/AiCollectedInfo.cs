// What the player's own play shows during an arena match; uploaded so that the player's future AI plays alike.
public class AiCollectedInfo
{
    public int matchedTimes1;
    public int matchedTimes2;
    public int matchedTimes3;
    public int matchedTimesTotal;
    public int comboChoiceTimes;
    public int matchWrongTimes;
    public int trickTriggerNum;
    public int dobbleAIUseTimes;
    public float sumMatchingTime1;
    public float sumMatchingTime2;
    public float sumMatchingTime3;
    public float sumClassicMatchingTime;
    public float dobbleAIUseSymbolSituation;

    public float comboChoiceRate;
    public float dobbleAiPara;

    public void Reset()
    {
        matchedTimes1 = matchedTimes2 = matchedTimes3 = matchedTimesTotal = 0;
        comboChoiceTimes = matchWrongTimes = trickTriggerNum = dobbleAIUseTimes = 0;
        sumMatchingTime1 = sumMatchingTime2 = sumMatchingTime3 = sumClassicMatchingTime = 0f;
        dobbleAIUseSymbolSituation = 0f;
        comboChoiceRate = dobbleAiPara = 0f;
    }

    // A combo choice is possible only when two or more symbols matched.
    public void CalculateFinalCollectInfo()
    {
        int choices = matchedTimes2 + matchedTimes3;
        comboChoiceRate = choices == 0 ? 0f : (float)comboChoiceTimes / choices;
        dobbleAiPara = dobbleAIUseTimes == 0 ? 0f : dobbleAIUseSymbolSituation / dobbleAIUseTimes;
    }
}
