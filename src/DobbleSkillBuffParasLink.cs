/*
 * Extends the base buff parameters with a list of link symbol objects.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DobbleSkillBuffParasLink : DobbleSkillBuffParas
{
    public List<GameObject> LinkSymbolList;
}
