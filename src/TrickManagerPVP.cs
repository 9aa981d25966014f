/*
 * Runs the player's side of the PVP trick system. Candidate tricks are built from the first
 * in-battle dobble's trick IDs. A collector UI lights up as trick symbols are collected, and once
 * enough are collected while BLOCKING, one random candidate is cast. UpdateTrickSystem drives the
 * state each frame. CastTrick shows a ghost and a dark ring over the target card at once, starts
 * the chosen trick only after _ghostShowTime through a coroutine, and empties the collector half a
 * second later. StopTrick ends the trick and removes the visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrickManagerPVP : TrickManager
{
    [Header("Trick")]
    [SerializeField]
    protected GameObject trickCollectorPrefab;
    [SerializeField]
    protected Vector3 collector_local_position;
    [HideInInspector]
    protected int _collectTrickSymbolNum = 0;
    [HideInInspector]
    public bool _isPlayerTrick = false;

    [HideInInspector]
    public UITrickSymbolCollector _dobbleTrickCollector;

    public TrickSymbolManager _trickSymbolManager;
    /// <summary>
    /// Copied from the current trick property's trickSymbolNum at init; it is both the cast
    /// threshold and the clamp ceiling of CollectTrickSymbolNum.
    /// </summary>
    protected int _requiredTrickSymbolNum;

    /// <summary>
    /// Set by ParseTrickData to the first candidate's property, then replaced by the randomly
    /// chosen trick's property in CastTrick; duration and aiTimeMulti are read from it.
    /// </summary>
    protected DobbleTrickProperty _currentTrickProperty;
    protected GameObject darkRingIns = null;
    protected GameObject bigGhostIns = null;

    /// <summary>
    /// Seconds to wait after init before the hidden collector is shown.
    /// </summary>
    private float _delayDisplayCollectorTime = 3f;
    /// <summary>
    /// The ghost plays for this long before the trick takes effect, and it is also added to
    /// runingTime, so the effect itself still lasts duration * multi.
    /// </summary>
    private const float _ghostShowTime = 0.8f;
    /// <summary>
    /// Chosen in CastTrick and promoted to currentTrick only when DelayCastTrickEffect's wait ends.
    /// </summary>
    private Trick _pendingTrick = null;

    public static int TRICK_SYMBOL_ID = -100;
    public static int TRICK_LIMIT_MIN_LEVEL = 5;

    #region property
    public int CollectTrickSymbolNum
    {
        get { return _collectTrickSymbolNum; }
        // Writes are dropped while no collector exists, so counts set before InitTrickSystem are
        // lost. Values are clamped, e.g. with 5 required, 7 stores 5 and -1 stores 0, and the
        // collector lights that many items.
        set
        {
            if(_dobbleTrickCollector != null)
            {
                _collectTrickSymbolNum = Mathf.Clamp(value, 0, _requiredTrickSymbolNum);
                _dobbleTrickCollector.LightItemsByCollectNum(_collectTrickSymbolNum);
            }
        }
    }
    public DobbleTrickProperty CurrentTrickProperty
    {
        get { return _currentTrickProperty;}
    }
    #endregion

    #region MonoBehaviour
    // Use this for initialization
    void Start ()
    {

    }
	#endregion

    #region public
    /// <summary>
    /// Passing initTrickSymbol = true skips the delayed display, so the collector stays inactive as
    /// far as this class is concerned; the trick symbols are initialised either way.
    /// </summary>
    public override void InitTrickSystem(bool initTrickSymbol = false)
    {
        base.InitTrickSystem();
        InitAssets();
        
        // Reads _currentTrickProperty, so the base init must already have filled it; otherwise
        // this line throws.
        _requiredTrickSymbolNum = _currentTrickProperty.trickSymbolNum;
        GameObject dobbleCollector = GameObject.Instantiate(trickCollectorPrefab);
        // Parents the collector under the in-battle dobble UI, so the localPosition set below is
        // relative to that UI.
        dobbleCollector.transform.SetParent(DobbleInBattle.instance.uidobbleInBattle.gameObject.transform);
        dobbleCollector.transform.localScale = Vector3.one;
        dobbleCollector.transform.localPosition = BattleManager.Instance.battleData.battleUiData.myTrickCollect_LocPos;
        dobbleCollector.name = "TrickCollectorPlayer";
        
        _dobbleTrickCollector = dobbleCollector.GetComponent<UITrickSymbolCollector>();
        _dobbleTrickCollector.InitDobbleTrick(_requiredTrickSymbolNum);
        // Kept hidden until DelayDisplayDobbleCollector activates it.
        _dobbleTrickCollector.gameObject.SetActive(false);

        if(!initTrickSymbol)
        {
            StartCoroutine(DelayDisplayDobbleCollector());
        }
        _trickSymbolManager.InitTrickSymbol(BattleManager.Instance.battleData);
    }
    #endregion

    #region private
    void InitAssets()
    {
        // Looks up the cover by path relative to BattleManager's parent; if the path is missing,
        // .gameObject throws. Tricks such as TrickScale take backgroundCover from the manager.
        Transform bgCoverTransform = BattleManager.Instance.gameObject.transform.parent.Find("Background/BackgroudCover");
        backgroundCover = bgCoverTransform.gameObject;
        Debugger.Log("InitAssets end");
    }

    /// <summary>
    /// The null check after the wait also catches a collector destroyed by CleanTrickSystem during
    /// the delay, because Unity's == treats destroyed objects as null.
    /// </summary>
    protected IEnumerator DelayDisplayDobbleCollector()
    {
        yield return new WaitForSeconds(_delayDisplayCollectorTime);
        if (_dobbleTrickCollector != null)
        {
            _dobbleTrickCollector.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only the first dobble in the list is read. Each trick ID becomes a component through
    /// SwitchTrickType, IDs it rejects are skipped, and each kept trick's property is looked up by
    /// (ID, dobble level). Returns false when there is no dobble or no IDs.
    /// </summary>
    protected override bool ParseTrickData()
    {
        if (DobbleInBattle.instance.dobbleInBattleList.Count < 1)
            return false;
        DobbleCharacter dobble = DobbleInBattle.instance.dobbleInBattleList[0];
        List<int> dobbleTrickIDList = dobble.property.ownTrickID;

        if (dobbleTrickIDList == null || dobbleTrickIDList.Count == 0)
            return false;

        candidateTrickList = new List<Trick>(dobbleTrickIDList.Count + 2);
        for (int i = 0; i < dobbleTrickIDList.Count; i++)
        {
            Trick trick = SwitchTrickType(dobbleTrickIDList[i]);
            if (trick != null)
            {
                Trick_ID_Level trick_id_level = new Trick_ID_Level(dobbleTrickIDList[i], dobble.property.level);
                DobbleTrickProperty trickProperty = new DobbleTrickProperty();
                // TryGetValue overwrites trickProperty in every case; on a missing key it becomes
                // the type's default value, not the instance created above.
                DobbleDataManager.instance.dobbleTrickDictionary.TryGetValue(trick_id_level, out trickProperty);
                trick.TrickProperty = trickProperty;
                candidateTrickList.Add(trick);
            }
        }
        // The first candidate's property serves as the current one until a cast picks another;
        // InitTrickSystem takes the required symbol count from it.
        _currentTrickProperty = candidateTrickList[0].TrickProperty;
        return true;
    }

    /// <summary>
    /// Each call adds a new component to this GameObject, so parsing twice adds the trick
    /// components again. IDs 1001–1005 map to the five trick types; any other ID logs an error and
    /// yields null.
    /// </summary>
    protected override Trick SwitchTrickType(int index)
    {
        Trick trick = null;
        switch (index)
        {
            case 1001://symbol ink
                trick = gameObject.AddComponent<TrickInkPVP>();
                break;
            case 1002://symbol filter
                trick = gameObject.AddComponent<TrickColorFilterPVP>();
                break;
            case 1003://scale
                trick = gameObject.AddComponent<TrickScalePVP>();
                break;
            case 1004://random switch
                trick = gameObject.AddComponent<TrickDisableSwitch>();
                break;
            case 1005://skill disable
                trick = gameObject.AddComponent<TrickDisableSkill>();
                break;
            default://error
                Debug.LogError("TrickManager.cs:ParseTrickType()-->index of trickType is illegal");
                trick = null;
                break;
        }
        return trick;
    }

    public override void UpdateTrickSystem()
    {
        if (trickState == ETrickSystemState.RUNING)
        {
            // runingTime <= deltaTime means that subtracting this frame's time would reach zero or
            // below. If input is not enabled then, the trick keeps running, and the stop is
            // retried every frame because runingTime only shrinks further.
            if (runingTime <= Time.deltaTime)
            {
                if (GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
                    StopTrick();
            }
            if (currentTrick != null)
            {
                currentTrick.UpdateTrick();
            }
            // The decrement comes after the check, so the stop fires on the frame before
            // runingTime turns non-positive.
            runingTime -= Time.deltaTime;
        }
        if (trickState == ETrickSystemState.BLOCKING)
        {
            //blocking
            if (_collectTrickSymbolNum >= _requiredTrickSymbolNum)
            {
                //cast
                _isPlayerTrick = true;
                // The opponent subclass runs the same check but sets _isPlayerTrick to false
                // first.
                CastTrick();
            }
        }
        if (trickState == ETrickSystemState.CHARGING)
        {
            //charging
        }
    }

    protected override void CastTrick()
    {
        // Switching to RUNING first stops the BLOCKING branch from casting again on the next
        // frame.
        trickState = ETrickSystemState.RUNING;
        if (candidateTrickList.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so with 3 candidates the
            // index is 0, 1 or 2, each equally likely.
            _pendingTrick = candidateTrickList[UnityEngine.Random.Range(0, candidateTrickList.Count)];
            _currentTrickProperty = _pendingTrick.TrickProperty;
        }
        // Only a player trick changes the AI's speed; StopTrick calls ResetSpeed to undo it.
        if(_isPlayerTrick)
        BattleManager.Instance.aiController.TrickAiMulti(_currentTrickProperty.aiTimeMulti);
        //reset the running time
        runingTime = _currentTrickProperty.duration * multi + _ghostShowTime;
        //initial trick length
        trickLength = runingTime;

        if (_isPlayerTrick)
        {
            BattleManager.Instance.trackCollectionInfo.playerTricksTriggered++;
        }
        else
        {
            BattleManager.Instance.trackCollectionInfo.aiTricksTriggered++;
        }

        GenerateBigTrick();
        GenerateDarkRing();
        CollectAiPVPInfo();
        // Both coroutines run in parallel, so after 0.5 s the collector is reset, and after 0.8 s
        // the chosen trick starts.
        StartCoroutine(DelayCastTrickEffect());
        StartCoroutine(DelayInvisibleTrickCollector());
    }

    /// <summary>
    /// Until the wait ends, currentTrick is still null after an earlier StopTrick, so
    /// UpdateTrickSystem only counts time down. InitTrick receives this manager, and the tricks
    /// read CurrentTrickProperty from it.
    /// </summary>
    IEnumerator DelayCastTrickEffect()
    {
        yield return new WaitForSeconds(_ghostShowTime);
        if (candidateTrickList.Count > 0)
        {
            currentTrick = _pendingTrick;
            _currentTrickProperty = currentTrick.TrickProperty;
            currentTrick.InitTrick(this);
        }
    }

    IEnumerator DelayInvisibleTrickCollector()
    {
        yield return new WaitForSeconds(0.5f);

        // Writes the field directly, bypassing the clamping setter, then reinitialises the
        // collector so that its lit items are cleared.
        _collectTrickSymbolNum = 0;
        _dobbleTrickCollector.InitDobbleTrick(_requiredTrickSymbolNum);
    }

    /// <summary>
    /// A player trick places the ghost on the opponent's card at size 0.45; otherwise it goes on
    /// the first card in cardList. Both are destroyed after 1.3 s unless StopTrick removes them
    /// sooner.
    /// </summary>
    void GenerateBigTrick()
    {
        bigGhostIns = null;
        if (_isPlayerTrick) {
            bigGhostIns = GameObject.Instantiate(bigGhost);
            bigGhostIns.transform.position = (BattleManager.Instance.cardController as CardControllerAiPVP).cardOpponent.transform.position;
            TrickBigGhostCtrl trickGhost = bigGhostIns.GetComponent<TrickBigGhostCtrl>();
            trickGhost.SetSize(0.45f);
            GameObject.Destroy(bigGhostIns, 1.3f);
        }
        else { 
            bigGhostIns = GameObject.Instantiate(bigGhost);
            bigGhostIns.transform.position = BattleManager.Instance.cardController.cardList[0].transform.position;
            GameObject.Destroy(bigGhostIns, 1.3f);
        }
    }

    /// <summary>
    /// Same placement as the ghost. The particle start size is scaled by 0.45 on the opponent's
    /// card or by 0.9 on the player's card, and the ring lives for trickLength seconds.
    /// </summary>
    void GenerateDarkRing()
    {
        darkRingIns = null;
        if (_isPlayerTrick)
        {
            darkRingIns = GameObject.Instantiate(darkRing);
            darkRingIns.transform.position = (BattleManager.Instance.cardController as CardControllerAiPVP).cardOpponent.transform.position;
            ParticleSystem ps = darkRingIns.GetComponent<ParticleSystem>();
            ps.startSize = ps.startSize * 0.45f;
            GameObject.Destroy(darkRingIns, trickLength);
        }
        else
        {
            darkRingIns = GameObject.Instantiate(darkRing);
            darkRingIns.transform.position = BattleManager.Instance.cardController.cardList[0].transform.position;
            ParticleSystem ps = darkRingIns.GetComponent<ParticleSystem>();
            ps.startSize = ps.startSize * 0.9f;
            GameObject.Destroy(darkRingIns, trickLength);
        }
    }

    /// <summary>
    /// Does nothing while no trick is in effect. Otherwise it destroys the trick, moves on through
    /// WaitToCharge, clears currentTrick, restores the AI speed and removes the visuals early.
    /// </summary>
    protected override void StopTrick()
    {
        if (currentTrick != null)
        {
            currentTrick.DestroyTrick();
            WaitToCharge();
            currentTrick = null;

            if(uiBossInBattle != null)
            {
                uiBossInBattle.StopTrick();
            }

            BattleManager.Instance.aiController.ResetSpeed();

            // The null checks also skip visuals that Destroy has already removed on its timer.
            if(darkRingIns != null)
                GameObject.Destroy(darkRingIns);
            if (bigGhostIns != null)
                GameObject.Destroy(bigGhostIns);
        }
    }

    /// <summary>
    /// Also destroys the collector UI, so InitTrickSystem must run again before the collector can
    /// be used.
    /// </summary>
    protected override void CleanTrickSystem()
    {
        base.CleanTrickSystem();
        _isPlayerTrick = false;
        _collectTrickSymbolNum = 0;

        if (_dobbleTrickCollector != null)
            GameObject.Destroy(_dobbleTrickCollector.gameObject);

    }

    /// <summary>
    /// Also removes the trick symbols that InitTrickSystem set up.
    /// </summary>
    public void ForceQuitGame()
    {
        base.ForceQuitGame();
        _trickSymbolManager.DestroyTrickSymbol();
    }

    /// <summary>
    /// Counts player-cast tricks into the AI's collected info and skips this when no AI controller
    /// exists.
    /// </summary>
    protected void CollectAiPVPInfo()
    {
        if(_isPlayerTrick)
        {
            if (BattleManager.Instance.aiController != null)
            {
                BattleManager.Instance.aiController.aiCollectedInfo.trickTriggerNum++;
            }
        }
    }
    #endregion
}
