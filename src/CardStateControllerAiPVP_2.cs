/*
 * Runs two state machines side by side each frame, one for the player's card moves (currentState)
 * and one for the AI's (ai_currentState), each stepping through begin, duration and end phases of
 * symbol elimination and refill. A begin case moves to its duration state and starts work on
 * cardController, and the duration state waits until a coroutine or other code sets the end state.
 * Each refill coroutine waits until the other machine is in its own refill-duration state or idle
 * before generating bottom-card symbols. When the controller's ShouldRefillBothCards is set, the
 * first pass clears it and jumps to a second-move end state, and the isFinishSecondMove and
 * isAiFinishSecondMove flags make that second pass do the refill.
 */
using UnityEngine;
using System.Collections;


public class CardStateControllerAiPVP_2 : CardStateController {

	/// <summary>
	/// AI state, advanced by the second switch in Update; IDLE means the AI side has nothing in
	/// progress.
	/// </summary>
	public AiCardStates ai_currentState;

	[HideInInspector]
	public bool ai_isScorePopUpComplete = false;

    /// <summary>
    /// True only during the player's second pass of a both-cards refill; MoveSymbolToCardA reads it
    /// to choose whether to generate bottom symbols and whether to start another pass.
    /// </summary>
    private bool isFinishSecondMove = false;

    private bool isAiFinishSecondMove = false;

	public bool AiIsIdle
	{
		get
		{
			return ai_currentState == AiCardStates.IDLE;
		}
	}


	protected override void Update () {
		// Both switches run every frame, so one machine can react on the same frame the other
		// changes state.
		switch (currentState)
        {
		case CardStates.CLEAR_MATCHED_SYMBOLS_BEGIN:
			{
				currentState = CardStates.CLEAR_MATCHED_SYMBOLS_DURATION;
				cardController.EliminateSymbols();
			}
			break;
		case CardStates.CLEAR_MATCHED_SYMBOLS_DURATION:
			{
				// Waiting for CLEAR_MATCHED_SYMBOLS_END
			}
			break;
		case CardStates.CLEAR_MATCHED_SYMBOLS_END:
			{
                isFinishSecondMove = false;

                // Polled every frame: AddSymbolForTopCard is called again on each frame until
                // CheckAllEliminationCompleted returns true, and only then does the state move on.
                isScorePopUpComplete = cardController.CheckAllEliminationCompleted();

                cardController.AddSymbolForTopCard();

                if (isScorePopUpComplete) {
                    isScorePopUpComplete = false;

                    currentState = CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN;
                }

			}
			break;

        // Entered only from MoveSymbolToCardA; setting the flag makes the next refill generate
        // bottom symbols, and this pass calls the opponent-move method instead of
        // AddSymbolForTopCard.
        case CardStates.CLEAR_MATCHED_SYMBOLS_END2:
        {
                isFinishSecondMove = true;

                isScorePopUpComplete = cardController.CheckAllEliminationCompleted();
                cardController.AiMoveSymbolForOpponentCard();

                if (isScorePopUpComplete)
                {
                    isScorePopUpComplete = false;

                    currentState = CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN;
                }

            }
            break;

		case CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN:
			{
				currentState = CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION;

                StartCoroutine(MoveSymbolToCardA());
			}
			break;
		case CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION:
			{

			}
			break;
			// No case in this switch leaves this state, so UpdateGeneralCountDic runs every frame
			// until currentState is changed elsewhere.
			case CardStates.MOVE_AND_CLEAR_BOTTOM_END:
        {
			cardController.UpdateGeneralCountDic();
            }
            break;
	    case CardStates.CLASSIC_MATCHED_SYMBOLS_END:
            {
				currentState = CardStates.IDLE;
            }
            break;
        default:
            {

            }
            break;
        }



		// Mirrors the player machine, but the first end pass calls AiMoveSymbolForOpponentCard and
		// the second calls AddSymbolForTopCard, the reverse of the player side.
		switch (ai_currentState)
		{
		case AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_BEGIN:
			{
				ai_currentState = AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_DURATION;
				cardController.AiEliminateSymbols();
			}
			break;
		case AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_DURATION:
			{
				// Waiting for AI_CLEAR_MATCHED_SYMBOLS_END
			}
			break;
		case AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_END:
			{
                isAiFinishSecondMove = false;

				ai_isScorePopUpComplete = cardController.CheckAllEliminationCompleted();
                cardController.AiMoveSymbolForOpponentCard();

				if (ai_isScorePopUpComplete) {
					ai_isScorePopUpComplete = false;

					ai_currentState = AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_BEGIN;
				}

			}
			break;
        case AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_END2:
        {
                isAiFinishSecondMove = true;

                ai_isScorePopUpComplete = cardController.CheckAllEliminationCompleted();
                cardController.AddSymbolForTopCard();

                if (ai_isScorePopUpComplete)
                {
                    ai_isScorePopUpComplete = false;

                    ai_currentState = AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_BEGIN;
                }

            }
            break;

		case AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_BEGIN:
			{
				ai_currentState = AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_DURATION;

				StartCoroutine(AiMoveSymbolToCardOppo());
			}
			break;
		case AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_DURATION:
			{

			}
			break;
		case AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_END:
			{
				// Unlike the player's bottom-refill end, the AI end returns straight to IDLE.
				ai_currentState = AiCardStates.IDLE;
			}
			break;
		case AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_END:
			{
				ai_currentState = AiCardStates.IDLE;
			}
			break;
		default:
			{

			}
			break;
		}



	}



