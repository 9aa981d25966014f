/*
 * Two FuryMode variants attached by FuryModeController. FuryModeScore adds nothing beyond its base
 * class. FuryModeExtra, on each fury operation while the controller is FURYING, picks one or two
 * symbols on card A that match nothing else. It relabels them with the matched symbol's id, so
 * they are eliminated too, and then drains the fury bar.
 */
using System.Collections.Generic;
using UnityEngine;

public class FuryModeExtra : FuryMode
{
    private float extraElminateChance;
    private List<GameObject> canExtraEliminateList;

    public override void StartFuryModeType()
    {
        base.StartFuryModeType();
        extraElminateChance = furyModeController.GetExtraEliminateNumPerSymbol();
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so StopAllCoroutines below still runs on
    /// this component.
    /// </summary>
    public override void DestroyFuryModeType()
    {
        base.DestroyFuryModeType();
        Destroy(this);
        StopAllCoroutines();
    }

    public override void ShowEnterAnimation()
    {
        base.ShowEnterAnimation();
    }

    public override void ShowQuitAnimation()
    {
        base.ShowQuitAnimation();
    }

    public override void FuryModeOperation(int symbolID)
    {
        base.FuryModeOperation(symbolID);
        TryGenerateExtraEliminateList(symbolID);
    }

    /// <summary>
    /// The picked symbols take the given symbolID so they count as matching. The bar is drained
    /// even when no symbol could be picked.
    /// </summary>
    public void TryGenerateExtraEliminateList(int symbolID)
    {
        if (this.furyModeController.FuryState.Equals(EFuryState.FURY_FURYING))
        {
            this.canExtraEliminateList = GenerateExtraEliminateList();
            if (this.canExtraEliminateList == null)
            {
                return;
            }
            
            foreach (GameObject item in this.canExtraEliminateList)
            {
                item.GetComponent<Symbol>().symbolID = symbolID;
            }

            furyModeController.DecreaseTime();
        }
    }

    /// <summary>
    /// First marks the card A indices whose symbol repeats within A or also appears on card B. It
    /// then takes unmarked A symbols in order, two of them if a random roll falls within
    /// extraElminateChance, otherwise one. needEliminatedNum ends as the number actually taken. For
    /// example, if 2 are wanted but only 1 is unmarked, it ends as 1.
    /// </summary>
    private List<GameObject> GenerateExtraEliminateList()
    {
        List<GameObject> sa = BattleManager.Instance.cardController.symbolListA;
        int saCount = sa.Count;
        List<GameObject> sb = BattleManager.Instance.cardController.symbolListB;
        int sbCount = sb.Count;
        List<int> addedNum = new List<int>();
        List<GameObject> canEliminateList = new List<GameObject>();

        for (int i = 0; i < saCount - 1; i++)
        {
            int symbolIDBase = sa[i].GetComponent<Symbol>().symbolID;

            for (int j = i + 1; j < saCount; j++)
            {
                int symbolIDNow = sa[j].GetComponent<Symbol>().symbolID;
                if (symbolIDNow == symbolIDBase)
                {
                    if (!addedNum.Contains(i))
                        addedNum.Add(i);
                    addedNum.Add(j);
                }
            }
        }

        for (int i = 0; i < saCount; i++)
        {
            int symbolIDBase = sa[i].GetComponent<Symbol>().symbolID;

            for (int j = 0; j < sbCount; j++)
            {
                int symbolIDNow = sb[j].GetComponent<Symbol>().symbolID;

                if (symbolIDNow == symbolIDBase)
                {
                    if (!addedNum.Contains(i))
                        addedNum.Add(i);
                }
            }
        }

        int totalCanEliminateNum = saCount;

        // Range(0f, 1f) with floats is inclusive, so a chance of 0.3 picks two symbols about 30%
        // of the time.
        furyModeController.needEliminatedNum = UnityEngine.Random.Range(0f, 1f) <= (extraElminateChance) ? 2 : 1;

        int neededNum = furyModeController.needEliminatedNum;

        for (int i = 0; i < totalCanEliminateNum && neededNum > 0; i++)
        {
            if (!addedNum.Contains(i))
            {
                canEliminateList.Add(sa[i]);
                neededNum--;
            }
        }

        furyModeController.needEliminatedNum -= neededNum;

        return canEliminateList;
    }
}

/// <summary>
/// Every override only calls the base method, so this type adds no behaviour of its own.
/// </summary>
public class FuryModeScore : FuryMode
{
    public override void StartFuryModeType()
    {
        base.StartFuryModeType();
    }

    public override void DestroyFuryModeType()
    {
        base.DestroyFuryModeType();
    }

    public override void ShowEnterAnimation()
    {
        base.ShowEnterAnimation();
    }

    public override void ShowQuitAnimation()
    {
        base.ShowQuitAnimation();
    }
}
