/*
 * Extends the classic card for the AI match, loading the AI symbol prefab when none is set and
 * tracking aiMatchedSymbol, the symbol chosen or placed for the AI side. That symbol is either
 * placed from a given ID at a random free position or picked at random among symbols whose ID
 * differs from matchedSymbol. It becomes the card's matched symbol only when UpdateMathcedSymbol
 * copies it over. The two timer-info methods return the same record built from the symbol count
 * alone.
 */
using System.Collections.Generic;
using UnityEngine;


public class ClassicCardAiPVP : ClassicCard
{
	public Symbol aiMatchedSymbol;


	/// <summary>
	/// 初始化卡牌的时候调用
	/// </summary>
	public override void InitCard(BattleData _battleData ,int _cardIndex)
	{
		// Only loaded when no prefab is already assigned, before the base initialisation runs.
		if (symbolPrefab == null)
		{
			symbolPrefab = Resources.Load("Prefabs/symbol_AiPVP") as GameObject;
		}

		base.InitCard(_battleData, _cardIndex);

		aiMatchedSymbol = null;
	}





	public override void CleanMatchedSymbolForCard0() {
		base.CleanMatchedSymbolForCard0();
		aiMatchedSymbol = null;
	}


	/// <summary>
	/// Ais the generate duplicate symbol.
	/// </summary>
	/// <param name="referCardrandomPool">Refer card randompool.</param>
	/// <param name="mathcedSymbolID">Mathced symbol I.</param>
	public void AiGenerateDuplicateSymbol(List<int> referCardrandomPool, int mathcedSymbolID) {

		// Always removes the ID from the pool; there is no option to keep it as in ClassicCard.
		referCardrandomPool.Remove(mathcedSymbolID);


		int randomPos = UnityEngine.Random.Range(0, symbolLocalPositions.Count);
		GameObject tmpSymbol = GenerateSymbolGOByID(mathcedSymbolID, symbolLocalPositions[randomPos]);
		symbolLocalPositions.RemoveAt(randomPos);

		initSymbolState(tmpSymbol);

		symbolList.Add(tmpSymbol);

		UpdateSymbolScale(tmpSymbol);



		// Not added to symbolMatchedList here; UpdateMathcedSymbol does that.
		aiMatchedSymbol = tmpSymbol.GetComponent<Symbol>();
	}


    /// <summary>
    /// Ais the get A symbol identifier for opponent.
    /// </summary>
    /// <returns>The get A symbol identifier for opponent.</returns>
    public int AiGetASymbolIdForOpponent() {
		// Redraws until the picked symbol's ID differs from matchedSymbol's, so matchedSymbol must
		// be set before this is called.
		int randIndex = UnityEngine.Random.Range(0, symbolList.Count-1);
		Symbol tmpSymbol = symbolList[randIndex].GetComponent<Symbol>();
		while (tmpSymbol.symbolID == matchedSymbol.symbolID) {


			randIndex = UnityEngine.Random.Range(0, symbolList.Count-1);
			tmpSymbol = symbolList[randIndex].GetComponent<Symbol>();

		}

		aiMatchedSymbol = tmpSymbol;

		return tmpSymbol.symbolID;
	}



	public void UpdateMathcedSymbol() {
		// Does nothing when no AI symbol was chosen; otherwise it replaces the whole matched list
		// with that one symbol.
		if (aiMatchedSymbol != null) {
			matchedSymbol = aiMatchedSymbol;

			symbolMatchedList.Clear();
			symbolMatchedList.Add(aiMatchedSymbol);
		}
	}




	public CardDataAvator CollectAiTimerInfo(Card bottomCard = null)
	{
		// Both timer-info methods ignore bottomCard: a and b are the symbol count and the other
		// fields are fixed values.
		CardDataAvator tmpCardDataAvator = new CardDataAvator();
		tmpCardDataAvator.a = symbolList.Count;
		tmpCardDataAvator.b = tmpCardDataAvator.a;
		tmpCardDataAvator.c = 1f;
		tmpCardDataAvator.d = 1;
		tmpCardDataAvator.e = 1;
		tmpCardDataAvator.linkedNum = 0;
		tmpCardDataAvator.colorMostNum = 0;
		return tmpCardDataAvator;
	}

	public CardDataAvator CollectPlayerTimerInfo(Card bottomCard = null)
	{
		CardDataAvator tmpCardDataAvator = new CardDataAvator();
		tmpCardDataAvator.a = symbolList.Count;
		tmpCardDataAvator.b = tmpCardDataAvator.a;
		tmpCardDataAvator.c = 1f;
		tmpCardDataAvator.d = 1;
		tmpCardDataAvator.e = 1;
		tmpCardDataAvator.linkedNum = 0;
		tmpCardDataAvator.colorMostNum = 0;
		return tmpCardDataAvator;

	}

}
