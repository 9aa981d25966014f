/*
 * Drives the battle trick cycle as a state machine advanced by UpdateTrickSystem, which the owner
 * must call every frame. InitTrickSystem, allowed only from FREE, reads the battle data, adds one
 * Trick component per configured type and builds cumulative chances. StartTrickSystem then enters
 * BLOCKING with a random wait. When the wait expires, a roll picks a trick or none; a picked trick
 * is initialised and charges for trickAniTime. CastTrick then runs it for trickLength, and
 * StopTrick destroys it and starts a new wait. The Trick subclasses read their scene references
 * and settings from this component's fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrickManager : MonoBehaviour
{
    #region public enum
    /// <summary>
    /// FREE and STOPPED are idle, INITIALIZING lies between parsing and starting, and BLOCKING,
    /// CHARGING and RUNING form the repeating loop.
    /// </summary>
    public enum ETrickSystemState
    {
        INITIALIZING,
        RUNING,
        BLOCKING,
        CHARGING,
        FREE,
        STOPPED
    };
    #endregion

    /// <summary>
    /// Raised when a charged trick starts running.
    /// </summary>
    public event Callback onCastTrick;
    #region [public parameters]
    [HideInInspector]
    public ETrickSystemState trickState;
    /// <summary>
    /// The trick picked by the last roll; null while waiting or when the roll picked none.
    /// </summary>
    protected Trick currentTrick;
    /// <summary>
    /// Seconds left in the current state, counted down by UpdateTrickSystem.
    /// </summary>
    public float runingTime;
    public UIBossInBattle uiBossInBattle;
    #endregion

    #region private parameters
    [SerializeField]
    protected List<Trick> candidateTrickList;
    public float trickStart;
    public float trickRandom;
    /// <summary>
    /// Cumulative thresholds starting at 0, one longer than the configured chance list; built by
    /// ParseTrickData.
    /// </summary>
    private float[]  trickChance;
    public float trickAniTime;
    public float trickLength;
    #endregion
    #region  public get;set
    [Header("Basic")]
    // all tricks may use...
    [SerializeField]
    public GameObject backgroundCover;

    [Header("Ink")]
    // Ink Trick
    [SerializeField]
    public GameObject inkTopPrefab;
    public GameObject inkBottomPrefab;

    [Header("Color Filter")]
    // ColorFilter 
    [SerializeField][Range(0, 1)][Tooltip("the probability of a symbol")]
    private float symbolFilteredProbability;
    [SerializeField][Tooltip("the filtered color of a symbol")]
    private Color symbolFilteredColor;

    [Header("Scaled")]
    // Scale Trick
    [SerializeField][Range(0, 1)][Tooltip("the probability of a symbol")]
    private float symbolScaledProbability;

	[Header("Disable Switch Button")]
    // Disable Switch Button
    [SerializeField]
	private GameObject switchButton;
	[SerializeField]
	private GameObject iceImage;
    public ParticleSystem iceControl;

    [Header("Disable Dobble's skill")]
    // Disable Dobble's skill
    [SerializeField]
    UIDobbleInBattle _uiDobbleInBattle;
    [SerializeField]
    UIDobbleCharacterInBattle _uiDobbleCharacterInBattle;
    public DobbleSkillFreezeTrickIceCtrl dobbleIceVFXCtrl;


    public GameObject bigGhost;
    public GameObject darkRing;


    public float SymbolFilteredProbability
    {
        get { return symbolFilteredProbability; }
    }
    public Color SymbolFilteredColor
    {
        get { return symbolFilteredColor; }
    }

    public float SymbolScaledProbability
    {
        get { return symbolScaledProbability; }
    }

    /// <summary>
    /// Multiplies every wait computed by WaitToCharge; ParseTrickData resets it to 1.
    /// </summary>
    public float TrickIntervalMul = 1.0f;

	public GameObject SwitchButton
	{
		get{ return switchButton; }
	}
	public GameObject IceImage
	{
		get{ return iceImage; }
	}
    public UIDobbleInBattle uiDobbleInBattle
    {
        get { return this._uiDobbleInBattle; }
    }
    public UIDobbleCharacterInBattle uiDobbleCharacterInBattle
    {
        get { return this._uiDobbleCharacterInBattle; }
    }
    #endregion
    protected float multi = 1.0f;
    void Start()
    {
        CleanTrickSystem();
    }

    #region  public Methods
    /// <summary>
    /// Ignored unless the system is FREE. If the battle data has no trick types, the state returns
    /// to FREE; otherwise it stays INITIALIZING until StartTrickSystem.
    /// </summary>
    public virtual void InitTrickSystem(bool initTrickSymbol = false)
    {
        if (trickState != ETrickSystemState.FREE)
            return;
        CleanTrickSystem();
        trickState = ETrickSystemState.INITIALIZING;
        if (!ParseTrickData())
        {
            trickState = ETrickSystemState.FREE;
           return;
        }
    }

    /// <summary>
    /// Starts the trick system.
    /// </summary>
    public void StartTrickSystem()
    {
        if (trickState != ETrickSystemState.INITIALIZING)
            return;
        WaitToCharge();
    }

    /// <summary>
    /// Destroys every Trick component from a previous parse, so re-initialising does not stack
    /// components on this object.
    /// </summary>
    protected virtual void CleanTrickSystem()
    {
        trickState = ETrickSystemState.FREE;
        currentTrick = null;
        runingTime = 0.0f;
        foreach (Trick t in candidateTrickList)
        {
            Destroy(t);
        }
        candidateTrickList.Clear();
    }

    /// <summary>
    /// Leaves the system in STOPPED, from which InitTrickSystem will not run; RestartTrickTimeLine
    /// or DestroyTrickSystem bring it back.
    /// </summary>
    public void InterruptTrickSystem()
    {
        if (trickState == ETrickSystemState.FREE)
            return;
        if (currentTrick != null)
        {
            currentTrick.InterruptTrick();
            currentTrick = null;
        }
        if (uiDobbleInBattle.singgleSkillFullyChargedVFX != null)
            uiDobbleInBattle.singgleSkillFullyChargedVFX.Stop(true);
        if (uiBossInBattle != null)
            uiBossInBattle.StopTrick();
        trickState = ETrickSystemState.STOPPED;
    }

    public virtual void UpdateTrickSystem()
    {
        if(trickState == ETrickSystemState.RUNING)
        {
            // A state ends on the frame whose delta covers the remaining time. A running trick is
            // stopped only while global input is enabled; otherwise it keeps updating with
            // negative time and retries the next frame.
            if (runingTime <= Time.deltaTime)
            {
                if (MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
                    StopTrick();
            }
                
            if (currentTrick != null)
            {
                currentTrick.UpdateTrick();
            }
            runingTime -= Time.deltaTime;
        }
        // These checks are separate ifs, so a state entered earlier in this frame can be processed
        // again before the frame ends.
        if (trickState == ETrickSystemState.BLOCKING)
        {
            if (runingTime <= Time.deltaTime)
            {
                ChargeToCastTrick();
                return;
            }
            runingTime -= Time.deltaTime;
        }

        if (trickState == ETrickSystemState.CHARGING)
        {
            if (runingTime <= Time.deltaTime)
            {
                // Only TrickColorFilter waits for enabled input before casting;
                // TrickColorFilterPVP derives from Trick directly and is not held back here.
                if (currentTrick is TrickColorFilter)
                {
                    if (MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
                        CastTrick();
                }
                else
                {
                    CastTrick();
                }
            }
            runingTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Only logs; no state changes.
    /// </summary>
    public void PauseTrickSystem()
    {
        if (trickState == ETrickSystemState.FREE)
        {
            Debug.Log("TrickManager.cs:PauseTrickSystem()-->Trick is free");
            return;
        }
        Debug.Log("TrickManager.cs:PauseTrickSystem()-->The Trick is pause");
    }
    /// <summary>
    /// 强制退出游戏
    /// </summary>
    public void ForceQuitGame()
    {
        if (currentTrick != null)
        {
            currentTrick.InterruptTrick();
        }
        DestroyTrickSystem();
        trickState = ETrickSystemState.FREE;
    }
    
    public void ResumeTrickSystem()
    {
    }

    /// <summary>
    /// Works from any state but FREE, including STOPPED, and begins a fresh wait.
    /// </summary>
    public void RestartTrickTimeLine()
    {
        if (trickState == ETrickSystemState.FREE)
        {
            Debug.Log("TrickManager.cs:RestartTrickTimeLine()-->Trick is free");
            return;
        }
        WaitToCharge();
        Debug.Log("TrickManager.cs:RestartTrickTimeLine()-->The Trick timeline is Restart");
    }

    /// <summary>
    /// Destroys the active trick, stops the charge visuals and returns to FREE through
    /// CleanTrickSystem.
    /// </summary>
    public void DestroyTrickSystem()
    {
        if (currentTrick != null)
        {
            currentTrick.DestroyTrick();
        }
        if (uiDobbleInBattle != null)
        {
            if (uiDobbleInBattle.singgleSkillFullyChargedVFX != null)
                uiDobbleInBattle.singgleSkillFullyChargedVFX.Stop(true);
        }

        if(uiBossInBattle != null)
            uiBossInBattle.StopTrick();
        CleanTrickSystem();
    }
    #endregion
    #region protected method
    /// <summary>
    /// Changes the trick length.
    /// </summary>
    /// <param name="mul">Length multiplier.</param>
    public virtual void ChangeTrickLength(float mul)
    {
        this.multi = mul;
        // Scales the current length, so calls compound: 10 s with 1.5 and then 2 becomes 30 s,
        // until ParseTrickData reloads it from battle data.
        this.trickLength *= this.multi;
    }
    protected void WaitToCharge()
    {
        // With trickStart 10, trickRandom 3 and a multiplier of 1, the wait falls between 7 and 13
        // s.
        runingTime = (trickStart + Random.Range(-trickRandom, trickRandom)) * TrickIntervalMul;
        trickState = ETrickSystemState.BLOCKING;
    }

    /// <summary>
    /// 块 ---> 充能
    /// 充能周期结束后，精灵开始减速闪烁，并随机决定
    /// 释放何种效果
    /// </summary>
    protected void ChargeToCastTrick()
    {
        // With thresholds [0, 0.25, 0.5], a roll of 0.2 picks candidate 0 and 0.4 picks candidate
        // 1. A roll of 0.7 matches no band, so nothing is charged and a new wait starts. Bands
        // pair with candidateTrickList by position.
        float probability = Random.Range(0.0f, 1.0f);
        for (int i = 0; i < trickChance.Length - 1; i++)
        {
            if (probability >= trickChance[i] && probability <= trickChance[i + 1])
            {
                currentTrick = candidateTrickList[i];
                currentTrick.InitTrick(this);
                // Charging lasts trickAniTime before CastTrick runs.
                runingTime = trickAniTime;
                trickState = ETrickSystemState.CHARGING;
                if (uiDobbleInBattle.singgleSkillFullyChargedVFX != null)
                    uiDobbleInBattle.singgleSkillFullyChargedVFX.Play(true);

                if (uiBossInBattle != null)
                    uiBossInBattle.Charge();

                return;
            }
        }

        WaitToCharge();
		currentTrick = null;
    }

    /// <summary>
    /// Starts the running phase; onCastTrick listeners fire only after the state and timer are set.
    /// </summary>
    protected virtual void CastTrick()
    {
        trickState = ETrickSystemState.RUNING;
        runingTime = trickLength;
        if (onCastTrick != null)
            onCastTrick();
        if (uiDobbleInBattle.singgleSkillFullyChargedVFX != null)
            uiDobbleInBattle.singgleSkillFullyChargedVFX.Stop(true);

        if (uiBossInBattle != null)
            uiBossInBattle.CastTrick();
    }

    /// <summary>
    /// Does nothing when no trick is current, and the state is then left as it was.
    /// </summary>
    protected virtual void StopTrick()
    {
        if (currentTrick != null)
        {
            currentTrick.DestroyTrick();

            WaitToCharge();
            currentTrick = null;

            if (uiBossInBattle != null)
                uiBossInBattle.StopTrick();
        }

    }
    #endregion

    protected virtual bool ParseTrickData()
    {
        // Returns false, leaving the trick list untouched, when the battle has no trick types.
        int[] inTrickArray = BattleManager.Instance.battleData.trickType;
        if (inTrickArray == null || inTrickArray.Length == 0)
            return false;
        candidateTrickList = new List<Trick>(inTrickArray.Length + 2);
        for (int i = 0; i < inTrickArray.Length; i++)
        {
            Trick tmp = SwitchTrickType(inTrickArray[i]);
            if (tmp != null)
                candidateTrickList.Add(tmp);
        }
        trickStart = BattleManager.Instance.battleData.trickStart;
        trickLength = BattleManager.Instance.battleData.trickLength;
        trickRandom = BattleConfigs.GetValue<float>("TrickRandom");
        trickAniTime = BattleConfigs.GetValue<float>("TrickAniTime");
        TrickIntervalMul = 1.0f;

        float noTrickChange = BattleManager.Instance.battleData.noTrickChange;
        float[] trickChanceInput = BattleManager.Instance.battleData.trickChance;
        // Chances [1, 1] with noTrickChange 2 give a sum of 4 and thresholds [0, 0.25, 0.5], so
        // the remaining half of the rolls charges nothing.
        trickChance = new float[trickChanceInput.Length + 1];
        trickChance[0] = 0;

        float sum = 0.0f;
        foreach (float c in trickChanceInput)
        {
            sum += c;
        }
        sum += noTrickChange;
        for (int i = 1; i < trickChance.Length; ++i)
        {
            trickChance[i] = trickChanceInput[i - 1] / sum;
            trickChance[i] = trickChance[i - 1] + trickChance[i];
        }
        return true;
    }

    /// <summary>
    /// Adds the trick as a component on this GameObject; unknown type numbers are logged and return
    /// null, which ParseTrickData skips.
    /// </summary>
    protected virtual Trick SwitchTrickType(int index)
    {
        Trick trick = null;
        switch(index)
        {
            case 1: //ink
                trick = gameObject.AddComponent<TrickInk>();
                break;
            case 2: //color filter
                trick = gameObject.AddComponent<TrickColorFilter>();
                break;
            case 3: // scale
                trick = gameObject.AddComponent<TrickScale>();
                break;
            case 4: // disable switch
                trick = gameObject.AddComponent<TrickDisableSwitch>();
                break;
			case 5: //disable Dobble's skill
				trick = gameObject.AddComponent<TrickDisableSkill>();
				break;
            default:
                Debug.LogError("TrickManager.cs:ParseTrickType()-->index of trickType is illegal");
                trick = null;
                break;
        }
        return trick;
    }


}
