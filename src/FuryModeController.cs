/*
 * Runs the fury bar for a battle. A TimeCountDowner's LeftTime serves as the charge, and each
 * eliminated symbol adds charge clamped to chargeTarget. UpdateFuryMode, called from outside,
 * enters fury when the charge is near full or the last elimination reached the extreme combo. It
 * quits once the charge drains to zero and the LeanTween event with id 1 has arrived.
 * StartFuryMode must run first: it copies the settings from the battle data, attaches the
 * FuryModeScore or FuryModeExtra component, and subscribes to Symbol.onSymbolEliminate. Pause and
 * Resume save and restore the state, and DestroyFuryMode tears everything down.
 */
using System.Collections.Generic;
using UnityEngine;

public class FuryModeController : MonoBehaviour
{
    //--start--for fury mode stuff
    //FURY UI
    [SerializeField]
    private GameObject furyUICountdownObject;
    [SerializeField]
    private UICountdown furyUICountdown;
    [SerializeField]
    private UIFuryBar uiFuryBar;

    //fury mode data--
    public delegate void OnQuitFuryMode();
    public event OnQuitFuryMode onFuryModeQuited;

    private TimeCountDowner timeCountDowner;

    [SerializeField]
    private GameObject furyVFXGroup;

    /// <summary>
    /// Starting in INITING makes UpdateFuryMode do nothing until StartFuryMode reaches CHARGING.
    /// </summary>
    private EFuryState furyState = EFuryState.FURY_INITING;
    public EFuryState FuryState
    {
        get { return furyState; }
    }

    private EFuryType furyType;
    public EFuryType FuryType
    {
        get { return furyType; }
    }

    [HideInInspector]
    public FuryMode furyModeInstance;

    private string furyTypeString;
    private float chargePerSymbol;
    private float superChargePerSymbol;
    private float chargeTarget;
    private float normalSpeed;
    private float furySpeed;
    private float scoreFactor;
    private float extraElminateNumPerSymbol;
    private int extremeCombo;

    public float ScoreFactor
    {
        get { return scoreFactor; }
    }

    public float ChargePerSymbol
    {
        get
        {
            return chargePerSymbol;
        }
    }

    public float SuperChargePerSymbol
    {
        get
        {
            return superChargePerSymbol;
        }
    }

    /// <summary>
    /// Holds the symbol count of the latest elimination seen while charging. CanComboEnter resets
    /// it to 0 whenever it does not trigger, so a combo only counts on the next update after it.
    /// </summary>
    private int lastCombo = 0;

    [HideInInspector]
    public int needEliminatedNum = 0;

    [SerializeField]
    private UIDobbleCharacterInBattle dobbleCharacter;
    /// <summary>
    /// OnFuryComplete sets this, but CanQuit clears it on every update that does not quit,
    /// including all updates while charging. So fury only ends if the event arrives after the
    /// charge has reached zero and before the next UpdateFuryMode call.
    /// </summary>
    private bool isReadyForCharge = false;

    private void Awake()
    {
        furyState = EFuryState.FURY_INITING;
        LeanTween.addListener(1, OnFuryComplete);
    }

    private EFuryState lastFuryState;
    /// <summary>
    /// Used only by ChangeFurySpeed.
    /// </summary>
    private float hintDuration = 2f;

    /// <summary>
    /// Entering is tested before quitting, and the charge threshold before the combo threshold.
    /// Only one transition happens per call.
    /// </summary>
    public void UpdateFuryMode()
    {
        if (furyState == EFuryState.FURY_INITING || furyState == EFuryState.FURY_DESTROYED || furyState == EFuryState.FURY_PAUSING)
        {
            return;
        }
            

        if (CanEnter())
        {
            EnterFuryMode();
        }
        else if (CanComboEnter()) 
        {
            EnterFuryMode();
        }
        else if (CanQuit())
        {
            QuitFuryMode();
        }
    }

