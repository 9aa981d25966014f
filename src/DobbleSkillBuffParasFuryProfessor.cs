using UnityEngine;
using UnityEngine.UI;
using ActPath;
using ActPath.Pathfinding;
using DG.Tweening;

public class DobbleSkillBuffParasFuryProfessor : DobbleSkillBuffParas
{
    public UIFuryBar furyBar;
}
