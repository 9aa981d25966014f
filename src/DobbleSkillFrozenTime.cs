/*
 * Runs a freeze skill for either the player or the AI side. On a block test with buff parameters
 * present, it freezes the round: it stops the countdown timers, silences the other side's skills,
 * shows the ice overlays and lights the casting side's card. It then listens for that side's
 * completed eliminations. Each one lowers castNumberCounter and queues a crack line, which the
 * next matching symbol flight draws. When the counter reaches zero, or the skill is destroyed,
 * QuitBulletTime undoes each step. SetBuffParas must run first, because the side, the ice controls
 * and the opponent card all come from the parameters.
 */
using UnityEngine;

/// <summary>
/// 簇瞬间爆炸型
/// 技能效果：冰冻对手卡牌（仅显示闪子环节效果，本质是人为恢复进度条）
/// </summary>
public class DobbleSkillFrozenTime : DobbleSkill
{
    private const float card_ice_size = 8.20f;

    /// <summary>
    /// Set once the elimination and flight handlers are attached, and cleared in QuitBulletTime, so
    /// the handlers are added at most once per frozen period.
    /// </summary>
    private bool isEventAdd;
    /// <summary>
    /// True between entering and quitting the freeze. It stops the setup from running twice and
    /// lets DoEliminate and SilenceSkill quit only a freeze that is active.
    /// </summary>
    private bool isInFrozenTime;

    private DobbleSkillFrozenTimeCardIceCtrl iceControl;
    private DobbleSkillTimeSlowerBigIceCtrl iceBigControl;
    private AudioSource audio;

    /// <summary>
    /// Holds the casting side, the ice controls and the target card. Destroy and silence clear it,
    /// after which BlockConditionTest returns at once.
    /// </summary>
    private DobbleSkillBuffParasFrozenTime _buffParas = null;

    /// <summary>
    /// Crack lines still owed: DoEliminate adds one, and each qualifying symbol flight in
    /// AddBrokenIce spends one.
    /// </summary>
    private int addBrokenIceNum;

