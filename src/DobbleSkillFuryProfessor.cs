/*
 * Runs a fury skill for the player or the AI side. The first block test with parameters enters
 * fury mode with the configured score factor, lights the fury bar and enables extra-symbol
 * elimination for that side. It then listens for that side's completed eliminations. Each one
 * lowers castNumberCounter and the bar counter, and at zero QuitFuryTime undoes the setup.
 * Destroying or silencing the skill also quits fury and drops the parameters.
 */
using UnityEngine;

/// <summary>
/// 范围持续型
/// 技能效果：进入狂暴
/// </summary>
public class DobbleSkillFuryProfessor : DobbleSkill
{
    private bool isEventAdd;
    private bool isInFuryTime;
    private DobbleSkillBuffParasFuryProfessor _buffParas = null;

    private UIFuryBar furyBar;
    private int furyBarCounter;

    private float furyScoreFactor = 1;

    public DobbleSkillFuryProfessor()
    {
    }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);

        // Parsed with the invariant culture, so "1.5" gives 1.5 on any locale. This factor is
        // passed to EnterFuryMode.
        furyScoreFactor = System.Convert.ToSingle(SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void UpdateSkill()
    {
        base.UpdateSkill();

        if (furyBar != null)
        {
            // The bar shows the share of eliminations left. For example, furyBarCounter 3 with
            // castNumber 5 gives 0.6.
            furyBar.UpdateProgress(System.Convert.ToSingle(furyBarCounter) / System.Convert.ToSingle(SkillProperty.castNumber));
        }
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasFuryProfessor;

        // The fury bar may be null, and each use of it checks for that.
        furyBar = _buffParas.furyBar;
    }

    public override void DestroySkill()
    {
        base.DestroySkill();

        QuitFuryTime();

        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

    public override void SilenceSkill()
    {
        base.SilenceSkill();

        QuitFuryTime();

        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

    /// <summary>
    /// Separate flags guard the fury entry and the subscription, so neither repeats until
    /// QuitFuryTime clears them.
    /// </summary>
    protected override void BlockConditionTest()
    {
        base.BlockConditionTest();

        if (_buffParas != null)
        {
            if (!isInFuryTime)
            {
                MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
                //当触发型道具开始时，消除所有当前道具
                ToggleCurrentSkills(true, _buffParas);

                isInFuryTime = true;
                BattleManager.Instance.cardController.EnterFuryMode(furyScoreFactor, _buffParas);
                if (furyBar != null)
                {
                    furyBar.OnEnterFuryMode();
                    furyBar.TurnOnFire(_buffParas.isAi);
                }

                // The bar counter restarts at the full cast count each time fury is entered.
                furyBarCounter = SkillProperty.castNumber;
            }

            if (!isEventAdd)
            {
                if (_buffParas.isAi)
                {
                    // For an AI cast, the card controller must be a CardControllerAiPVP, because
                    // that type holds the AI extra-symbol switch.
                    BattleManager.Instance.cardController.onAiEliminateSymbolsComplete += DoEliminate;
                    ((CardControllerAiPVP)BattleManager.Instance.cardController).EnableAiEliminateExtraSymbol();
                }
                else
                {
                    BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
                    BattleManager.Instance.cardController.EnableEliminateExtraSymbol();
                }

                isEventAdd = true;

                // Runs once per subscription, right after the handler is attached.
                dobbleSkillBuff.SkillBlockBuffExpression();
            }
        }
    }

    /// <summary>
    /// With castNumber 3, the third completed elimination by the casting side ends fury.
    /// </summary>
    private void DoEliminate()
    {
        OnBlockConditionReached();

        castNumberCounter--;
        furyBarCounter--;

        if (castNumberCounter == 0 && isInFuryTime)
        {
            QuitFuryTime();
        }
    }

    private void QuitFuryTime()
    {
        // Cleared even without parameters. The rest needs them to pick which side's handler and
        // extra-symbol switch to undo.
        isInFuryTime = false;

        if (_buffParas != null)
        {
            ToggleCurrentSkills(false);

            if (_buffParas.isAi)
            {
                BattleManager.Instance.cardController.onAiEliminateSymbolsComplete -= DoEliminate;
                ((CardControllerAiPVP)BattleManager.Instance.cardController).DisableAiEliminateExtraSymbol();
            }
            else
            {
                BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
                BattleManager.Instance.cardController.DisableEliminateExtraSymbol();
            }

            isEventAdd = false;

            BattleManager.Instance.cardController.QuitFuryMode(1, _buffParas);

            if (furyBar != null)
            {
                furyBar.OnExitFuryMode();
                furyBar.TurnOffFire(_buffParas.isAi);
            }
        }
    }

    //不要覆写，本方法为行为模式的抽取
    public override bool CollectAiPVPInfo()
    {
        //前置条件
        bool is_condition_ok = base.CollectAiPVPInfo() && _buffParas != null && _buffParas.isAi == false;
        if (is_condition_ok )
        {
            //采集使用次数
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseTimes ++;

            NormalCardAiPVP card1 = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCardAiPVP>();
            NormalCardAiPVP card2 = BattleManager.Instance.cardController.cardList[1].GetComponent<NormalCardAiPVP>();

            CardDataAvator player = card1.CollectPlayerTimerInfo(card2);
            // Converting to float avoids integer division. For example, 6 of 8 symbols adds 0.75.
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseSymbolSituation += System.Convert.ToSingle(player.symbolCount) / player.symbolCount_Max;
        }
        return is_condition_ok;
    }

    public override bool IsAi()
    {
        // Needs the parameters, which DestroySkill and SilenceSkill clear.
        return _buffParas.isAi;
    }

}
