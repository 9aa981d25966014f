/*
 * Extends the base buff parameters with a reference to a fury bar UI.
 */
using UnityEngine;

public class DobbleSkillBuffParasColorMatch : DobbleSkillBuffParas
{
    public UIFuryBar furyBar;
}
