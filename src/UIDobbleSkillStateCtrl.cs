//drives the skill button's bars, texts and VFX from the skill's state, once a frame
public class UIDobbleSkillStateCtrl
{
    protected DobbleSkill skill;
    protected UIDobbleSkillInBattle uiSkill;

    public UIDobbleSkillStateCtrl()
    {
    }

    public void Init(DobbleSkill skill, UIDobbleSkillInBattle uiSkill)
    {
        this.skill = skill;
        this.uiSkill = uiSkill;
    }

    public virtual void Update()
    {
    }
}