    public DobbleSkillFrozenTime()
    {
    }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);
    }

    /// <summary>
    /// Expects frozen-time parameters, and the two ice controls are read from them immediately.
    /// </summary>
    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasFrozenTime;

        iceControl = _buffParas.iceControl;
        iceBigControl = _buffParas.iceBigControl;
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    /// <summary>
    /// QuitBulletTime runs before the parameters are dropped, because it needs them to know which
    /// side to release.
    /// </summary>
    public override void DestroySkill()
    {
        base.DestroySkill();

        QuitBulletTime();
        DisappearCardIce();

        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

    public override void SilenceSkill()
    {
        base.SilenceSkill();

        // 当闪子解触发之后时，需要取消该技能，即恢复游戏速度
        if (castNumberCounter == 0 && isInFrozenTime)
        {
            QuitBulletTime();
        }

        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

    /// <summary>
    /// The isInFrozenTime and isEventAdd guards make the freeze setup and the subscriptions each
    /// run once per frozen period, even if this method is called again.
    /// </summary>
    protected override void BlockConditionTest()
    {
        base.BlockConditionTest();

        if (_buffParas == null)
        {
            return;
        }

        // 开启子弹时间
        if (!isInFrozenTime)
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
            //当触发型道具开始时，消除所有当前道具
            ToggleCurrentSkills(true, _buffParas);

            //当触发型道具开始时，产生子弹时间
            int symbolContainerIndex = 0;
            // The player's card is child 0 of the card container and the AI's is child 1.
            // QuitBulletTime picks the same index to switch the fire off.
            if (_buffParas.isAi)
            {
                symbolContainerIndex = 1;
            }
            BattleManager.Instance.cardContainer.transform.GetChild(symbolContainerIndex).GetComponent<NormalCard>().SwitchFire(true);
            if (_buffParas.isAi)
            {
                BattleManager.Instance.isMulti = true;
            }
            BattleManager.Instance.cardController.EnterFrozenTime(_buffParas);
            isInFrozenTime = true;

            // 开启子弹时间 表现
            if (_buffParas.oppoCard != null)
            {
                // The card ice is placed over the opponent card and scaled by size_factor only
                // when such a card is given.
                iceControl.gameObject.SetActive(true);
                iceControl.transform.position = _buffParas.oppoCard.transform.position;
                iceControl.SetSize(_buffParas.size_factor);
            }
            if (!_buffParas.isAi)
            {
                iceBigControl.gameObject.SetActive(true);
                iceBigControl.AdapteScreen();
                iceBigControl.Active();
                iceBigControl.PauseIce();
            }
            else
            {
                iceBigControl.gameObject.SetActive(true);
                iceBigControl.AdapteScreen();
                iceBigControl.Active();
                iceBigControl.PauseIce();
            }
            // Speed 0 stops the main countdown, and in AI_PVP the AI's countdown as well.
            // QuitBulletTime sets both back to 1.
            BattleManager.Instance.currentGameModeEntity.timeCountDowner.SetCustomSpeed(0f);
            if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
            {
                ((DobbleGameModeAiPVP)BattleManager.Instance.currentGameModeEntity).aiTimeCountDowner.SetCustomSpeed(0);
            }

            BattleManager.Instance.currentGameModeEntity.SurvivalDeleteEvent();

            // 在技能冻结时间内，禁止使用所有道具
            if (!_buffParas.isAi)
            {
                // A player freeze silences the opponent's skills and pauses the AI controller. An
                // AI freeze silences the player's skills.
                dobbleInBattle.uidobbleInBattle.SilenceOppoSkill();
                BattleManager.Instance.aiController.PauseAiController();
            }
            else
            {
                dobbleInBattle.uidobbleInBattle.SilenceSkill();
            }

            // The AudioSource is kept so that QuitBulletTime can stop the sound.
            audio = AudioManager.Instance.PlaySFX("SFX_POWER_08", 1f);
        }

        // The elimination handler follows the caster's side. The symbol-flight handlers are
        // attached only in AI_PVP mode.
        if (!isEventAdd)
        {
            addBrokenIceNum = 0;
            if (_buffParas.isAi)
            {
                BattleManager.Instance.cardController.onAiEliminateSymbolsComplete += DoEliminate;
                if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
                {
                    Symbol.onSymbolFlyCompleted += DisappearCardIce;
                    Symbol.onSymbolFlyCompleted += AddBrokenIce;
                }

            }
            else
            {
                BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
                if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
                {
                    Symbol.onSymbolFlyCompleted += DisappearCardIce;
                    Symbol.onSymbolFlyCompleted += AddBrokenIce;
                }
            }

            isEventAdd = true;
        }
    }

    /// <summary>
    /// Example: with castNumberCounter at 2, the second completed elimination brings it to 0 and
    /// calls QuitBulletTime. Each elimination also queues one crack line.
    /// </summary>
    private void DoEliminate()
    {
        OnBlockConditionReached();
        if (_buffParas.isAi)
        {
            castNumberCounter--;
        }
        else
        {
            castNumberCounter--;
        }

        addBrokenIceNum ++;

        // 当触发次数为0之后，AI冰冻技能解冻
        if (castNumberCounter == 0 && isInFrozenTime)
        {
            QuitBulletTime();

            float come_back_time = 0;
            GameConfig.TryGetValue<float>("come_back_seconds", ref come_back_time);
            // 统计comback时间因技能而减少的时间
            if (BattleManager.Instance.currentGameModeEntity.timeCountDowner.LeftTime <= come_back_time && BattleManager.Instance.enterForzenSkillTimeStamp > 0)
            {
                // Adds the real time spent frozen to the comeback statistic. For example, a freeze
                // entered at 120.0 s and ended at 124.5 s adds 4.5 s. This is counted only when
                // the remaining time is within the comeback threshold, which starts at 0 before
                // the config lookup.
                float cost_time = Time.realtimeSinceStartup - BattleManager.Instance.enterForzenSkillTimeStamp;
                BattleManager.Instance.trackCollectionInfo.comeback_duration += cost_time;
            }
        }
    }

    /// <summary>
    /// Timers, the card fire, frozen mode and the skill toggles are restored even without
    /// parameters, and the card then defaults to the player's. The silence relief, handler removal,
    /// sound stop and single-cast reset need the parameters and are skipped once those are cleared.
    /// </summary>
    private void QuitBulletTime()
    {
        int symbolContainerIndex = 0;
        if (_buffParas != null)
        {
            if (_buffParas.isAi)
            {
                symbolContainerIndex = 1;
                BattleManager.Instance.isMulti = false;
            }
        }
        BattleManager.Instance.cardContainer.transform.GetChild(symbolContainerIndex).GetComponent<NormalCard>().SwitchFire(false);
        BattleManager.Instance.cardController.QuitFrozenTime(_buffParas);
        isInFrozenTime = false;

        ToggleCurrentSkills(false);

        // The main countdown resumes only while the battle is INGAME, but the AI countdown is
        // restored in any AI_PVP state.
        if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME)
        {
            BattleManager.Instance.currentGameModeEntity.timeCountDowner.SetCustomSpeed(1f);
        }
        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
        {
            ((DobbleGameModeAiPVP)BattleManager.Instance.currentGameModeEntity).aiTimeCountDowner.SetCustomSpeed(1);
        }

        BattleManager.Instance.currentGameModeEntity.SurvivalAddEvent();

        if (_buffParas == null)
        {
            return;
        }

        if (!_buffParas.isAi)
        {
            dobbleInBattle.uidobbleInBattle.RelieveOppoSilenceSkill();
            BattleManager.Instance.aiController.ResumeAiController();
        }
        else
        {
            dobbleInBattle.uidobbleInBattle.RelieveSilenceSkill();
        }

        if (iceBigControl != null)
        {
            iceBigControl.Disappear();
        }

        // The DisappearCardIce flight handler is not removed here, because it detaches itself when
        // it fires.
        if (_buffParas.isAi)
        {
            BattleManager.Instance.cardController.onAiEliminateSymbolsComplete -= DoEliminate;
            Symbol.onSymbolFlyCompleted -= AddBrokenIce;
        }
        else
        {
            BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
            Symbol.onSymbolFlyCompleted -= AddBrokenIce;
        }
        isEventAdd = false;

        if (audio != null)
        {
            AudioManager.Instance.StopSFX(audio);
            audio = null;
        }

        if (!_buffParas.isAi)
        {
            dobbleInBattle.PlayerSingleCast = false;
        }
        else
        {
            dobbleInBattle.AiSingleCast = false;
        }
    }

    /// <summary>
    /// Draws a queued crack line when a flown symbol lands on card index 0 for an AI cast, or index
    /// 3 for a player cast. Example: after two eliminations, the next two matching symbols each add
    /// a line, and later ones are ignored.
    /// </summary>
    private void AddBrokenIce(Symbol symbol)
    {
        if (_buffParas != null && symbol != null && addBrokenIceNum > 0)
        {
            
            if (_buffParas.isAi && symbol.cardIndex == 0)
            {
                addBrokenIceNum--;
                iceControl.AddLine(symbol, _buffParas.size_factor);
            }

            if (!_buffParas.isAi && symbol.cardIndex == 3)
            {
                addBrokenIceNum--;
                iceControl.AddLine(symbol, _buffParas.size_factor);
            }
        }

    }

    /// <summary>
    /// One-shot handler: when no casts remain, or none have been used yet, it removes the card ice
    /// and then unsubscribes itself.
    /// </summary>
    private void DisappearCardIce(Symbol symbol)
    {
        if (castNumberCounter == 0 || castNumberCounter == SkillProperty.castNumber)
        {
            DisappearCardIce();
            Symbol.onSymbolFlyCompleted -= DisappearCardIce;
        }
    }

    private void DisappearCardIce()
    {
        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP && iceControl != null)
        {
            iceControl.gameObject.SetActive(false);
            iceControl.Disappear();
            iceControl.AddDebris(_buffParas);
        }
    }

    /// <summary>
    /// Needs the parameters to be set and not yet cleared.
    /// </summary>
    public override bool IsAi()
    {
        return _buffParas.isAi;
    }
}
