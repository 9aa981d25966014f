/*
 * Card variant that assigns the symbol_AiPVP_1 prefab before base setup, so NormalCardAiPVP's null
 * check keeps it.
 */
using UnityEngine;

public class NormalCardAiPVP_1 : NormalCardAiPVP
{
    public override void InitCard(BattleData _battleData, int _cardIndex)
    {
        if (symbolPrefab == null)
        {
            symbolPrefab = Resources.Load("Prefabs/symbol_AiPVP_1") as GameObject;
        }

        base.InitCard(_battleData, _cardIndex);
    }

}
