/*
 * Mirrors TrickManagerPVP for the opponent's dobble. It reads tricks from oppoDobbleInBattleList,
 * places its collector at the opponent's UI position, and casts with _isPlayerTrick false, so the
 * shared cast code aims the ghost, the ring and the trick at the player's side. Its own init
 * replaces the base flow: it cleans up, borrows the boss UI from BattleManager's main trick
 * manager, and falls back to FREE when the dobble has no tricks. Cast and stop also tell that boss
 * UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrickManagerPVPOpponent : TrickManagerPVP
{
    #region publik
    /// <summary>
    /// Unlike the parent, it always shows the collector after the delay, and it initialises the
    /// trick symbols only when initTrickSymbol is true.
    /// </summary>
    public override void InitTrickSystem(bool initTrickSymbol = false)
    {
        // Destroys any collector left from an earlier init before a new one is created.
        CleanTrickSystem();
        trickState = ETrickSystemState.INITIALIZING;
        // Shares the boss UI reference held by BattleManager's main trick manager.
        uiBossInBattle = BattleManager.Instance.trickManager.uiBossInBattle;
        if (!ParseTrickData())
        {
            // In FREE no collector is created, and UpdateTrickSystem has no branch for this state,
            // so nothing more happens.
            trickState = ETrickSystemState.FREE;
            return;
        }
        _requiredTrickSymbolNum = _currentTrickProperty.trickSymbolNum;

        GameObject opDobbleCollector = GameObject.Instantiate(trickCollectorPrefab);
        opDobbleCollector.transform.SetParent(DobbleInBattle.instance.uidobbleInBattle.gameObject.transform);
        opDobbleCollector.transform.localScale = Vector3.one;
        opDobbleCollector.transform.localPosition = BattleManager.Instance.battleData.battleUiData.oppoTrickCollect_LocPos;
        opDobbleCollector.name = "TrickCollectorOpponent";

        _dobbleTrickCollector = opDobbleCollector.GetComponent<UITrickSymbolCollector>();
        _dobbleTrickCollector.InitDobbleTrick(_requiredTrickSymbolNum);
        _dobbleTrickCollector.gameObject.SetActive(false);

        StartCoroutine(DelayDisplayDobbleCollector());

        if(initTrickSymbol)
        {
            _trickSymbolManager.InitTrickSymbol(BattleManager.Instance.battleData);
        }
    }

    /// <summary>
    /// Same candidate building as the parent, fed by the opponent's first dobble and its level.
    /// </summary>
    protected override bool ParseTrickData()
    {
        if (DobbleInBattle.instance.oppoDobbleInBattleList.Count < 1)
            return false;
        DobbleCharacter dobble = DobbleInBattle.instance.oppoDobbleInBattleList[0];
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
                DobbleDataManager.instance.dobbleTrickDictionary.TryGetValue(trick_id_level, out trickProperty);
                trick.TrickProperty = trickProperty;
                candidateTrickList.Add(trick);
            }
        }
        _currentTrickProperty = candidateTrickList[0].TrickProperty;
        return true;
    }

    /// <summary>
    /// Same state handling as the parent's update; the only difference is that the cast is marked
    /// as the opponent's.
    /// </summary>
    public override void UpdateTrickSystem()
    {
        if (trickState == ETrickSystemState.RUNING)
        {
            if (runingTime <= Time.deltaTime)
            {
                if (GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
                    StopTrick();
            }
            if (currentTrick != null)
            {
                currentTrick.UpdateTrick();
            }
            runingTime -= Time.deltaTime;
        }
        if (trickState == ETrickSystemState.BLOCKING)
        {
            //blocking
            if (_collectTrickSymbolNum >= _requiredTrickSymbolNum)
            {
                //cast
                _isPlayerTrick = false;
                CastTrick();
            }
        }
        if (trickState == ETrickSystemState.CHARGING)
        {
            //charging
        }
    }

    /// <summary>
    /// The boss UI is told after the shared cast has already set RUNING and started the coroutines.
    /// </summary>
    protected override void CastTrick()
    {
        base.CastTrick();
        if (uiBossInBattle != null)
        {
            uiBossInBattle.CastTrick();
        }
    }

    /// <summary>
    /// When a trick was running, base.StopTrick has already called uiBossInBattle.StopTrick, so in
    /// that case the boss UI receives the call twice.
    /// </summary>
    protected override void StopTrick()
    {
        base.StopTrick();
        if (uiBossInBattle != null)
        {
            uiBossInBattle.StopTrick();
        }
    }
    #endregion
}
