/*
 * Extends a side's countdown when cast. CastBuff starts a coroutine that splits the timer, adds
 * time, pauses the battle, shows the bonus panel, restarts the timer, resumes play and resumes the
 * AI. While startSetDisable is true, Update forces input off and pauses the AI every frame; the
 * coroutine clears the flag. Update also greys the other side's cards and freezes its charger once
 * the opposing counter reaches zero, and DestroyBuffEffect restores those colours.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DobbleSkillTimeExtenBuff : DobbleSkillBuff
{
    private float extendedTime;
    private DobbleSkillBuffParasTimeExten _buffParas;
    private bool startSetDisable = false;
    private bool isSetGrey = false;

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
        // The invariant culture makes the parsed time independent of the locale.
        this.extendedTime = System.Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
        startSetDisable = false;
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasTimeExten;
    }

    protected override void Update()
    {
        base.Update();
        if (startSetDisable)
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
            BattleManager.Instance.aiController.PauseAiController();
        }
        // Greying needs both counters; the branch on isAi chooses which side's cards and charger
        // are affected.
        if (_buffParas != null && _buffParas.timeCounter != null && _buffParas.oppoTimeCounter != null)
        {
            if (_buffParas.isAi)
            {
                if (_buffParas.oppoTimeCounter.LeftTime <= 0.0f)
                {
                    BattleManager.Instance.currentGameModeEntity.cardController.SetUpCardGrey();
                    BattleManager.Instance.currentGameModeEntity.cardController.SetPublicCardGrey();
                    MonoSingleton<DobbleInBattle>.instance.FreezePlayerDobbleCharger();
                }
            }
            else
            {
                if (_buffParas.oppoTimeCounter.LeftTime <= 0.0f)
                {
                    BattleManager.Instance.currentGameModeEntity.cardController.SetAiCardGrey();
                    MonoSingleton<DobbleInBattle>.instance.FreezeAIDobbleCharger();
                }
            }
        }
    }

    public override void CastBuff()
    {
        dobbleSkill.UIDobbleSkill.SetParas();
        base.CastBuff();
        if (_buffParas != null)
        {
            StartCoroutine(CoroutineCastBuff());
        }

        // Set after StartCoroutine, yet still effective, because the coroutine clears the flag
        // only after its first yield.
        startSetDisable = true;
    }

    private IEnumerator CoroutineCastBuff()
    {
        UIManagerForBattle.Instance.uiGamePlayControl.uiCountdown.SeparateTimer();
        // The extra 1.5 s covers the panel's wait; with extendedTime 10, 11.5 s are added.
        _buffParas.timeCounter.AddIncrementTime(this.extendedTime + 1.5f);
        dobbleInBattle.IsWaitingTimeBonus = true;
        dobbleInBattle.PauseDobbleInBattle();
        // True when the first battle entry's second equipped skill has id 2002; its negation is
        // passed to ShowTimeBonus and ResetCDColor.
        bool isPlayerEquipTimeBonus = dobbleInBattle.dobbleInBattleList[0].equipedSkill[1].SkillProperty.id == 2002;
        // The timer restart runs only when the panel is not already showing; otherwise the
        // coroutine goes straight to resuming.
        if (!UIManagerForBattle.Instance.uiControlTimeBonusNew.gameObject.activeSelf)
        {
            UIManagerForBattle.Instance.uiControlTimeBonusNew.gameObject.SetActive(true);
            UIManagerForBattle.Instance.uiControlTimeBonusNew.ShowTimeBonus(!isPlayerEquipTimeBonus);
            yield return new WaitForSeconds(1.5f);
            UIManagerForBattle.Instance.uiGamePlayControl.uiCountdown.SetTimeCountDowner(_buffParas.timeCounter);
            _buffParas.timeCounter.InitTimer(BattleManager.Instance.battleData.limitationTime);
            _buffParas.timeCounter.StartTimer();
            // Overrides the left time set by InitTimer; with extendedTime 10, the restarted timer
            // shows 10.5 s.
            _buffParas.timeCounter.LeftTime = this.extendedTime + 0.5f;
            BattleManager.Instance.trackCollectionInfo.isInTimeBonus = true;
            UIManagerForBattle.Instance.uiControlTimeBonusNew.ResetCDColor(!isPlayerEquipTimeBonus);
        }
        yield return null;
        // One frame later, input is re-enabled and the flag cleared, so Update stops forcing input
        // off.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
        startSetDisable = false;
        dobbleInBattle.IsWaitingTimeBonus = false;
        dobbleInBattle.ResumeDobbleInBattle();
        yield return new WaitForSeconds(1.5f);
        dobbleSkill.UIDobbleSkill.ShowBonusCountDown(_buffParas.timeCounter);
        if (_buffParas.isAi)
        {
            BattleManager.Instance.aiController.ResumeAiController();
        }
        BattleManager.Instance.aiController.ResumeAiController();
    }

    /// <summary>
    /// Stops the cast coroutine and restores the colours of whichever side Update greyed, using the
    /// same isAi branch.
    /// </summary>
    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        StopAllCoroutines();
        if (_buffParas != null && _buffParas.timeCounter != null && _buffParas.oppoTimeCounter != null)
        {
            if (_buffParas.isAi)
            {
                BattleManager.Instance.currentGameModeEntity.cardController.SetUpCardNormalColor();
                BattleManager.Instance.currentGameModeEntity.cardController.SetPublicCardNormalColor();
            }
            else
            {
                BattleManager.Instance.currentGameModeEntity.cardController.SetAiCardNormalColor();
            }
        }

        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }
}
