/*
 * A trick that makes card symbols play a scale-down animation. On cast it shows the background
 * cover and, for each symbol in both symbol lists, randomly sets the Animator's "scaleDown" bool
 * after a delay that depends on the side of the screen. It subscribes to
 * onGenerateBottomCardsComplete so newly generated bottom cards are treated the same way.
 * DestroyTrick clears the bool on every symbol, unsubscribes, and cancels pending delayed starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrickScale : Trick
{
    /// <summary>
    /// Taken from the manager in InitTrick, shown on cast and hidden in DestroyTrick.
    /// </summary>
    GameObject backgroundCover = null;
    /// <summary>
    /// Chance in [0, 1] that each symbol scales.
    /// </summary>
    float symbolScaledProbability = 0f;

    /// <summary>
    /// With delayScale at 0, one half of the symbols starts scaling at once and the other half 0.5
    /// s later.
    /// </summary>
    private float delayInterval = 0.5f;
    private float delayScale = 0;
    private const float probabilityFactor = 0.5f;

    public float SymbolScaledProbability
    {
        get { return symbolScaledProbability; }
        set
        {
            // Values outside [0, 1] fall back to 0.5 and are logged, e.g. 1.5 stores 0.5.
            if (value >= 0 && value <= 1)
                symbolScaledProbability = value;
            else
            {
                symbolScaledProbability = probabilityFactor;
                Debug.LogError("TrickColorFilter.cs:DestroyTrick()-->Wrong SymbolFiltedNum: " + value);
            }
        }
    }

    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);
        backgroundCover = manager.backgroundCover;
        SymbolScaledProbability = manager.SymbolScaledProbability;
    }

    public override void DestroyTrick()
    {
        base.DestroyTrick();

        // Throws if InitTrick did not run first, since the cover is only set there.
        backgroundCover.SetActive(false);

        foreach (GameObject symbol in BattleManager.Instance.cardController.symbolListA)
        {
            if (symbol)
            {
                symbol.GetComponent<Animator>().SetBool("scaleDown", false);
            }
        }

        foreach (GameObject symbol in BattleManager.Instance.cardController.symbolListB)
        {
            if (symbol)
            {
                symbol.GetComponent<Animator>().SetBool("scaleDown", false);
            }
        }

        // Must match the += in CastTrick; otherwise later bottom-card generation would keep
        // scaling symbols after the trick ends.
        BattleManager.Instance.cardController.onGenerateBottomCardsComplete -= OnDelayInitCardsCompleteScaleTrick;
        // Cancels delayed starts that are still waiting, so no symbol scales down after its bool
        // has been reset above.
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

        backgroundCover.SetActive(true);

        #region top symbol
        int x = BattleManager.Instance.cardController.symbolListA.Count;

        for (int i = 0; i < x; i++)
        {
            // True only for a live symbol that is not already scaling, so no symbol gets a second
            // delayed start.
            bool delegatedYet = BattleManager.Instance.cardController.symbolListA[i]
                && !BattleManager.Instance.cardController.symbolListA[i].GetComponent<Animator>().GetBool("scaleDown");
            // Random.value can return exactly 1, so the >= 1 test makes a probability of 1 always
            // pass; with 0.3 about 30% of the symbols pass.
            if (BattleManager.Instance.cardController.symbolListA[i] && delegatedYet
                && (symbolScaledProbability >= 1f || UnityEngine.Random.value < symbolScaledProbability))
            {
                // Top symbols left of x = 0 scale at once and those on the right wait 0.5 s; the
                // bottom list below uses the opposite sides.
                if (BattleManager.Instance.cardController.symbolListA[i].transform.position.x < 0)
                {
                    StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListA[i], delayScale));
                }
                else
                {
                    StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListA[i], delayScale + delayInterval));
                }
            }

        }
        #endregion

        #region bottom symbol
        x = BattleManager.Instance.cardController.symbolListB.Count;

        for (int i = 0; i < x; i++)
        {
            bool delegatedYet = BattleManager.Instance.cardController.symbolListB[i]
                && !BattleManager.Instance.cardController.symbolListB[i].GetComponent<Animator>().GetBool("scaleDown");
            if (BattleManager.Instance.cardController.symbolListB[i] && delegatedYet
                && (symbolScaledProbability >= 1f || UnityEngine.Random.value < symbolScaledProbability))
            {
                if (BattleManager.Instance.cardController.symbolListB[i].transform.position.x >= 0)
                {
                    StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale));
                }
                else
                {
                    StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale + delayInterval));
                }
            }
        }

        #endregion

        // From now on each completed bottom-card generation runs the bottom-list pass again.
        BattleManager.Instance.cardController.onGenerateBottomCardsComplete += OnDelayInitCardsCompleteScaleTrick;
    }

    private void OnSymbolSpawnScaleTrick(Symbol symbol)
    {

        bool delegatedYet = symbol && !symbol.GetComponent<Animator>().GetBool("scaleDown");
        if (symbol && delegatedYet)
        {
            if (symbol.transform.position.x >= 0)
            {
                StartCoroutine(DelayStartAnimation(symbol, delayScale));
            }
            else
            {
                StartCoroutine(DelayStartAnimation(symbol, delayScale + delayInterval));
            }
        }

    }

    /// <summary>
    /// Repeats the bottom-list pass for freshly generated cards; symbols that are already scaling
    /// are skipped, so only new ones are rolled.
    /// </summary>
    private void OnDelayInitCardsCompleteScaleTrick()
    {
        int x;

        x = BattleManager.Instance.cardController.symbolListB.Count;

        for (int i = 0; i < x; i++)
        {
            bool delegatedYet = BattleManager.Instance.cardController.symbolListB[i]
                && !BattleManager.Instance.cardController.symbolListB[i].GetComponent<Animator>().GetBool("scaleDown");
            if (BattleManager.Instance.cardController.symbolListB[i] && delegatedYet
                && (symbolScaledProbability >= 1f || UnityEngine.Random.value < symbolScaledProbability))
            {
                if (BattleManager.Instance.cardController.symbolListB[i].transform.position.x >= 0)
                {
                    StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale));
                }
                else
                {
                    StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale + delayInterval));
                }
            }
        }
    }

    /// <summary>
    /// The symbol is checked only after the wait, because it may have been destroyed during the
    /// delay.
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

/// <summary>
/// Pairs a symbol with its position and an order rank.
/// </summary>
public class TrickScaleSymbolOrder
{
    public int order;
    public Vector2 position;
    public GameObject symbol;
}
