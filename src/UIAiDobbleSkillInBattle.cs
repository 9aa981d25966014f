//the AI opponent's skill in the battle: the AIController taps it
public class UIAiDobbleSkillInBattle : UIDobbleSkillInBattle
{
    protected override bool IsAiSkill { get { return true; } }

    public void updateUiAiDobbleSkill(float progress)
    {
        ImgFillBlue.fillAmount = progress;
    }

    public void AiHideCooldownBar()
    {
        IsImgBlueBar = false;
    }

    public void AiResetChargeBar()
    {
        ImgFillBlue.fillAmount = 0;
    }
}
