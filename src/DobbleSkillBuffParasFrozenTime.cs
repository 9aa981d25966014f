/*
 * Extends the base buff parameters with the opponent's card, two ice controllers and a size
 * factor.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DobbleSkillBuffParasFrozenTime : DobbleSkillBuffParas
{
    public NormalCard oppoCard;
    public DobbleSkillFrozenTimeCardIceCtrl iceControl;
    public DobbleSkillTimeSlowerBigIceCtrl iceBigControl;
    public float size_factor;
}