    /// <summary>
    /// Entry needs the charge to reach one unit below the target. For example, with a target of 10,
    /// a charge of 9 already enters.
    /// </summary>
    private bool CanEnter()
    {
        bool can = timeCountDowner.LeftTime >= this.chargeTarget - 1 && furyState == EFuryState.FURY_CHARGING;
        return can;
    }

    /// <summary>
    /// An extremeCombo of zero or less turns combo entry off. For example, with extremeCombo 4, an
    /// elimination of 4 or more symbols while charging enters fury on the next update.
    /// </summary>
    private bool CanComboEnter()
    {
        if (extremeCombo <= 0)
        {
            lastCombo = 0;
            return false;
        }

        if (lastCombo >= extremeCombo && furyState == EFuryState.FURY_CHARGING)
        {
            return true;
        }
        else 
        {
            lastCombo = 0;
            return false;
        }
    }

    private void OnFuryComplete(LTEvent e)
    {
        isReadyForCharge = true;
    }

    private bool CanQuit()
    {
        if (timeCountDowner.LeftTime <= 0f && furyState == EFuryState.FURY_FURYING && isReadyForCharge)
        {
            return true;
        }

        isReadyForCharge = false;
        return false;
    }

    /// <summary>
    /// Sets speed 0 before filling the bar to full, then tints the battle background to 40% grey
    /// and switches to the fury music. The hint text puts scoreFactor in place of {0}.
    /// </summary>
    private void EnterFuryMode()
    {
        furyState = EFuryState.FURY_FURYING;

        MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FURY_MODE_NOTICE").Replace("{0}", scoreFactor.ToString()), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, true);

        timeCountDowner.SetCustomSpeed(0);
        uiFuryBar.OnEnterFuryMode();
        timeCountDowner.SetFull();

        dobbleCharacter.PlayFuryModeAnim();
        furyVFXGroup.SetActive(true);
        LeanTween.color(BattleManager.Instance.GetBattleBG().gameObject, new Color(0.4f, 0.4f, 0.4f, 1), 0.5f);

        AudioManager.Instance.PlayBGM("BGM_Fury", 1, true, true);
    }

    /// <summary>
    /// Every member is null-checked because DestroyFuryMode also calls this after teardown has
    /// started. It restores the charging speed, empties the bar and background tint, and picks
    /// music from trickType. The quit event is also raised when fury mode is being destroyed.
    /// </summary>
    private void QuitFuryMode()
    {
        furyState = EFuryState.FURY_CHARGING;

        if (furyModeInstance != null)
            furyModeInstance.ShowQuitAnimation();

        if (timeCountDowner != null)
            timeCountDowner.SetCustomSpeed(normalSpeed);

        if (uiFuryBar != null)
            uiFuryBar.OnExitFuryMode();

        if (timeCountDowner != null)
            timeCountDowner.SetZero();

        if (dobbleCharacter != null)
            dobbleCharacter.StopFuryModeAnim();

        needEliminatedNum = 0;

        if (furyVFXGroup != null)
            furyVFXGroup.SetActive(false);

        LeanTween.color(BattleManager.Instance.GetBattleBG().gameObject, new Color(1, 1, 1, 1), 0.5f);

        if ((BattleManager.Instance.battleData.trickType != null) && (BattleManager.Instance.battleData.trickType.Length == 0))
        {
            AudioManager.Instance.PlayBGM("BGM_InGame", 1, true, true);
        }
        else
        {
            AudioManager.Instance.PlayBGM("BGM_InGameBoss", 1, true, true);
        }

        if (onFuryModeQuited != null)
            onFuryModeQuited();

    }

    /// <summary>
    /// Sets speed 0 and then waits 80% of hintDuration, which is 1.6 seconds at the default.
    /// </summary>
    System.Collections.IEnumerator ChangeFurySpeed()
    {
        timeCountDowner.SetCustomSpeed(0);
        yield return new WaitForSeconds(hintDuration * 0.8f);
    }

