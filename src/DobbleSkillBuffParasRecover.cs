/*
 * Extends the base buff parameters with a black hole object, recover symbols, the last eliminated
 * symbol's count and ID, a recover cap, an opponent symbol, a bottom card and two sorting layer
 * names.
 */
using UnityEngine;
using System.Collections.Generic;

public class DobbleSkillBuffParasRecover : DobbleSkillBuffParas
{
    public GameObject blackHole;

    public List<Symbol> recoverSymbols;
    public int lastEliminatedSymbolNum;
    public int lastEliminatedSymbolID;

    public int maxRecoverNum;
    public Symbol oppoMatched;

    public Card bottomCard;
    public string TopSymbolSortingLayer;
    public string BottomSymbolSortingLayer;
}
