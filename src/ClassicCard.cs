/*
 * Builds a card whose symbols are drawn at random from a pool of symbol IDs and placed at random
 * free local positions, each enlarged to 1.15 scale. Duplicate generation places symbols taken
 * from a candidate list, skipping any type already in matchedList, and records them as matched.
 * Random-pool setup removes IDs already on the card after the base setup builds the pool.
 */
using System.Collections.Generic;
using UnityEngine;


public class ClassicCard : Card
{
	public Symbol matchedSymbol;


	/// <summary>
	/// 初始化卡牌的时候调用
	/// </summary>
	public override void InitCard(BattleData _battleData ,int _cardIndex)
	{
		base.InitCard(_battleData, _cardIndex);
		matchedSymbol = null;
	}


    public override void GenerateSymbolsFromPool(List<int> referCardRandomPool, bool shouldRemoveFromPool = true, List<SymbolDuplicateAvator> duplicateAvatorList = null, bool isRecordMatched = false)
    {
		// Fills only the free slots: with symbolMaxNum 8 and 5 symbols present, it draws 3, each
		// using up one free position.
		int symbolNum = symbolMaxNum - symbolList.Count;
		for (int i = 0; i < symbolNum; i++)
        {
            int symbolID = referCardRandomPool[UnityEngine.Random.Range(0, referCardRandomPool.Count)];

            // With removal off, the same ID can be drawn more than once.
            if (shouldRemoveFromPool) {
                referCardRandomPool.Remove(symbolID);
            }

            int randomPos = UnityEngine.Random.Range(0, symbolLocalPositions.Count);
            GameObject tmpSymbol = GenerateSymbolGOByID(symbolID, symbolLocalPositions[randomPos]);
            symbolLocalPositions.RemoveAt(randomPos);

            initSymbolState(tmpSymbol);

            symbolList.Add(tmpSymbol);

			UpdateSymbolScale(tmpSymbol);
        }
    }

    public override void GenerateDuplicateSymbols(int matchPairNum, List<SymbolDuplicateAvator> duplicateAvatorList, List<int> referCardRandomPool, bool shouldRemoveFromPool = true, List<Symbol> matchedList = null, bool isRecordMatched = false)
    {
		SymbolDuplicateAvator tmpDuplicateAvator = null;

		for (int i = 0; i < matchPairNum; i++)
		{
 			bool isDuplicate = false;

			tmpDuplicateAvator = duplicateAvatorList[UnityEngine.Random.Range(0, duplicateAvatorList.Count)];

			//确保没有matched symbol之间发生重叠
			if (matchedList != null) {
				for (int j = 0; j < matchedList.Count; j++)
				{


					if (tmpDuplicateAvator.symbolType == matchedList[j].symbolID) {
						isDuplicate = true;
						break;
					}
				}
			}

            //if any duplicated one, use this condition as the flag
			if (isDuplicate) {
				// On a clash the candidate is removed from duplicateAvatorList and i is
				// decremented, so the loop keeps drawing until matchPairNum non-clashing
				// candidates are placed.
				i--;

				duplicateAvatorList.Remove(tmpDuplicateAvator);
			}
			else {
                if (shouldRemoveFromPool) {
                    referCardRandomPool.Remove(tmpDuplicateAvator.symbolType);
                }

                int randomPos = UnityEngine.Random.Range(0, symbolLocalPositions.Count);
                GameObject tmpSymbol = GenerateSymbolGOByID(tmpDuplicateAvator.symbolType, symbolLocalPositions[randomPos]);
                symbolLocalPositions.RemoveAt(randomPos);

                initSymbolState(tmpSymbol);

                symbolList.Add(tmpSymbol);

				UpdateSymbolScale(tmpSymbol);

                // matchedSymbol ends as the last symbol placed, while symbolMatchedList gathers
                // every one.
                matchedSymbol = tmpSymbol.GetComponent<Symbol>();
                symbolMatchedList.Add(matchedSymbol);
			}

		}
    }


	protected void UpdateSymbolScale(GameObject symbolGO)
	{
		float scaleTarget = 1.15f;
		symbolGO.transform.localScale = new Vector3(scaleTarget, scaleTarget, 1f);
	}

	public override void InitRandomPool()
	{
		base.InitRandomPool();
		// Runs after the base builds the pool, so IDs already on the card are then taken out.
		RemoveExistSymbolFromCardRandomPool();
	}

	public override void InitRandomPool(List<GameObject> anotherList) {
		base.InitRandomPool(anotherList);

		RemoveExistSymbolFromCardRandomPool();
	}

	public override void CleanMatchedSymbolForCard0() {
		base.CleanMatchedSymbolForCard0();
		// Clears this subclass's own matched symbol as well.
		matchedSymbol = null;
	}
}
