/*
 * Runs a color-time skill for the AI or the player. The first block condition test toggles current
 * skills, enables input, and calls EnterFrozenTime and the matching EnableAllSameColor variant. It
 * also stops the countdowns and silences the opposing skill, or the AI's own skill when the
 * parameters belong to the AI. DoEliminate, hooked once to the matching elimination event, reports
 * each elimination and counts castNumberCounter down. At zero, QuitColorTime reverses these steps,
 * unhooks itself and sets timer speed back to 1.
 */
using System;

public class DobbleSkillMirror : DobbleSkill
{
    DobbleSkillBuffParasMirror _buffParas;

    bool isInColorTime = false;
    bool isEventAdd = false;

    public DobbleSkillMirror()
    { }

    protected override void CastSkill()
    {
        base.CastSkill();

        BattleManager.Instance.cardController.DestroyHintVFX();
        BattleManager.Instance.cardController.isBeginTiming = true;

        dobbleSkillBuff.CastBuff();
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        // The as-cast yields null for other parameter types, leaving _buffParas null while the
        // buff still receives the original object.
        _buffParas = buffParas as DobbleSkillBuffParasMirror;
        dobbleSkillBuff.SetBuffParas(buffParas);
    }

    public override bool CollectAiPVPInfo()
    {
        // Records only the player's casts. It relies on the card controller being a
        // CardControllerAiPVP and reads the player's card from cardList[1].
        bool result = base.CollectAiPVPInfo() && _buffParas != null && !_buffParas.isAi;
        if (result)
        {
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseTimes++;

            var cardAi = (BattleManager.Instance.cardController as CardControllerAiPVP).cardOpponent.GetComponent<NormalCardAiPVP>();
            var cardPlayer = BattleManager.Instance.cardController.cardList[1].GetComponent<NormalCardAiPVP>();
            var data = cardAi.CollectPlayerTimerInfo(cardPlayer);
            // Adds the collected data's a minus its e, converted to float, to the running
            // symbol-situation total.
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseSymbolSituation += data.a - Convert.ToSingle(data.e);
        }
        return result;
    }

    public override bool IsAi()
    {
        // SetBuffParas must have stored a mirror parameter set first, or _buffParas is null here.
        return _buffParas.isAi;
    }

    protected override void BlockConditionTest()
    {
        base.BlockConditionTest();

        if (_buffParas != null)
        {
            if (!isInColorTime)
            {
                ToggleCurrentSkills(true, _buffParas);

                MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;

                BattleManager.Instance.cardController.EnterFrozenTime(_buffParas);

                isInColorTime = true;

                if (_buffParas.isAi)
                {
                    (BattleManager.Instance.cardController as CardControllerAiPVP).EnableAiAllSameColor();
                }
                else
                {
                    BattleManager.Instance.cardController.EnableAllSameColor();
                }

                // Speed 0 halts the main countdown for the whole color time, and the AI countdown
                // too in AI PVP.
                BattleManager.Instance.currentGameModeEntity.timeCountDowner.SetCustomSpeed(0);
                if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
                    (BattleManager.Instance.currentGameModeEntity as DobbleGameModeAiPVP).aiTimeCountDowner.SetCustomSpeed(0);

                if (!_buffParas.isAi)
                {
                    this.dobbleInBattle.uidobbleInBattle.SilenceOppoSkill();
                }
                else
                {
                    this.dobbleInBattle.uidobbleInBattle.SilenceSkill();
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
            }
        }
    }

    void DoEliminate()
    {
        OnBlockConditionReached();

        // This skill counts casts down per elimination, not in CastSkill; only the elimination
        // that brings the counter to 0 quits.
        castNumberCounter--;

        if (castNumberCounter == 0 && isInColorTime)
        {
            QuitColorTime();
        }
    }

    void QuitColorTime()
    {
        ToggleCurrentSkills(false);

        BattleManager.Instance.cardController.QuitFrozenTime(_buffParas);

        isInColorTime = false;

        if (_buffParas != null)
        {
            if (_buffParas.isAi)
            {
                (BattleManager.Instance.cardController as CardControllerAiPVP).DisableAiAllSameColor();
                (BattleManager.Instance.cardController as CardControllerAiPVP).onAiEliminateSymbolsComplete -= DoEliminate;
            }
            else
            {
                BattleManager.Instance.cardController.DisableAllSameColor();
                BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
            }

            isEventAdd = false;
        }

        // The main timer resumes only while the game is in progress, but the AI timer resumes in
        // AI PVP regardless.
        if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME)
        {
            BattleManager.Instance.currentGameModeEntity.timeCountDowner.SetCustomSpeed(1);
        }

        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
            (BattleManager.Instance.currentGameModeEntity as DobbleGameModeAiPVP).aiTimeCountDowner.SetCustomSpeed(1);

        // Without parameters, the silence is not lifted and the AI controller is not resumed.
        if (_buffParas == null)
            return;
        if (!_buffParas.isAi)
        {
            this.dobbleInBattle.uidobbleInBattle.RelieveOppoSilenceSkill();
            BattleManager.Instance.aiController.ResumeAiController();
        }
        else
        {
            this.dobbleInBattle.uidobbleInBattle.RelieveSilenceSkill();
        }
    }
}
