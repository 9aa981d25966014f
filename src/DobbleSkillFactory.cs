using UnityEngine;

//creates the skill, its buff and the AI power that an id names
public class DobbleSkillFactory
{
    public static readonly DobbleSkillFactory instance = new DobbleSkillFactory();

    public DobbleSkill ConcreteSkill(int skillId)
    {
        switch ((UsingSkillId)skillId)
        {
            case UsingSkillId.ADD_COMBO: return new DobbleSkillAddCombo();
            case UsingSkillId.FROZEN_TIME: return new DobbleSkillFrozenTime();
            case UsingSkillId.COLOR_MATCH: return new DobbleSkillColorMatch();
            case UsingSkillId.EATER: return new DobbleSkillEater();
            case UsingSkillId.FURY_PROFESSOR: return new DobbleSkillFuryProfessor();
            case UsingSkillId.GAMBLE: return new DobbleSkillGamble();
            case UsingSkillId.LINK: return new DobbleSkillLink();
            case UsingSkillId.ACTIVE_HELPER: return new DobbleSkillActiveHelper();
            case UsingSkillId.MIRROR: return new DobbleSkillMirror();
            case UsingSkillId.RECOVER: return new DobbleSkillRecover();
            case UsingSkillId.TRICK_MASTER: return new DobbleSkillTrickMaster();
            case UsingSkillId.TIME_SLOWER: return new DobbleSkillTimeSlower();
            case UsingSkillId.TRICK_PUNCHER: return new DobbleSkillTrickPuncher();
            case UsingSkillId.GOLD_FINGER: return new DobbleSkillGoldFinger();
            case UsingSkillId.TIME_EXTEN: return new DobbleSkillTimeExten();
            case UsingSkillId.SCORE_MASTER: return new DobbleSkillScoreMaster();
            case UsingSkillId.REFRESH_BONUS: return new DobbleSkillRefreshBonus();
            case UsingSkillId.LUCK_FEELING: return new DobbleSkillLuckFeeling();
            case UsingSkillId.LUCK_SYMBOL: return new DobbleSkillLuckSymbol();
            case UsingSkillId.INSPIRE: return new DobbleSkillInspire();
            case UsingSkillId.FURY_CHARGE: return new DobbleSkillFuryCharge();
            case UsingSkillId.FURY_MASTER: return new DobbleSkillFuryMaster();
            case UsingSkillId.TRICK_INTERVAL_CHANGE: return new DobbleSkillTrickIntervalChange();
            case UsingSkillId.TRICK_LENGTH_CHANGE: return new DobbleSkillTrickLengthChange();
            case UsingSkillId.FREEZE_TRICK: return new DobbleSkillFreezeTrick();
            default:
                Debug.LogError("DobbleSkillFactory.cs:ConcreteSkill()--> unknown skill id " + skillId);
                return null;
        }
    }

    //the buff is a component of the host, DobbleInBattle destroys it when the battle is cleared
    public DobbleSkillBuff ConcreteSkillBuff(int skillId, GameObject host)
    {
        switch ((UsingSkillId)skillId)
        {
            case UsingSkillId.ADD_COMBO: return host.AddComponent<DobbleSkillAddComboBuff>();
            case UsingSkillId.FROZEN_TIME: return host.AddComponent<DobbleSkillFrozenTimeBuff>();
            case UsingSkillId.COLOR_MATCH: return host.AddComponent<DobbleSkillColorMatchBuff>();
            case UsingSkillId.EATER: return host.AddComponent<DobbleSkillEaterBuff>();
            case UsingSkillId.FURY_PROFESSOR: return host.AddComponent<DobbleSkillFuryProfessorBuff>();
            case UsingSkillId.GAMBLE: return host.AddComponent<DobbleSkillGambleBuff>();
            case UsingSkillId.LINK: return host.AddComponent<DobbleSkillLinkBuff>();
            case UsingSkillId.ACTIVE_HELPER: return host.AddComponent<DobbleSkillActiveHelperBuff>();
            case UsingSkillId.MIRROR: return host.AddComponent<DobbleSkillMirrorBuff>();
            case UsingSkillId.RECOVER: return host.AddComponent<DobbleSkillRecoverBuff>();
            case UsingSkillId.TRICK_MASTER: return host.AddComponent<DobbleSkillTrickMasterBuff>();
            case UsingSkillId.TIME_SLOWER: return host.AddComponent<DobbleSkillTimeSlowerBuff>();
            case UsingSkillId.TRICK_PUNCHER: return host.AddComponent<DobbleSkillBuff>();
            case UsingSkillId.GOLD_FINGER: return host.AddComponent<DobbleSkillGoldFingerBuff>();
            case UsingSkillId.TIME_EXTEN: return host.AddComponent<DobbleSkillTimeExtenBuff>();
            case UsingSkillId.SCORE_MASTER: return host.AddComponent<DobbleSkillScoreMasterBuff>();
            case UsingSkillId.REFRESH_BONUS: return host.AddComponent<DobbleSkillRefreshBonusBuff>();
            case UsingSkillId.LUCK_FEELING: return host.AddComponent<DobbleSkillLuckFeelingBuff>();
            case UsingSkillId.LUCK_SYMBOL: return host.AddComponent<DobbleSkillLuckSymbolBuff>();
            case UsingSkillId.INSPIRE: return host.AddComponent<DobbleSkillInspireBuff>();
            case UsingSkillId.FURY_CHARGE: return host.AddComponent<DobbleSkillFuryChargeBuff>();
            case UsingSkillId.FURY_MASTER: return host.AddComponent<DobbleSkillFuryMasterBuff>();
            case UsingSkillId.TRICK_INTERVAL_CHANGE: return host.AddComponent<DobbleSkillTrickIntervalChangeBuff>();
            case UsingSkillId.TRICK_LENGTH_CHANGE: return host.AddComponent<DobbleSkillTrickLengthChangeBuff>();
            case UsingSkillId.FREEZE_TRICK: return host.AddComponent<DobbleSkillFreezeTrickBuff>();
            default:
                Debug.LogError("DobbleSkillFactory.cs:ConcreteSkillBuff()--> unknown skill id " + skillId);
                return null;
        }
    }

    public AiPower ConcreteAiPower(string dobbleId)
    {
        return new AiPower();
    }
}
