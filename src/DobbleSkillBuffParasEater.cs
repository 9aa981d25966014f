using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ActPath;
using ActPath.Pathfinding;
using DG.Tweening;

public class DobbleSkillBuffParasEater : DobbleSkillBuffParas
{
    public NormalCard card;
    public List<Symbol> matchedList;
}
