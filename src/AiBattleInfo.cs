// The AI opponent's play parameters: the speed AIController derives and the habits recorded from the opponent's play.
public class AiBattleInfo
{
    public float time_alpha;
    public float time_cover;
    public float sigma_para;
    public float dobbleAIPara;
    public float dobble_skill_wait_time;
    public float max_time;
    public float min_time;
    public float avgComboChoiceRate;
}
