/*
 * Base parameter bag passed to skill buffs: two symbol object lists, a character position, an AI
 * flag and a charge factor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class DobbleSkillBuffParas
{
    public List<GameObject> symbolListA;
    public List<GameObject> symbolListB;
    public Vector3 dobbleChracterPosition;
    public bool isAi;
    public int chargeFactor;
}
