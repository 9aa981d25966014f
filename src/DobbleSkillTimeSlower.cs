/// <summary>
/// Slows time during eliminations. The first block condition test enters bullet time, shows and
/// pauses both ice overlays, stops the time-challenge countdown, switches the elimination effects
/// and starts a sound whose AudioSource is kept. DoEliminate is hooked for one elimination at a
/// time. Once castNumberCounter, already lowered in CastSkill, is 0, QuitBulletTime undoes these
/// steps. SilenceSkill undoes them without resetting the elimination effects or the quit effect,
/// and without unhooking.
/// </summary>
public class DobbleSkillTimeSlower : DobbleSkill
{
    bool isEventAdd = false;

    bool isInBulletTime = false;

    DobbleSkillTimeSlowerIceCtrl iceControl;
    DobbleSkillTimeSlowerBigIceCtrl iceBigControl;

    UnityEngine.AudioSource audio = null;

    public DobbleSkillTimeSlower()
        : base()
    { }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);

        // Both ice controls are always the player_ ones held by dobbleInBattle.
        iceControl = this.dobbleInBattle.player_dobbleSkillTimeSlowerIceCtrl;
        iceBigControl = this.dobbleInBattle.player_dobbleSkillTimeSlowerBigIceCtrl;
    }

    protected override void CastSkill()
    {
        // The counter drops at cast time, so DoEliminate only checks it for zero.
        castNumberCounter--;

        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    public override void DestroySkill()
    {
        base.DestroySkill();

        // Runs even if bullet time was never entered, so InitSkill must have set the ice controls
        // beforehand.
        QuitBulletTime();
    }

    public override void SilenceSkill()
    {
        base.SilenceSkill();

        BattleManager.Instance.QuitBulletTime();
        isInBulletTime = false;
        iceControl.Disappear();
        iceBigControl.Disappear();

        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.TIME_CHALLENGE)
        {
            DobbleGameMode dgm = BattleManager.Instance.currentGameModeEntity;
            if (dgm is DobbleGameModeTimeChallenge)
            {
                (dgm as DobbleGameModeTimeChallenge).timeCountDowner.SetCustomSpeed(1);
            }
        }

        if (audio != null)
        {
            AudioManager.Instance.StopSFX(audio);
            audio = null;
        }
    }

    protected override void BlockConditionTest()
    {
        base.BlockConditionTest();

        // Undoes a DISABLE_INPUT state so input works during bullet time.
        if (MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.DISABLE_INPUT)
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;

        if (!isInBulletTime)
        {
            PRIMITIVE_ENTER_EFFECT();

            BattleManager.Instance.EnterBulletTime();
            isInBulletTime = true;

            iceControl.gameObject.SetActive(true);
            iceBigControl.gameObject.SetActive(true);

            iceBigControl.AdapteScreen();

            iceControl.Active();
            // Each ice overlay is activated and then paused at once.
            iceControl.PauseIce();

            iceBigControl.Active();
            iceBigControl.PauseIce();

            if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.TIME_CHALLENGE)
            {
                DobbleGameMode dgm = BattleManager.Instance.currentGameModeEntity;
                // The type check keeps the cast from yielding null when the mode flag and the
                // entity type disagree.
                if (dgm is DobbleGameModeTimeChallenge)
                {
                    (dgm as DobbleGameModeTimeChallenge).timeCountDowner.SetCustomSpeed(0);
                }
            }

            BattleManager.Instance.cardController.SetEliminationVFXByDobblePower(null, true);

            // Kept so that QuitBulletTime or SilenceSkill can stop this exact sound.
            audio = AudioManager.Instance.PlaySFX("SFX_POWER_08", 1, false);
        }

        if (!isEventAdd)
        {
            BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
            isEventAdd = true;
        }
    }

    void DoEliminate()
    {
        OnBlockConditionReached();

        // Unhooking after every elimination means only the next BlockConditionTest adds the hook
        // again, so each subscription handles one elimination.
        BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
        isEventAdd = false;

        BattleManager.Instance.cardController.SetEliminationVFXByDobblePower(null, true);

        if (castNumberCounter == 0 && isInBulletTime)
        {
            QuitBulletTime();
        }
    }

    void QuitBulletTime()
    {
        BattleManager.Instance.QuitBulletTime();
        isInBulletTime = false;
        iceControl.Disappear();
        iceBigControl.Disappear();

        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.TIME_CHALLENGE)
        {
            DobbleGameMode dgm = BattleManager.Instance.currentGameModeEntity;
            if (dgm is DobbleGameModeTimeChallenge)
            {
                (dgm as DobbleGameModeTimeChallenge).timeCountDowner.SetCustomSpeed(1);
            }
        }

        BattleManager.Instance.cardController.SetEliminationVFXByDobblePower(null, false);

        if (audio != null)
        {
            AudioManager.Instance.StopSFX(audio);
            audio = null;
        }

        PRIMITIVE_QUIT_EFFECT();
    }
}
