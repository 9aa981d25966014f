/*
 * Runs a gamble skill. On its first block test with parameters, it randomly picks either the
 * addition or the decrease factor and hands it to the score and card controllers. The player side
 * also gets a looping sound and gamble lights that react to successful eliminations. The first
 * completed elimination by the casting side ends the gamble through QuitGamble. That call undoes
 * the factor, handlers, lights and sound and drops the parameters, so a new gamble needs
 * SetBuffParas again.
 */
using UnityEngine;

/// <summary>
/// 范围持续型
/// 技能效果：赌英 炸弹时自动增加炸弹 闪子色块时随机增加增加闪子 左右功能互相影响
/// </summary>
public class DobbleSkillGamble : DobbleSkill
{
    private bool isEventAdd;
    private bool isInGamble;
    private bool isAddition;
    private DobbleSkillGambleLightCtrl gambleLightCtrl;
    private GameObject coin;
    private Animator coinAnimator;
    private AudioSource audio;
    private DobbleSkillBuffParas _buffParas = null;
    /// <summary>
    /// InitSkill fills these three from powerParameters 0, 1 and 2: the addition-branch factor, the
    /// decrease-branch factor and the chance of taking the addition branch.
    /// </summary>
    float additionFactor = 1f;
    float decreaseFactor = 1f;
    float additionProbability = 1f;

    float gambleAnimationTime = 3f;

    public DobbleSkillGamble()
    {
    }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);
        // The shared light object stays on for the skill's lifetime, and DestroySkill turns it
        // off.
        dobbleInBattle.gambleLightCtrl.gameObject.SetActive(true);

        additionFactor = System.Convert.ToSingle(SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
        decreaseFactor = System.Convert.ToSingle(SkillProperty.powerParameters[1], System.Globalization.CultureInfo.InvariantCulture);
        additionProbability = System.Convert.ToSingle(SkillProperty.powerParameters[2], System.Globalization.CultureInfo.InvariantCulture);

    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParas;
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    public override void DestroySkill()
    {
        base.DestroySkill();

        dobbleInBattle.gambleLightCtrl.gameObject.SetActive(false);

        QuitGamble();

        if (_buffParas != null)
        {
            _buffParas = null;
        }

    }

    /// <summary>
    /// Ends any running gamble and, through QuitGamble, drops the parameters.
    /// </summary>
    public override void SilenceSkill()
    {
        base.SilenceSkill();

        QuitGamble();
    }

    protected override void BlockConditionTest()
    {
        base.BlockConditionTest();

        // isInGamble limits the setup to once per gamble and stays set until QuitGamble.
        if (!isInGamble && _buffParas != null)
        {
            isInGamble = true;

            // The AI side gets only the elimination handler and the factor. The lights, sound and
            // attempt feedback are for the player.
            if (_buffParas.isAi)
            {
                if (!isEventAdd)
                {
                    BattleManager.Instance.cardController.onAiEliminateSymbolsComplete += DoEliminate;
                    isEventAdd = true;
                }

                CalculateAddition();
            }
            else
            {
                // The AudioSource is kept so that QuitGamble can stop it.
                audio = AudioManager.Instance.PlaySFX("SFX_POWER_02_01", 1f, true);
                if (!isEventAdd)
                {
                    BattleManager.Instance.cardController.onTryToEliminateSymbol += TryDoEliminate;
                    BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
                    isEventAdd = true;
                }
                GenerateLight();
                CalculateAddition();
            }

            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;

        }
    }

    private void GenerateLight()
    {
        if (dobbleInBattle.gambleLightCtrl != null)
        {
            dobbleInBattle.gambleLightCtrl.GenerateLight();
        }
    }

    private void CalculateAddition()
    {
        // A float Random.Range can return either end, so a probability of 1 or more always takes
        // the addition branch. Example: with probability 0.3, a roll of 0.25 applies
        // additionFactor, while 0.8 applies decreaseFactor.
        float rand = Random.Range(0f, 1f);
        if (rand <= additionProbability)
        {
            isAddition = true;
            BattleManager.Instance.scoreManager.EnableSkillGamble(additionFactor, _buffParas);
            BattleManager.Instance.cardController.EnableSkillGamble(ComboVFXLevel.GAMBLE_ADDITION, _buffParas);
        }
        else
        {
            isAddition = false;
            BattleManager.Instance.scoreManager.EnableSkillGamble(decreaseFactor, _buffParas);
            BattleManager.Instance.cardController.EnableSkillGamble(ComboVFXLevel.GAMBLE_DECREASE, _buffParas);
        }
    }

    private void DoEliminate()
    {
        // The first completed elimination after the gamble starts ends it.
        OnBlockConditionReached();
        if (isInGamble)
        {
            QuitGamble();
        }
    }

    private void TryDoEliminate(bool isEliminated)
    {
        // A successful attempt blinks the lights on the addition branch and makes them vanish on
        // the decrease branch. Failed attempts change nothing.
        if (isEliminated && isInGamble && dobbleInBattle.gambleLightCtrl != null)
        {
            if (isAddition)
            {
                dobbleInBattle.gambleLightCtrl.Blink();
            }
            else
            {
                dobbleInBattle.gambleLightCtrl.Vanish();
            }
        }
    }

    private void QuitGamble()
    {
        // Both controllers are reset even without parameters, so DestroySkill and SilenceSkill can
        // call this at any time. Handlers are removed only for the side named in the parameters.
        BattleManager.Instance.scoreManager.DisableSkillGamble(_buffParas);
        BattleManager.Instance.cardController.DisableSkillGamble(_buffParas);
        isInGamble = false;

        if (_buffParas != null)
        {
            if (_buffParas.isAi)
            {
                BattleManager.Instance.cardController.onAiEliminateSymbolsComplete -= DoEliminate;
            }
            else
            {
                BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
                BattleManager.Instance.cardController.onTryToEliminateSymbol -= TryDoEliminate;
            }

        }
        // Reset regardless of the parameters, so the next gamble attaches its handlers again.
        isEventAdd = false;

        if (_buffParas != null && !_buffParas.isAi && dobbleInBattle.gambleLightCtrl != null)
        {
            dobbleInBattle.gambleLightCtrl.DestroyLight();
        }

        if (audio != null)
        {
            AudioManager.Instance.StopSFX(audio);
            audio = null;
        }

        // Dropping the parameters stops BlockConditionTest from starting another gamble until
        // SetBuffParas runs.
        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

    //不要覆写，本方法为行为模式的抽取
    public override bool CollectAiPVPInfo()
    {
        //前置条件
        bool is_condition_ok = base.CollectAiPVPInfo() && _buffParas != null && _buffParas.isAi == false;
        if (is_condition_ok)
        {
            //采集使用次数
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseTimes++;

            NormalCardAiPVP card1 = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCardAiPVP>();
            NormalCardAiPVP card2 = BattleManager.Instance.cardController.cardList[1].GetComponent<NormalCardAiPVP>();

            CardDataAvator player = card1.CollectPlayerTimerInfo(card2);
            // Adds the player's symbol ratio as a float. For example, 4 of 8 symbols adds 0.5.
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseSymbolSituation += System.Convert.ToSingle(player.symbolCount) / player.symbolCount_Max;
        }
        return is_condition_ok;
    }

    public override bool IsAi()
    {
        // Needs the parameters, which QuitGamble clears.
        return _buffParas.isAi;
    }
}
