/*
 * Turns on a punch mode for the AI or the player. The first block condition test enables input,
 * toggles current skills and calls the matching EnablePunch variant. Adding the single elimination
 * hook also triggers the buff's block expression. Every elimination reports the block condition
 * and counts castNumberCounter down; at zero, QuitPunch disables punching and unhooks.
 */
using System;

public class DobbleSkillTrickPuncher : DobbleSkill
{
    DobbleSkillBuffParasTrickMaster _buffParas;

    bool isEventAdd = false;
    bool isInPunch = false;

    int dizzyTime;

    public DobbleSkillTrickPuncher()
        : base()
    { }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);

        dizzyTime = Convert.ToInt32(SkillProperty.powerParameters[0]);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        // A parameter set of another type leaves _buffParas null, which skips the whole condition
        // test.
        _buffParas = buffParas as DobbleSkillBuffParasTrickMaster;

        dobbleSkillBuff.SetBuffParas(buffParas);
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    protected override void BlockConditionTest()
    {
        base.BlockConditionTest();

        if (_buffParas != null)
        {
            if (!isInPunch)
            {
                MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;

                ToggleCurrentSkills(true, _buffParas);

                isInPunch = true;

                if (_buffParas != null)
                {
                    if (_buffParas.isAi)
                    {
                        (BattleManager.Instance.cardController as CardControllerAiPVP).EnableAiPunch();
                    }
                    else
                    {
                        BattleManager.Instance.cardController.EnablePunch();
                    }
                }
            }

            if (!isEventAdd)
            {
                if (_buffParas.isAi)
                {
                    (BattleManager.Instance.cardController as CardControllerAiPVP).onAiEliminateSymbolsComplete += DoEliminate;
                }
                else
                {
                    BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
                }
                isEventAdd = true;

                // Runs only on the pass that adds the hook, not on every test.
                dobbleSkillBuff.SkillBlockBuffExpression();
            }
        }
    }

    void DoEliminate()
    {
        OnBlockConditionReached();

        // Counts down per elimination, not per cast; only the elimination that reaches 0 quits
        // punch mode.
        castNumberCounter--;

        if (castNumberCounter == 0 && isInPunch)
        {
            QuitPunch();
        }
    }

    void QuitPunch()
    {
        // Cleared even without parameters, while switching skills off and unhooking need them.
        isInPunch = false;

        if (_buffParas != null)
        {
            ToggleCurrentSkills(false);

            if (_buffParas.isAi)
            {
                (BattleManager.Instance.cardController as CardControllerAiPVP).DisableAiPunch();
                (BattleManager.Instance.cardController as CardControllerAiPVP).onAiEliminateSymbolsComplete -= DoEliminate;
            }
            else
            {
                BattleManager.Instance.cardController.DisablePunch();
                BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
            }
            isEventAdd = false;
        }
    }

    public override void DestroySkill()
    {
        base.DestroySkill();

        if (_buffParas != null)
        {
            // After this, IsAi throws, because it reads _buffParas without a check.
            _buffParas = null;
        }
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }
}
