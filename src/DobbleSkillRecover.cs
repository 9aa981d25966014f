/// <summary>
/// Casts a recover skill. It takes one cast off castNumberCounter before the base cast, clears hint
/// effects, starts timing and fires the buff. It reports that it generates symbols and always
/// agrees to AI PVP info collection.
/// </summary>
public class DobbleSkillRecover : DobbleSkill
{
    DobbleSkillBuffParasRecover _buffParas;

    public DobbleSkillRecover()
    { }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasRecover;
        dobbleSkillBuff.SetBuffParas(buffParas);
    }

    protected override void CastSkill()
    {
        castNumberCounter--;
        base.CastSkill();

        BattleManager.Instance.cardController.DestroyHintVFX();
        BattleManager.Instance.cardController.isBeginTiming = true;

        dobbleSkillBuff.CastBuff();
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }

    public override bool CollectAiPVPInfo()
    {
        return true;
    }

    public override void ToggleCurrentSkills(bool para, DobbleSkillBuffParas _buffParas = null)
    {
        // Only switching skills on is forwarded; a false toggle is ignored.
        if (para)
        {
            base.ToggleCurrentSkills(para, _buffParas);
        }
    }

    public override bool IsSkillGenerateSymbol()
    {
        return true;
    }
}
