/*
 * PVP scale trick that targets one side's symbols, depending on who cast it. A player trick
 * affects the symbols on the opponent's card, and an opponent trick affects symbolListA. Each
 * symbol scales with probability trickPara after a random 0–0.5 s delay. Symbols that finish
 * flying onto the targeted card during the trick are rolled as well. changeList records the
 * targeted card's symbols and the later ones, so DestroyTrick resets exactly those.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrickScalePVP : Trick
{
    float symbolScaledProbability = 0f;
    /// <summary>
    /// Filled in CastTrick and in the fly-completed handler; it is emptied in DestroyTrick so a
    /// later cast starts fresh.
    /// </summary>
    List<GameObject> changeList = new List<GameObject>(15);

    public float SymbolScaledProbability
    {
        get { return symbolScaledProbability; }
        set
        {
            // Values outside [0, 1] fall back to 0.5 and are logged.
            if (value >= 0 && value <= 1)
                symbolScaledProbability = value;
            else
            {
                symbolScaledProbability = 0.5f;
                Debug.LogError("TrickColorFilter.cs:DestroyTrick()-->Wrong SymbolFiltedNum: " + value);
            }
        }
    }

    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);
        // The manager's DelayCastTrickEffect sets its current property to this trick's property
        // before calling InitTrick, so trickPara is this trick's own parameter.
        SymbolScaledProbability = (manager as TrickManagerPVP).CurrentTrickProperty.trickPara;
    }

    public override void DestroyTrick()
    {
        base.DestroyTrick();

        // Resets every symbol recorded in changeList, including those that were never picked,
        // which is harmless because setting false on them changes nothing.
        for (int i = 0; i < changeList.Count; i++)
        {
            if(changeList[i] != null)
            {
                changeList[i].GetComponent<Animator>().SetBool("scaleDown", false);
            }
        }
        changeList.Clear();

        // The event is static, so without unsubscribing it would keep a reference to this
        // component and go on scaling symbols after the trick ends.
        Symbol.onSymbolFlyCompleted -= onSymbolFlyCompletedColorFilterTrick;
        StopAllCoroutines();
    }

    public override void InterruptTrick()
    {
        base.InterruptTrick();
        DestroyTrick();
    }

    protected override void CastTrick()
    {
        AudioManager.Instance.PlaySFX("SFX_CHANGESCALE");
        base.CastTrick();

        TrickManagerPVP temp = trickManager as TrickManagerPVP;
        // The manager's flag decides the target: a player trick hits the opponent's card.
        if (temp._isPlayerTrick)
        {
            changeList.AddRange((BattleManager.Instance.cardController as CardControllerAiPVP_2).cardOpponent.GetComponent<Card>().symbolList);
        }
        else
        {
            changeList.AddRange(BattleManager.Instance.cardController.symbolListA);
        }

        for (int i = 0; i < changeList.Count; i++)
        {
            // Random.Range with floats includes both ends; with a probability of 0.4 about 40% of
            // the symbols are scheduled.
            if (UnityEngine.Random.Range(0, 1f) <= symbolScaledProbability)
            {
                bool delegatedYet = changeList[i] != null && !changeList[i].GetComponent<Animator>().GetBool("scaleDown");
                if (changeList[i] != null && delegatedYet)
                {
                    // A random delay of up to 0.5 s staggers the animations so the symbols do not
                    // all scale together.
                    StartCoroutine(DelayStartAnimation(changeList[i], UnityEngine.Random.Range(0, 0.5f)));
                }
            }
        }

        Symbol.onSymbolFlyCompleted += onSymbolFlyCompletedColorFilterTrick;
    }

    /// <summary>
    /// Rolls each symbol that finishes flying onto the targeted card: cardIndex 3 for a player
    /// trick, 0 for an opponent trick. Scaled symbols join changeList so DestroyTrick resets them.
    /// </summary>
    private void onSymbolFlyCompletedColorFilterTrick(Symbol symbol)
    {
        TrickManagerPVP temp = trickManager as TrickManagerPVP;
        if (temp._isPlayerTrick)
        {
            if (UnityEngine.Random.Range(0, 1f) <= symbolScaledProbability
                    && symbol != null && symbol.cardIndex == 3)
            {
                // The symbol is known to be non-null here from the condition above, so only the
                // animation state is checked.
                bool delegatedYet = !symbol.GetComponent<Animator>().GetBool("scaleDown");
                if (delegatedYet)
                {
                    StartCoroutine(DelayStartAnimation(symbol, UnityEngine.Random.Range(0, 0.5f)));
                    changeList.Add(symbol.gameObject);
                }
            }
        }
        else
        {
            if (UnityEngine.Random.Range(0, 1f) <= symbolScaledProbability
                    && symbol != null && symbol.cardIndex == 0)
            {
                bool delegatedYet = !symbol.GetComponent<Animator>().GetBool("scaleDown");
                if (delegatedYet)
                {
                    StartCoroutine(DelayStartAnimation(symbol, UnityEngine.Random.Range(0, 0.5f)));
                    changeList.Add(symbol.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// The symbol is checked after the wait because it may have been destroyed in the meantime.
    /// </summary>
    private IEnumerator DelayStartAnimation(GameObject symbol, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (symbol)
        {
            symbol.GetComponent<Animator>().SetBool("scaleDown", true);
        }
    }

    private IEnumerator DelayStartAnimation(Symbol symbol, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (symbol)
        {
            symbol.GetComponent<Animator>().SetBool("scaleDown", true);
        }
    }

    private IEnumerator DelayStopAnimation(GameObject symbol, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (symbol)
        {
            symbol.GetComponent<Animator>().SetBool("scaleDown", false);
        }
    }

    private IEnumerator DelayStopAnimation(Symbol symbol, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (symbol)
        {
            symbol.GetComponent<Animator>().SetBool("scaleDown", false);
        }
    }

    private List<TrickScaleSymbolOrder> CalculateTrickScaleOrder(List<Vector2> symbolPosList, List<GameObject> symbolList, bool isPositive)
    {
        List<TrickScaleSymbolOrder> newSymbolScaleOrderList = null;

        if (symbolPosList.Count != symbolList.Count)
            return newSymbolScaleOrderList;

        newSymbolScaleOrderList = new List<TrickScaleSymbolOrder>();
        for (int i = 0; i < symbolPosList.Count; i++)
        {
            TrickScaleSymbolOrder newOrder = new TrickScaleSymbolOrder();
            newOrder.position = symbolPosList[i];
            newOrder.symbol = symbolList[i];
            newSymbolScaleOrderList.Add(newOrder);
        }

        // sort new order list
        TrickScaleSymbolOrder tempNewOrder = new TrickScaleSymbolOrder();

        for (int i = 0; i < newSymbolScaleOrderList.Count; ++i)
        {
            for (int j = i + 1; j < newSymbolScaleOrderList.Count; ++j)
            {
                if (newSymbolScaleOrderList[j].position.y < newSymbolScaleOrderList[i].position.y)
                {
                    tempNewOrder = newSymbolScaleOrderList[i];
                    newSymbolScaleOrderList[i] = newSymbolScaleOrderList[j];
                    newSymbolScaleOrderList[j] = tempNewOrder;
                }
            }
        }

        int tempOrder = 0;
        newSymbolScaleOrderList[0].order = tempOrder++;
        for (int i = 1; i < newSymbolScaleOrderList.Count; i++)
        {
            if (newSymbolScaleOrderList[i].position.y == newSymbolScaleOrderList[i - 1].position.y)
            {
                tempOrder--;
            }
            newSymbolScaleOrderList[i].order = tempOrder++;
        }
        return newSymbolScaleOrderList;
    }
}
