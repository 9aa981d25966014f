/*
 * Runs the card-clearing sequence as a per-frame state machine. Update advances currentState and
 * calls the shared CardController. The isScorePopUpComplete flag, set from outside, and the
 * MoveSymbolToCardA coroutine move the machine past the states that wait.
 */
using UnityEngine;
using System.Collections;

public class CardStateController : MonoBehaviour {

	public enum CardStates {
		IDLE,
		CLEAR_MATCHED_SYMBOLS_BEGIN,
		CLEAR_MATCHED_SYMBOLS_DURATION,
		CLEAR_MATCHED_SYMBOLS_END,
		CLEAR_MATCHED_SYMBOLS_END2,
		MOVE_AND_CLEAR_BOTTOM_BEGIN,
		MOVE_AND_CLEAR_BOTTOM_DURATION,
		MOVE_AND_CLEAR_BOTTOM_END,
		FILL_BOTTOM,
		TRICK_NAME,
		TRICK_EFFECT,
		CLASSIC_MATCHED_SYMBOLS_BEGIN,
		CLASSIC_MATCHED_SYMBOLS_DURATION,
		CLASSIC_MATCHED_SYMBOLS_END,
	}

	public CardStates currentState;

	[HideInInspector]
	public bool isScorePopUpComplete = false;

	protected CardController cardController;

	[HideInInspector]
	public bool wrongClick = false;

	protected float symbolInitingTime = 0.35f;
	public bool IsIdle
	{
		get { return currentState == CardStates.IDLE; }
	}

	// Use this for initialization
	void Start () {
		cardController = BattleManager.Instance.cardController;
		BattleConfigs.TryGetValue<float>("SymbolInitingTime", ref symbolInitingTime);
	}

	// Update is called once per frame
	protected virtual void Update () {
		// CLEAR_MATCHED_SYMBOLS_DURATION and MOVE_AND_CLEAR_BOTTOM_END do not change state here,
		// so EliminateSymbols or UpdateGeneralCountDic is called every frame until other code
		// moves currentState on.
		switch (currentState){
		case CardStates.CLEAR_MATCHED_SYMBOLS_BEGIN:
			currentState = CardStates.CLEAR_MATCHED_SYMBOLS_DURATION;
			break;
		case CardStates.CLEAR_MATCHED_SYMBOLS_DURATION:
			cardController.EliminateSymbols();
			break;
		case CardStates.CLEAR_MATCHED_SYMBOLS_END:
			if (isScorePopUpComplete)
			{
				// The flag is consumed here, so the next clear waits for a new score popup.
				isScorePopUpComplete = false;
				currentState = CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN;
			}
			break;
		case CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN:
			// The state changes before the coroutine starts, so the next frame cannot start a
			// second one.
			currentState = CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION;
			StartCoroutine(MoveSymbolToCardA());
			break;
		case CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION:
			break;
		case CardStates.MOVE_AND_CLEAR_BOTTOM_END:
			cardController.UpdateGeneralCountDic();
			break;
		case CardStates.CLASSIC_MATCHED_SYMBOLS_END:
			currentState = CardStates.IDLE;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Waits 0.1 s, has the controller add a symbol to the top card, and waits one frame. It then
	/// waits SymbolMoveTime, with 0.5 passed to TryGetValue, before setting END.
	/// </summary>
	protected virtual IEnumerator MoveSymbolToCardA(){
		yield return new WaitForSeconds(0.1f);
		cardController.AddSymbolForTopCard();
		yield return null;
		float moveTime = 0.5f;
		BattleConfigs.TryGetValue<float>("SymbolMoveTime", ref moveTime);
		yield return new WaitForSeconds(moveTime);
		currentState = CardStates.MOVE_AND_CLEAR_BOTTOM_END;
	}

	//Logic of Ai will conflict with clear combo, therefore use this function for the states in which Ai need to be idle.
	public virtual bool IsAiIdle(){
		return false;
	}

	//Ai can eliminate symbols in some states.
	public virtual bool CheckAiEliminationEnable(){
		// AI elimination is refused while a classic match is being played out.
		if (currentState == CardStates.CLASSIC_MATCHED_SYMBOLS_BEGIN ||
			currentState == CardStates.CLASSIC_MATCHED_SYMBOLS_DURATION ||
			currentState == CardStates.CLASSIC_MATCHED_SYMBOLS_END){
			return false;
		}
		return true;
	}

	//Whether the current state allow elimination.
	public virtual bool CheckIdle(){
		return IsIdle;
	}

	public virtual void ResetCardState(){
		currentState = CardStates.IDLE;
		// This also cancels a running MoveSymbolToCardA or DelaySetWrongClickOver, so neither
		// changes state or flags afterwards.
		StopAllCoroutines();
	}

	/// <summary>
	/// After wrongClickTime seconds, global input is re-enabled and wrongClick is cleared.
	/// </summary>
	public void SetWrongClick(float wrongClickTime){
		wrongClick = true;
		StartCoroutine(DelaySetWrongClickOver(wrongClickTime));
	}

	private IEnumerator DelaySetWrongClickOver(float time){
		yield return new WaitForSeconds(time);
		GlobleStateController.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
		wrongClick = false;
	}
	
	
}
