/*
 * Extends the base buff parameters with copied and origin symbol objects, matched symbols and a
 * bottom card.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DobbleSkillBuffParasMirror : DobbleSkillBuffParas
{
    public List<GameObject> copiedSymbols;
    public List<GameObject> originSymbols;
    public List<Symbol> matchedList;
    public Card bottomCard;
}
