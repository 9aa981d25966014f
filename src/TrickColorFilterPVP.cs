/*
 * Recolours symbols for one trick in player-versus-player battles, limited to one side. When the
 * trick belongs to the player, it targets the opponent card's symbols; otherwise it targets the
 * local symbolListA. Every target is recorded in changeList, so DestroyTrick resets exactly those
 * and then clears the list. After the cast it listens for symbols finishing their flight and
 * filters new arrivals on the targeted card with the same probability. The manager must be a
 * TrickManagerPVP, because InitTrick, CastTrick and the flight handler all cast it to that type.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrickColorFilterPVP : Trick
{

    protected float symbolFilteredProbability;
    protected Color symbolFilteredColor;
    /// <summary>
    /// Symbols this cast may have recoloured, both the targets from the cast and later arrivals;
    /// this is the only set DestroyTrick resets.
    /// </summary>
    private List<GameObject> changeList = new List<GameObject>(15);
    

    public float SymbolFilteredProbability
    {
        get { return symbolFilteredProbability; }
        set
        {
            if (value >= 0.0f && value <= 1.0f)
            {
                symbolFilteredProbability = value;
            }
            else
            {
                symbolFilteredProbability = 0.5f;
                Debug.LogError("TrickColorFilter.cs:DestroyTrick()-->Wrong SymbolFiltedNum: " + value.ToString());
            }
        }
    }


    #region overriders
    #region public
    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);
        // The probability comes from the current PVP trick property rather than the manager's
        // inspector value; the colour still comes from the manager.
        SymbolFilteredProbability = (manager as TrickManagerPVP).CurrentTrickProperty.trickPara;
        symbolFilteredColor = manager.SymbolFilteredColor;

    }

    public override void DestroyTrick()
    {
        base.DestroyTrick();

        for(int i = 0; i < changeList.Count; i++)
        {
            if(changeList[i] != null)
            {
                changeList[i].GetComponent<Symbol>().ResetSymbolColor();
            }
            
        }
        changeList.Clear();
        Symbol.onSymbolFlyCompleted -= onSymbolFlyCompletedColorFilterTrick;
    }

    public override void InterruptTrick()
    {
        base.InterruptTrick();

        DestroyTrick();
    }
    #endregion
    #region protected

    protected override void CastTrick()
    {
        base.CastTrick();
        AudioManager.Instance.PlaySFX("SFX_SHADOW");
        TrickManagerPVP trickManagerPVP = trickManager as TrickManagerPVP;
        if(trickManagerPVP._isPlayerTrick)
        {
            // For the player's own trick the opponent's card is the target, so that card's whole
            // symbol list is added.
            changeList.AddRange((BattleManager.Instance.cardController as CardControllerAiPVP_2).cardOpponent.GetComponent<Card>().symbolList);
        }
        else
        {
            changeList.AddRange(BattleManager.Instance.cardController.symbolListA);
        }
        
        
        Symbol symbol = null;
        for (int i = 0; i < changeList.Count; i++)
        {
            // The roll comes before the null and active checks, so every list entry consumes one
            // random draw; missing, inactive or already colour-tricked symbols are then skipped.
            if (Random.Range(0.0f, 1.0f) <= symbolFilteredProbability && changeList[i] != null && changeList[i].activeInHierarchy)
            {
                symbol = changeList[i].GetComponent<Symbol>();
                if(symbol != null && !symbol.IsColorTrick)
                {
                    symbol.CastColorTrick(symbolFilteredColor);
                }
            }
        }

        Symbol.onSymbolFlyCompleted += onSymbolFlyCompletedColorFilterTrick;
    }


    /// <summary>
    /// Handles symbols that land while the trick runs. Only cardIndex 3 counts for the player's
    /// trick and only 0 otherwise. Each filtered symbol is appended to changeList so it is reset on
    /// destroy.
    /// </summary>
    protected void onSymbolFlyCompletedColorFilterTrick(Symbol symbol)
    {
        TrickManagerPVP trickManagerPVP = trickManager as TrickManagerPVP;
        if (trickManagerPVP._isPlayerTrick)
        {
            if (Random.Range(0.0f, 1.0f) <= symbolFilteredProbability && symbol != null && !symbol.IsColorTrick
                && symbol.cardIndex == 3)
            {
                symbol.CastColorTrick(symbolFilteredColor);
                changeList.Add(symbol.gameObject);
            }
        }
        else
        {
            if (Random.Range(0.0f, 1.0f) <= symbolFilteredProbability && symbol != null && !symbol.IsColorTrick
               && symbol.cardIndex == 0)
            {
                symbol.CastColorTrick(symbolFilteredColor);
                changeList.Add(symbol.gameObject);
            }
        }
        
    }
    #endregion
    #endregion
}
