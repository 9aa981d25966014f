/*
 * Extends the base buff parameters with a reference to a fury bar UI.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DobbleSkillBuffParasFuryProfessor : DobbleSkillBuffParas
{
    public UIFuryBar furyBar;
}