    /// <summary>
    /// The timer component is added only once and reused on later starts. A null fury type marks
    /// the controller DESTROYED, hides the countdown and returns before subscribing, so a later
    /// DestroyFuryMode does nothing. An unknown type string still charges, just with no fury-type
    /// component.
    /// </summary>
    public void StartFuryMode()
    {
        furyState = EFuryState.FURY_INITING;

        if (timeCountDowner == null)
            timeCountDowner = furyUICountdownObject.AddComponent<TimeCountDowner>();

        ParseFuryData();

        if (furyTypeString == null) 
        {
            furyState = EFuryState.FURY_DESTROYED;
            furyUICountdownObject.SetActive(false);
            timeCountDowner.DestroyTimer();
            timeCountDowner = null;
            return;
        }

        SetFuryType();

        if (furyModeInstance != null)
            furyModeInstance.StartFuryModeType();
        SetUIBar();

        // Symbol.onSymbolEliminate is static, so this handler stays attached until DestroyFuryMode
        // removes it.
        Symbol.onSymbolEliminate += FuryModeAddCharge;

        furyState = EFuryState.FURY_CHARGING;


    }

    /// <summary>
    /// Copies the battle data values, so later changes to battleData do not reach a running fury
    /// mode. The one exception is ReCoverSuperChargePerSymbol.
    /// </summary>
    private void ParseFuryData() 
    {
        furyTypeString = BattleManager.Instance.battleData.furyType;
        chargePerSymbol = BattleManager.Instance.battleData.furyChargePerSymbol;
        superChargePerSymbol = BattleManager.Instance.battleData.furySuperChargePerSymbol;
        chargeTarget = BattleManager.Instance.battleData.furyChargeTarget;
        normalSpeed = BattleManager.Instance.battleData.furyNormalSpeed;
        furySpeed = BattleManager.Instance.battleData.furyFurySpeed;
        scoreFactor = BattleManager.Instance.battleData.furySoreFactor;
        extraElminateNumPerSymbol = BattleManager.Instance.battleData.furyEliminateNumber;
        extremeCombo = BattleManager.Instance.battleData.furyExtremeCombo;
    }

    /// <summary>
    /// Each added component gets a reference back to this controller so it can read the state and
    /// drain time. Any other string clears furyModeInstance.
    /// </summary>
    private void SetFuryType()
    {
        switch (furyTypeString)
        {
            case "FURY_SCORE":
                furyType = EFuryType.FURY_SCORE;
                furyModeInstance = gameObject.AddComponent<FuryModeScore>();
                furyModeInstance.SetFuryModeController(this);
                break;
            case "FURY_EXTRA":
                furyType = EFuryType.FURY_EXTRA;
                furyModeInstance = gameObject.AddComponent<FuryModeExtra>();
                furyModeInstance.SetFuryModeController(this);
                break;
            default:
                furyType = EFuryType.FURY_NULL;
                furyModeInstance = null;
                break;
        }
    }

    /// <summary>
    /// The timer is initialised with chargeTarget as its span, then LeftTime is forced to 0, so the
    /// bar starts empty and fills as symbols are eliminated.
    /// </summary>
    private void SetUIBar()
    {
        timeCountDowner.InitTimer(chargeTarget);
        timeCountDowner.StartTimer();
        timeCountDowner.SetCustomSpeed(normalSpeed);
        timeCountDowner.LeftTime = 0f;

        uiFuryBar.SetTimeCountDowner(timeCountDowner);
    }