	public override bool IsAiIdle()
	{
		return ai_currentState == AiCardStates.IDLE;
	}


	/// <summary>
	/// Waits SymbolMoveTime from BattleConfigs, 0.5 seconds if the config gives none, then waits
	/// frame by frame for the AI machine to be refilling or idle.
	/// </summary>
	protected override IEnumerator MoveSymbolToCardA()
	{
		float moveTime = 0.5f;
		BattleConfigs.TryGetValue<float>("SymbolMoveTime", ref moveTime);
		yield return new WaitForSeconds(moveTime);

		while (ai_currentState != AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_DURATION && ai_currentState != AiCardStates.IDLE) {
			yield return null;
		}

        // Generates when no both-cards refill is pending, or when one is and this is the second
        // pass; only the first pass of a both-cards refill skips it.
        if (((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards == false || 
            (((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards == true && isFinishSecondMove == true))
        {
            ((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).GenerateNewSymbolForBottomCard();
        }

		yield return new WaitForSeconds(symbolInitingTime + 0.1f);

		// Advances only if still in the duration state, so a state set elsewhere during the waits
		// is left alone.
		if (currentState == CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION)
		{
			currentState = CardStates.MOVE_AND_CLEAR_BOTTOM_END;
		}

        // Example: flag true, first pass: nothing is generated, the state is set to END and then
        // overwritten with END2 in the same step; clearing the flag means the second pass takes
        // the generate branch and does not come back here.
        if (((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards == true && isFinishSecondMove == false)
        {
            ((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards = false;
            currentState = CardStates.CLEAR_MATCHED_SYMBOLS_END2;
        }

	}


	protected IEnumerator AiMoveSymbolToCardOppo()
	{
		float moveTime = 0.5f;
		BattleConfigs.TryGetValue<float>("SymbolMoveTime", ref moveTime);
		yield return new WaitForSeconds(moveTime);

		// Waits for the player machine to be in its bottom-refill duration state or idle.
		while (currentState != CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION && currentState != CardStates.IDLE) {
			yield return null;
		}

        if (((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards == false || 
            (((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards == true && isAiFinishSecondMove == true))
        {
            ((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).GenerateNewSymbolForBottomCard();
        }
        yield return new WaitForSeconds(symbolInitingTime + 0.1f);

		if (ai_currentState == AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_DURATION)
		{
			ai_currentState = AiCardStates.AI_ADD_NEW_SYMBOL_FOR_TOP_END;
		}

        // ShouldRefillBothCards is shared with the player coroutine, so whichever coroutine
        // reaches this check first clears it.
        if (((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards == true && isAiFinishSecondMove == false)
        {
            ((CardControllerAiPVP_2)cardController as CardControllerAiPVP_2).ShouldRefillBothCards = false;
            ai_currentState = AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_END2;
        }
	}

	public override bool CheckAiEliminationEnable()
	{
		// AI elimination is refused while either machine is in any classic-match phase; every
		// other state allows it.
		if (currentState == CardStates.CLASSIC_MATCHED_SYMBOLS_BEGIN ||
			currentState == CardStates.CLASSIC_MATCHED_SYMBOLS_DURATION ||
            currentState == CardStates.CLASSIC_MATCHED_SYMBOLS_END ||
			ai_currentState == AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_BEGIN ||
			ai_currentState == AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_DURATION ||
            ai_currentState == AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_END)
		{
			return false;
		}
		return true;
	}


	public override bool CheckIdle()
	{
		// Idle only when both the player and AI machines are idle.
		return IsIdle && AiIsIdle;
	}

	public override void ResetCardState()
	{
		base.ResetCardState();
		// Also returns the AI machine to IDLE after the base reset.
		ai_currentState = AiCardStates.IDLE;
	}
}
