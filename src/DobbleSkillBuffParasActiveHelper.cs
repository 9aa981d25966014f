/*
 * Extends the base buff parameters with matched symbols, objects to eliminate, an active symbol ID
 * and a count.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DobbleSkillBuffParasActiveHelper : DobbleSkillBuffParas
{
    public List<Symbol> matchedList;
    public List<GameObject> toEliminateList;
    public int activeSymbolID;
    public int activeTimes;
}
