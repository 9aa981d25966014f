public class AiPVPPlayerGameInfo
{
    public float comboChoiceRate;
    public float dobbleAiPara;
    public int trickTriggerNum;

    public AiPVPPlayerGameInfo()
    {
    }

    public AiPVPPlayerGameInfo(AiCollectedInfo info)
    {
        comboChoiceRate = info.comboChoiceRate;
        dobbleAiPara = info.dobbleAiPara;
        trickTriggerNum = info.trickTriggerNum;
    }
}
