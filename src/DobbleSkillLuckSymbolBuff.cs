/*
 * Marks one symbol on a card as lucky per cast and gives the luck factor to the score manager for
 * the player or the AI. Each cast picks a random symbol that is not yet lucky from the caster's
 * card, records it in luckySymbols, flags it and bounces the skill's UI image. StopBuff(index)
 * unmarks the symbol stored at that index, and destroying the buff unmarks every symbol on the
 * card. RemoveLuckSymbol also drops buffDurationList entries at the positions of destroyed
 * symbols, so the two lists stay aligned by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillLuckSymbolBuff : DobbleSkillBuff
{
    public int luckFactor;
    private List<Symbol> luckySymbols = new List<Symbol>();
    private DobbleSkillBuffParas _buffParas;

    public DobbleSkillLuckSymbolBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        // The first power parameter is truncated toward zero; for example, "2.7" gives 2.
        luckFactor = (int)Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas;

        // The luck factor reaches the score manager as soon as the parameters are set, before any
        // cast.
        if(_buffParas.isAi)
        {
            BattleManager.Instance.scoreManager.AiLuckFactor = luckFactor;
        } else
        {
            BattleManager.Instance.scoreManager.LuckFactor = luckFactor;
        }
    }

    public override void CastBuff()
    {
        base.CastBuff();

        GenerateLuckSymbol();
    }

    public override void StopBuff(int index)
    {
        base.StopBuff(index);

        RemoveLuckSymbol(index);
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();

        List<GameObject> symbolList = null;
        if(_buffParas != null)
        {
            if(_buffParas.isAi)
            {
                // For the AI, the opponent card of a CardControllerAiPVP_2 is used; for the
                // player, the first card in cardList.
                symbolList = (BattleManager.Instance.cardController as CardControllerAiPVP_2)
                                    .cardOpponent.GetComponent<NormalCard>().symbolList;
            } else
            {
                symbolList = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCard>().symbolList;
            }
        }

        if(symbolList != null)
        {
            for (int i = 0; i < symbolList.Count; i++)
            {
                symbolList[i].GetComponent<Symbol>().isLucky = false;
            }
        }

        // Only the tracked list is emptied here; the flags were already cleared above on the
        // card's current symbols.
        luckySymbols.Clear();

        if(_buffParas != null)
        {
            _buffParas = null;
        }
    }
    
    private void GenerateLuckSymbol()
    {
        List<int> indexs = new List<int>();

        List<GameObject> symbolList = null;

        if(_buffParas.isAi)
        {
            symbolList = (BattleManager.Instance.cardController as CardControllerAiPVP_2)
                                .cardOpponent.GetComponent<NormalCard>().symbolList;
        } else
        {
            symbolList = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCard>().symbolList;
        }


        for (int i = 0; i < symbolList.Count; i++)
        {
            // Only symbols that are not already lucky are candidates, so repeated casts mark
            // different symbols. If every symbol is lucky, indexs is empty and indexs[0] throws.
            if (!symbolList[i].GetComponent<Symbol>().isLucky)
            {
                indexs.Add(i);
            }
        }

        var luckyIndex = Random.Range(0, indexs.Count);
        var luckyObject = symbolList[indexs[luckyIndex]];
        var luckySymbol = luckyObject.GetComponent<Symbol>();

        luckySymbols.Add(luckySymbol);

        LuckyImgJump(dobbleSkill.UIDobbleSkill.GetComponent<RectTransform>());

        // The symbol stores the world position of the skill's UI image.
        luckySymbol.LuckySkillImgPos = dobbleSkill.UIDobbleSkill.transform.position;

        luckySymbol.isLucky = true;

        indexs.Clear();
    }

    private void RemoveLuckSymbol(int index)
    {
        // Destroyed symbols compare equal to null in Unity, so this pass drops them and shifts
        // index to match. For [a, null, c] with index 2, removing position 1 makes index 1, which
        // still points at c. If index pointed at the removed entry, it becomes -1 and nothing is
        // unmarked.
        for(int i = 0; i < luckySymbols.Count; i++)
        {
            if(luckySymbols[i] == null)
            {
                luckySymbols.RemoveAt(i);
                if(i < index)
                {
                    index--;
                }
                else if(i == index)
                {
                    index = -1;
                }
                if(i < buffDurationList.Count)
                {
                    buffDurationList.RemoveAt(i);
                }

                // Steps back so that the entry which moved into position i is checked as well.
                i--;
            }
        }

        // The bounds check covers index -1 and any index past the end of the list.
        if(index >= 0 && index < luckySymbols.Count && luckySymbols[index] != null)
        {
            luckySymbols[index].isLucky = false;
            luckySymbols.RemoveAt(index);
        }
    }

    /// <summary>
    /// Drops the UI image 15 units over 0.2 s and bounces it back over 0.5 s. It then sets the
    /// original position exactly, so the image ends where it began.
    /// </summary>
    private void LuckyImgJump(RectTransform uiSkill)
    {
        var orign = uiSkill.anchoredPosition3D;

        var to = new Vector3(orign.x, orign.y - 15f, orign.z);

        LeanTween.move(uiSkill, to, 0.2f).setEase(LeanTweenType.easeInExpo).setOnComplete(
            () =>
            {
                LeanTween.move(uiSkill, orign, 0.5f).setEase(LeanTweenType.easeOutBounce).setOnComplete(
                    () =>
                    {
                        uiSkill.anchoredPosition3D = orign;
                    }
                );
            }
        );
    }
}
