/*
 * Marks one random symbol on the current cards as the inspire symbol while the buff runs. Casting
 * tints a random symbol from both symbol lists cyan and gives its ID and a generation probability
 * to the card controller. Stopping or silencing sets the ID back to -1, the probability to 0 and
 * every symbol's tint to white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillInspireBuff : DobbleSkillBuff
{
    private float probability;
    /// <summary>
    /// A scratch list, rebuilt from both card symbol lists on each activate and deactivate, so no
    /// entries carry over between calls.
    /// </summary>
    private List<GameObject> curSymbolList = new List<GameObject>();

    public DobbleSkillInspireBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        probability = Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void CastBuff()
    {
        base.CastBuff();

        ActivateInspire(probability);
    }

    public override void StopBuff(int index = 0)
    {
        base.StopBuff();

        InActivateInspire();
    }

    public override void SilenceBuff()
    {
        base.SilenceBuff();

        // Silencing ends the effect the same way that stopping does.
        StopBuff();
    }

    private void ActivateInspire(float probability)
    {
        CardController cardController = BattleManager.Instance.cardController;

        curSymbolList.Clear();

        //activate new vfx symbol
        curSymbolList.AddRange(cardController.symbolListA);
        curSymbolList.AddRange(cardController.symbolListB);

        // The int form of Random.Range excludes its upper bound, so the index runs from 0 to
        // Count-1. If both lists are empty, index 0 is out of range and throws.
        GameObject inspireSymbol = curSymbolList[Random.Range(0, curSymbolList.Count)];

        int symbolID = inspireSymbol.GetComponent<Symbol>().symbolID;

        inspireSymbol.transform.Find("icon").GetComponent<SpriteRenderer>().color = new Color(0, 1.0f, 1.0f);

        cardController.InspireSymbolID = symbolID;
        cardController.InspireGenProbability = probability;
    }
    private void InActivateInspire()
    {
        CardController cardController = BattleManager.Instance.cardController;

        cardController.InspireSymbolID = -1;
        cardController.InspireGenProbability = 0.0f;

        curSymbolList.Clear();
        curSymbolList.AddRange(cardController.symbolListA);
        curSymbolList.AddRange(cardController.symbolListB);

        foreach(GameObject symbol in curSymbolList)
        {
            // Every symbol's tint is reset, because the symbol tinted on cast is not stored.
            symbol.transform.Find("icon").GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f);
        }
    }
}
