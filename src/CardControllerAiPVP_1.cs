/*
 * Runs a match-symbol battle against an AI with three cards: the player's top card (index 0), a
 * shared bottom card (index 1) and an opponent card (index 3). Setup builds the top card, then the
 * opponent card, then the bottom card, which is generated with the opponent card as its reference.
 * After a match, symbols move from the bottom card into free positions on the top or opponent
 * card, with fresh symbols filling any gaps. The bottom card is then refilled with symbol IDs
 * weighted toward types on the other two cards. Each setup or refill ends by resetting the AI
 * timer and setting the global state to ENABLE_INPUT.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CardControllerAiPVP_1 : CardControllerAiPVP
{
	/// <summary>
	/// Waits for the end of the frame before building the cards, and sets the global state to
	/// ENABLE_INPUT only after all three cards exist.
	/// </summary>
	protected override IEnumerator CoroutineInitCardController()
	{
		yield return new WaitForEndOfFrame();
		GenerateCard(0, battleData.battleUiData.myCard_LocPos, battleData.battleUiData.myCard_LocScale);
		// The opponent card is built between the two GenerateCard calls because the bottom card
		// needs its component as a reference.
		cardOpponent = GenerateOpponentCard();
		//Generate cardPublic
		GenerateCard(1, battleData.battleUiData.publicCard_LocPos, battleData.battleUiData.publicCard_LocScale, cardOpponent.GetComponent<NormalCardAiPVP_1>());
		
		// These lookups rely on cardList order: GenerateCard appends, so index 0 is the top card
		// and index 1 is the bottom card.
		symbolListA = cardList[0].GetComponent<NormalCardAiPVP_1>().symbolList;
		symbolListB = cardList[1].GetComponent<NormalCardAiPVP_1>().symbolList;
		
		NormalCardAiPVP_1 opponent = cardOpponent.GetComponent<NormalCardAiPVP_1>();
		// The AI timer is sized from the opponent card and the combined elimination counts of
		// player and AI.
		AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(opponent, true, eliminateSymbolNum + aiEliminateSymbolNum);
		ResetAiTimer(aiUpdateInfo);

		once_match_timer = 0f;

		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
	}

	/// <summary>
	/// Each new card is appended to cardList, so callers must generate cards in index order.
	/// anotherReferCard is passed through to GenerateSymbols unchanged.
	/// </summary>
	protected override void GenerateCard(int cardIndex, Vector3 cardPos, Vector3 cardScale, NormalCardAiPVP anotherReferCard = null)
	{
		//1 Instantiate card
		GameObject card = Instantiate(cardPrefab) as GameObject;
		card.name = "Card" + cardIndex.ToString();
		card.transform.SetParent(cardContainer.transform);
		card.transform.localPosition = cardPos;
		card.transform.localScale = cardScale;
		
		//Add NormalCard script
		NormalCardAiPVP_1 normalCard = card.AddComponent<NormalCardAiPVP_1>();
		normalCard.InitCard(battleData, cardIndex);

		//2 Generate Symbol
		GenerateSymbols(normalCard, cardIndex, anotherReferCard);
		
		cardList.Add(card);
	}

	/// <summary>
	/// Reuses the existing opponent object if there is one, otherwise instantiates it. In both
	/// cases it is re-placed, re-initialised with index 3 and given a new set of symbols.
	/// </summary>
	protected override GameObject GenerateOpponentCard()
	{
		GameObject retCardOppo = null;
		NormalCardAiPVP_1 normalCardOppo = null;

		if(cardOpponent != null)
		{
			retCardOppo = cardOpponent;
			normalCardOppo = retCardOppo.GetComponent<NormalCardAiPVP_1>();
		}
		else
		{
			//1 Instantiate retCardOppo
			retCardOppo = Instantiate(cardPrefab) as GameObject;
			//Add NormalCard script
			normalCardOppo = retCardOppo.AddComponent<NormalCardAiPVP_1>();
		}

		retCardOppo.name = "CardOpponent"; 
		retCardOppo.transform.SetParent(cardContainer.transform);
		retCardOppo.transform.localPosition = battleData.battleUiData.oppoCard_LocPos;
		retCardOppo.transform.localScale = battleData.battleUiData.oppoCard_LocScale;
		normalCardOppo.InitCard(battleData, 3);

		//2 Generate Symbol
		GenerateOpponentRealSymbols(normalCardOppo);
		return retCardOppo;
	}

	/// <summary>
	/// Fills the top card until it reaches symbolMaxNum. Each pass either moves one symbol over
	/// from the bottom card or generates symbols for the free positions. When the top card is full,
	/// the bottom card is refilled.
	/// </summary>
	public override void AddSymbolForTopCard()
	{
		NormalCardAiPVP_1 card_1 = cardList[0].GetComponent<NormalCardAiPVP_1>();
		NormalCardAiPVP_1 card_2 = cardList[1].GetComponent<NormalCardAiPVP_1>();

		GameObject symbol = null;
		Symbol move_symbol = null;
		bool bMovePreSymbol = false;
		while (card_1.symbolList.Count < card_1.symbolMaxNum)
		{
			symbol = null;
			move_symbol = null;
			// Decides, using percentRefillForDuplication, whether this pass takes the head of
			// preferMoveSymbolList directly.
			bMovePreSymbol = SymbolFreshCalculator.IsMovePreSymbol(battleData.percentRefillForDuplication);
			if (card_2.preferMoveSymbolList.Count > 0 && bMovePreSymbol) //First judge preferMoveSymbol
			{
				symbol = card_2.preferMoveSymbolList[0];
			}
			else
			{
				symbol = card_2.GetRandomSymbolFromList(battleData.percentRefillForDuplication, card_2.preferMoveSymbolList);
			}

			// A move needs both a symbol to take and a free position on the top card; if either is
			// missing, new symbols are generated instead.
			if (symbol != null && card_1.eliminatePosList.Count != 0)
			{
				move_symbol = symbol.GetComponent<Symbol>();
				//1 Move out symbolMatchedList and preferMoveSymbolList
				card_2.symbolMatchedList.Remove(move_symbol);
				card_2.preferMoveSymbolList.Remove(symbol);
				card_2.aiSymbolMatchedList.Remove(move_symbol);
				card_2.aiPreferMoveSymbolList.Remove(symbol);
				//1 Change eliminatePosList of card_2 from "symbol" to Vector2
				card_2.eliminatePosList.Add(new Vector2(symbol.transform.position.x, symbol.transform.position.y));
				//1.1 Add symbol to symbolList of card_1
				card_1.symbolList.Add(symbol);
				//1.2 Remove symbol from symbolList of card_2
				card_2.symbolList.Remove(symbol);
				//2 Add symbol to new position of card_1
				//2.1 Change symbol's parent to card_1
				move_symbol.transform.SetParent(card_1.gameObject.transform);
				//5 Member Variable Assignment
				move_symbol.cardIndex = 0;			//cardIndex of card_1 is 0
				// The symbol goes to the first free position at z = -1, and that position is
				// consumed right after.
				move_symbol.MoveBetweenCards(new Vector3(card_1.eliminatePosList[0].x, card_1.eliminatePosList[0].y, -1));
				//2.3 Remove eliminatePos who has been occupied by symbol
				card_1.eliminatePosList.RemoveAt(0);
			}
			else
			{
				card_1.GenerateSymbolsByEliminatePosList(null);
			}
		}

		GenerateOtherSymbolForBottomCard();
	}

	/// <summary>
	/// Rebuilds the missing bottom-card symbols. It first decides how many should match the top
	/// card (selectNum) and how many should match the opponent card (anotherSelectNum), then picks
	/// IDs and builds symbols from them.
	/// </summary>
	protected virtual void GenerateOtherSymbolForBottomCard()
	{
		// weightPower is the exponent GenerateSymbolID applies to duplicate counts.
		float weightPower = BattleConfigs.GetValue<float>("DuplicateWeightPower");

		NormalCardAiPVP_1 topCard = cardList[0].GetComponent<NormalCardAiPVP_1>();
		NormalCardAiPVP_1 bottomCard = cardList[1].GetComponent<NormalCardAiPVP_1>();
		NormalCardAiPVP_1 opponentCard = cardOpponent.GetComponent<NormalCardAiPVP_1>();

		// The random pool is reset before any draw, because every chosen type is taken out of it.
		bottomCard.InitRandomPool();

		// Both selector lists are copied because GenerateSymbolID removes entries from them as
		// types are picked.
		List<SymbolDuplicateAvator> selectorList = new List<SymbolDuplicateAvator>(MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(topCard.symbolList));
		List<SymbolDuplicateAvator> anotherSelectorList = new List<SymbolDuplicateAvator>(MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(opponentCard.symbolList));

		matchNum = SymbolFreshCalculator.GetMatchNumByPercent(battleData.percentHave2Matchable);
		int anotherMatchNum = SymbolFreshCalculator.GetMatchNumByPercent(battleData.percentHave2Matchable);

		// Worked example: matchNum 2, one symbol already matched, 5 top-card types gives min(2-1,
		// 5-1) = 1. The result is clamped to 0..2, so a negative value becomes 0.
		int selectNum = Mathf.Clamp(Mathf.Min(matchNum - bottomCard.symbolMatchedList.Count, selectorList.Count - bottomCard.symbolMatchedList.Count), 0, 2);
		int anotherSelectNum = Mathf.Clamp(Mathf.Min(anotherMatchNum - bottomCard.aiSymbolMatchedList.Count, anotherSelectorList.Count - bottomCard.aiSymbolMatchedList.Count), 0, 2);
		
		//1.2 Info used to compare
		bool isSelectNumPositive = selectNum > 0 ? true : false;
		bool isAnotherSelectNumPositive = anotherSelectNum > 0 ? true : false;

		//1.3 Symbol num we need to regenerate
		int needSymbolsNum = bottomCard.symbolMaxNum - bottomCard.symbolList.Count;
		List<int> idList = new List<int>(needSymbolsNum);

		
		// When both counts fit, aFlag is false and each side picks its full count. For example,
		// with selectNum 2, anotherSelectNum 1 and 4 empty slots: if a top-card pick also appears
		// in the opponent list, that entry is dropped and anotherSelectNum falls to 0. The second
		// call then picks nothing, and the two slots left are filled at random.
		if (selectNum + anotherSelectNum <= needSymbolsNum)
		{	//Fill those match3
			GenerateSymbolID(bottomCard, weightPower, selectorList, anotherSelectorList, bottomCard.cardRandomPool, idList, ref selectNum, ref anotherSelectNum, ref needSymbolsNum, false);
			GenerateSymbolID(bottomCard, weightPower, anotherSelectorList, selectorList, bottomCard.cardRandomPool, idList, ref anotherSelectNum, ref selectNum, ref needSymbolsNum, false);

			//Generate the random symbols
			for (int k = 0; k < needSymbolsNum; k++)
			{
				int randomId = bottomCard.GenerateSymbolIDFromRandomPool(bottomCard.cardRandomPool, true);
				idList.Add(randomId);
			}
		}
		else
		{	//Fill those chosen symbols
			// When the counts do not fit, each side first gets exactly one pick; each pick also
			// lowers the other side's count if the type overlaps. The two counts are then
			// decremented by hand, because generateNum, not the counts themselves, was passed as
			// the pick count.
			int generateNum = 1;

			//1.a First select
			GenerateSymbolID(bottomCard, weightPower, selectorList, anotherSelectorList, bottomCard.cardRandomPool, idList, ref generateNum, ref anotherSelectNum, ref needSymbolsNum);
			selectNum--;
			//1.b Second select
			generateNum = 1;
			GenerateSymbolID(bottomCard, weightPower, anotherSelectorList, selectorList, bottomCard.cardRandomPool, idList, ref generateNum, ref selectNum, ref needSymbolsNum);
			anotherSelectNum--;

			//2.1 Second switch by SelectNum
			while (needSymbolsNum > 0)
			{
				// The side with more picks left picks next, and each call uses up its whole
				// remaining count.
				if (selectNum > anotherSelectNum && selectNum > 0)
				{	//One more symbol generator selects first
					GenerateSymbolID(bottomCard, weightPower, selectorList, anotherSelectorList, bottomCard.cardRandomPool, idList, ref selectNum, ref anotherSelectNum, ref needSymbolsNum);
				}
				else if (anotherSelectNum > selectNum && anotherSelectNum > 0)
				{	//Another one more symbol generator selects first
					GenerateSymbolID(bottomCard, weightPower, anotherSelectorList, selectorList, bottomCard.cardRandomPool, idList, ref anotherSelectNum, ref selectNum, ref needSymbolsNum);
				}
				else if (selectNum == anotherSelectNum && selectNum > 0 && anotherSelectNum > 0)
				{	//The two are equal, chosen ramdomly
					// On a tie, each side has an equal chance to pick first.
					float randomNum = Random.Range(0f, 1f);
					if (randomNum <= 0.5f)
					{
						GenerateSymbolID(bottomCard, weightPower, selectorList, anotherSelectorList, bottomCard.cardRandomPool, idList, 
                                                    ref selectNum, ref anotherSelectNum, ref needSymbolsNum);
					}
					else
					{
						GenerateSymbolID(bottomCard, weightPower, anotherSelectorList, selectorList, bottomCard.cardRandomPool, idList, 
                                                    ref anotherSelectNum, ref selectNum, ref needSymbolsNum);
					}
				}
				else
				{
					// With neither side owed a pick, the slot is filled from the random pool.
					int randomId = bottomCard.GenerateSymbolIDFromRandomPool(bottomCard.cardRandomPool, true);
					idList.Add(randomId);
					needSymbolsNum--;
				}
			}
		}
		
		// Builds the symbols from the IDs, with the top and opponent cards as references.
		bottomCard.GenerateSymbolsByIDList(idList, topCard, opponentCard, true);

		// isAiEliminate feeds the timer for this refill only, then is cleared.
		AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(opponentCard, isAiEliminate, eliminateSymbolNum + aiEliminateSymbolNum);
		ResetAiTimer(aiUpdateInfo);
		isAiEliminate = false;
		once_match_timer = 0f;
		
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
	}

	/// <summary>
	/// Picks generateNum symbol types by weight from referDuplicateAvator and adds each one to
	/// finalList. Each chosen type is taken out of referRandomPool. If testDuplicateAvator holds
	/// the same type, that entry is removed and testNum drops by one, never going below zero.
	/// needSymbolsNum drops once per pick.
	/// </summary>
	private void GenerateSymbolID(NormalCardAiPVP_1 card, float weightPower, List<SymbolDuplicateAvator> referDuplicateAvator, List<SymbolDuplicateAvator> testDuplicateAvator, List<int> referRandomPool, List<int> finalList, 
									ref int generateNum, ref int testNum, ref int needSymbolsNum, bool aFlag = true)
	{
		SymbolDuplicateAvator randomAvator = null;
		RandomSelector<SymbolDuplicateAvator> selector = new RandomSelector<SymbolDuplicateAvator>();		//Symbol.Type in NormalCard.symbolList affects the probability
        for (int j = 0; j < referDuplicateAvator.Count; j++)
        {
            // Weight is 1000 * duplicateNum^weightPower, truncated to int. For example,
            // duplicateNum 2 with weightPower 2 gives 4000.
            selector.AddOption(referDuplicateAvator[j], (int)(1000 * Mathf.Pow(referDuplicateAvator[j].duplicateNum, weightPower)));
        }
		
		// k holds the starting count, so lowering generateNum inside the loop does not shorten it.
		for (int k = generateNum, j = 0; j < k; j++)
		{
			do
			{
				// Each drawn option's weight is set to 0 so it cannot be drawn again. Drawing
				// repeats until a type still in the pool comes up.
				randomAvator = selector.RandomSelect();		//Choose the element from selector
                if (randomAvator != null)
                {
                    selector.SetOptionWeight(randomAvator, 0);
                }
			} while (randomAvator != null && !referRandomPool.Contains(randomAvator.symbolType));
			//Remove randomAvator.symbolType in poolA
			referRandomPool.Remove(randomAvator.symbolType);
			//Add symbolType in weightList to final idList
			finalList.Add(randomAvator.symbolType);

			for (int i = 0; i < testDuplicateAvator.Count; i++)
			{	//Remove randomAvator.symbolType in poolB
				if (randomAvator.symbolType == testDuplicateAvator[i].symbolType)
				{
					testDuplicateAvator.RemoveAt(i);
					testNum = testNum - 1;
					// Clamping with the value itself as the maximum only stops it from going below
					// zero.
					testNum = Mathf.Clamp(testNum, 0, testNum);
					break;
				}
			}

			// With aFlag false the caller's count is left as it was, which the fits-case in the
			// caller relies on.
			if (aFlag)
			{
				generateNum = generateNum - 1;
				generateNum = Mathf.Clamp(generateNum, 0, generateNum);
			}
			needSymbolsNum = needSymbolsNum - 1;
		}
	}

	/// <summary>
	/// Works like AddSymbolForTopCard but fills the opponent card from the bottom card. It uses the
	/// AI lists, card index 3 and the AI move and generate calls, then refills the bottom card the
	/// same way.
	/// </summary>
	public override void AiMoveSymbolForOpponentCard()
	{
		NormalCardAiPVP_1 card_1 = cardOpponent.GetComponent<NormalCardAiPVP_1>();
		NormalCardAiPVP_1 card_2 = cardList[1].GetComponent<NormalCardAiPVP_1>();
		GameObject symbol = null;
		Symbol move_symbol = null;
		bool bMovePreSymbol = false;
		while (card_1.symbolList.Count < card_1.symbolMaxNum)
		{
			symbol = null;
			move_symbol = null;
			bMovePreSymbol = SymbolFreshCalculator.IsMovePreSymbol(battleData.percentRefillForDuplication);
			// Here the AI's preferred-move list decides which symbol is taken first.
			if (card_2.aiPreferMoveSymbolList.Count > 0 && bMovePreSymbol) //First judge aiPreferMoveSymbolList
            {
				symbol = card_2.aiPreferMoveSymbolList[0];
            }
			else
            {
            	symbol = card_2.GetRandomSymbolFromList(battleData.percentRefillForDuplication, card_2.aiPreferMoveSymbolList);
            }
			
			if (symbol != null && card_1.eliminatePosList.Count != 0)
			{
				move_symbol = symbol.GetComponent<Symbol>();
				//1 Move out symbolMatchedList and preferMoveSymbolList
				card_2.symbolMatchedList.Remove(move_symbol);
				card_2.preferMoveSymbolList.Remove(symbol);
				card_2.aiSymbolMatchedList.Remove(move_symbol);
				card_2.aiPreferMoveSymbolList.Remove(symbol);
				//1 Change eliminatePosList of card_2 from "symbol" to Vector2
				card_2.eliminatePosList.Add(new Vector2(symbol.transform.position.x, symbol.transform.position.y));
				//1.1 Add symbol to symbolList of card_1
				card_1.symbolList.Add(symbol);
				//1.2 Remove symbol from symbolList of card_2
				card_2.symbolList.Remove(symbol);
				//2 Add symbol to new position of card_1
				//2.1 Change symbol's parent to card_1
				move_symbol.transform.SetParent(card_1.transform);
				//5 Member Variable Assignment
				move_symbol.cardIndex = 3;			//cardIndex of cardOpponent is 3
                // The symbol goes to the opponent card's first free position at z = -1 through the
                // AI move animation call.
                move_symbol.AiMoveBetweenCards(new Vector3(card_1.eliminatePosList[0].x, card_1.eliminatePosList[0].y, -1));
                //2.3 Remove eliminatePos who has been occupied by symbol
                card_1.eliminatePosList.RemoveAt(0);
			}
			else
            {
            	// Falls back to generating symbols when there is nothing to move or no free
            	// position.
            	card_1.AiGenerateSymbolsByEliminatePosList();
            }
		}

		// Once the opponent card is full, the bottom card is refilled, which also resets the AI
		// timer and re-enables input.
		GenerateOtherSymbolForBottomCard();
	}
}
