/*
 * Runs a repeating per-frame timer cycle for a trick symbol: wait out the start delay, charge
 * until TrickSymbolBorn is called, live for the duration, then fire OnTrickSymbolDie and wait
 * again. InitTrickSymbol supplies the BattleData reread while charging and disappearing.
 */
using UnityEngine;
public class TrickSymbolManager : MonoBehaviour {

	public enum SymbolState{BLOCKING,CHARGING,LIVING,DISAPPEARING,ENDING}


	public Callback OnTrickSymbolDie;

	private BattleData _currentBattleData;
	private float _symbolBlockTime, _symbolLivingTime;
	
	public SymbolState currentSymbolState{get;private set;}



	void Start () 
	{
		currentSymbolState = SymbolState.BLOCKING;		
	}
	
	// State Machine
	void Update () 
	{
		switch(currentSymbolState)
		{
			// Tests the remaining time before subtracting, so the switch happens on the frame that
			// would take it to zero or below.
			case SymbolState.BLOCKING: if(_symbolBlockTime <= Time.deltaTime){currentSymbolState = SymbolState.CHARGING;}
										_symbolBlockTime -= Time.deltaTime;
										break;
			
			// Refills the living timer every frame until an outside call moves the state to
			// LIVING.
			case SymbolState.CHARGING: _symbolLivingTime = _currentBattleData.symbolDuration; 
										break;
		
		   	case SymbolState.LIVING:    if(_symbolLivingTime <= Time.deltaTime)
										{
											TrickSymbolDie();
											if(OnTrickSymbolDie != null){ OnTrickSymbolDie();}
										}
										_symbolLivingTime -= Time.deltaTime;
										break;
										
			case SymbolState.DISAPPEARING:  _symbolBlockTime = _currentBattleData.symbolStart;
											currentSymbolState = SymbolState.BLOCKING;
											break;
			default:break;
		}	
	}


	public void InitTrickSymbol(BattleData bd)
	{
		_currentBattleData = bd;
		_symbolBlockTime = bd.symbolStart;
		_symbolLivingTime = bd.symbolDuration;
		currentSymbolState = SymbolState.BLOCKING;
	}

	public void TrickSymbolBorn()
	{
		currentSymbolState = SymbolState.LIVING;
	}

	public void TrickSymbolDie()
	{
		currentSymbolState = SymbolState.DISAPPEARING;
	}

	public void DestroyTrickSymbol()
	{
		// ENDING has no Update case, so the timers stop and no callback can fire.
		OnTrickSymbolDie = null;
		currentSymbolState = SymbolState.ENDING;
	}

	public float GetTimeToCollectGhost()
	{
		// Elapsed living time, e.g. duration 5 with 3.2 left gives 1.8; 0 while charging.
		return _currentBattleData.symbolDuration - _symbolLivingTime;
	}

}