    /// <summary>
    /// The DESTROYED guard makes repeated calls do nothing. QuitFuryMode runs first so the speed,
    /// visuals and music are restored before the timer is destroyed.
    /// </summary>
    public void DestroyFuryMode()
    {
        if (furyState != EFuryState.FURY_DESTROYED)
        {
            QuitFuryMode();
            furyState = EFuryState.FURY_DESTROYED;
            furyUICountdownObject.SetActive(false);
            if (timeCountDowner != null) timeCountDowner.DestroyTimer();
            timeCountDowner = null;
            Symbol.onSymbolEliminate -= FuryModeAddCharge;
            if (furyModeInstance != null)
                furyModeInstance.DestroyFuryModeType();
            furyModeInstance = null;
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// PAUSING makes UpdateFuryMode return early. Calling this twice without ResumeFuryMode saves
    /// PAUSING as the previous state, so a later resume stays paused.
    /// </summary>
    public void PauseFuryMode()
    {
        this.lastFuryState = furyState;
        furyState = EFuryState.FURY_PAUSING;
        if (timeCountDowner != null)
        {
            timeCountDowner.SetCustomSpeed(0);
        }
    }

    /// <summary>
    /// Puts back the pre-pause state before tearing down, then zeroes both speeds.
    /// </summary>
    public void ForceQuitGame() 
    {
        furyState = lastFuryState;
        DestroyFuryMode();
        normalSpeed = 0;
        furySpeed = 0;
        StopAllCoroutines();
    }

    /// <summary>
    /// Charging resumes at the normal speed, while fury keeps the speed at 0, as EnterFuryMode set
    /// it.
    /// </summary>
    public void ResumeFuryMode()
    {
        furyState = lastFuryState;
        if (timeCountDowner != null)
        {
            if (lastFuryState == EFuryState.FURY_CHARGING)
            {
                timeCountDowner.SetCustomSpeed(normalSpeed);
            }
            else if (lastFuryState == EFuryState.FURY_FURYING)
            {
                timeCountDowner.SetCustomSpeed(0);
            }
        }
    }

    /// <summary>
    /// The factor multiplies the current value, so changes stack. For example, two calls with 1.5
    /// give 2.25 times the base. Only StartFuryMode's ParseFuryData resets it.
    /// </summary>
    public void SetFuryChargePerSymbol(float factor)
    {
        this.chargePerSymbol *= factor;
    }

    public void SetSuperChargePerSymbol(float magnitude)
    {
        this.superChargePerSymbol = magnitude;
    }

    /// <summary>
    /// Reads the value from the current battle data again, undoing any SetSuperChargePerSymbol.
    /// </summary>
    public void ReCoverSuperChargePerSymbol() 
    {
        this.superChargePerSymbol = BattleManager.Instance.battleData.furySuperChargePerSymbol;
    }

    /// <summary>
    /// Outside fury, each symbol adds chargePerSymbol clamped to [0, chargeTarget]. For example,
    /// with a target of 10, a charge of 9.5 and 1 per symbol, the charge becomes 10. During fury, a
    /// negative super charge or an empty bar means no charge is added.
    /// </summary>
    private void FuryModeAddCharge(Symbol symbol, bool inChain, int sequence, bool isLastSymbol)
    {
        if (furyState != EFuryState.FURY_FURYING)
        {
            if (timeCountDowner != null)
            {
                timeCountDowner.AddIncrementTime(chargePerSymbol);
                timeCountDowner.LeftTime = Mathf.Clamp(timeCountDowner.LeftTime, 0f, chargeTarget);
            }

            lastCombo = BattleManager.Instance.cardController.eliminateSymbolNum;
        }
        else
        {
            if (timeCountDowner != null)
            {
                if (superChargePerSymbol < 0 || timeCountDowner.LeftTime <= 0f)
                    return;
                timeCountDowner.AddIncrementTime(superChargePerSymbol);
                timeCountDowner.LeftTime = Mathf.Clamp(timeCountDowner.LeftTime, 0f, chargeTarget);
            }
        }
    }

    public float GetExtraEliminateNumPerSymbol()
    {
        return this.extraElminateNumPerSymbol;
    }
    
    /// <summary>
    /// Requires the timer to exist. FuryModeExtra calls this once per extra-elimination pass during
    /// fury.
    /// </summary>
    public void DecreaseTime()
    {
        timeCountDowner.DecreaseTimeBy(furySpeed);
    }

    //--end
}
