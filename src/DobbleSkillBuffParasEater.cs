/*
 * Extends the base buff parameters with a card and a matched symbol list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class DobbleSkillBuffParasEater : DobbleSkillBuffParas
{
    public NormalCard card;
    public List<Symbol> matchedList;
}
