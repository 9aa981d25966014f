/*
 * Links several symbols with ring and line effects while the buff runs. Casting turns on the
 * skill's current-skill mode and subscribes DoEliminate once to the player's or the AI's
 * elimination event. It then picks symbols from a candidate list into the shared LinkSymbolList
 * and starts a coroutine that draws a ring on the first symbol and a line plus a ring on each
 * later one. A linked elimination reported by the card controller, a silence or a destroy clears
 * the list and every spawned effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillLinkBuff : DobbleSkillBuff
{
    /// <summary>
    /// Target count of linked symbols, from the first power parameter; the first pick counts as
    /// one, so the loop adds at most needLinkNum-1 more.
    /// </summary>
    private int needLinkNum;
    /// <summary>
    /// Every ring and line spawned, kept so that InactivityLinkBuff can destroy them all.
    /// </summary>
    private List<GameObject> linkVFX = new List<GameObject>();
    private GameObject ringVFX;
    private GameObject lineVFX;
    /// <summary>
    /// Null when the passed parameters are not a DobbleSkillBuffParasLink; CastBuff then does
    /// nothing beyond the base.
    /// </summary>
    private DobbleSkillBuffParasLink _buffParas;
    /// <summary>
    /// Stops DoEliminate from being subscribed twice; InactivityLinkBuff resets it so that the next
    /// cast subscribes again.
    /// </summary>
    private bool isEventAdd;

    public DobbleSkillLinkBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        needLinkNum = Convert.ToInt32(dobbleSkill.SkillProperty.powerParameters[0]);
        ringVFX = dobbleInBattle.ringVFX;
        lineVFX = dobbleInBattle.lineVFX;
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasLink;
    }

    public override void CastBuff()
    {
        base.CastBuff();

        if(_buffParas != null)
        {
            dobbleSkill.ToggleCurrentSkills(true, _buffParas);

            // The AI and the player report eliminations through different events, so the handler
            // goes on the one that matches the caster.
            if(_buffParas.isAi)
            {
                if(!isEventAdd)
                {
                    BattleManager.Instance.cardController.onAiEliminateSymbolsComplete += DoEliminate;
                    isEventAdd = true;
                }
            } else
            {
                if(!isEventAdd)
                {
                    BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
                    isEventAdd = true;
                }
            }
        }

        if(_buffParas != null)
        {
            ActivityLinkSkill();
        }
    }

    public override void SilenceBuff()
    {
        base.SilenceBuff();

        InactivityLinkBuff();
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();

        InactivityLinkBuff();

        if(_buffParas != null)
        {
            _buffParas = null;
        }
    }

    private void ActivityLinkSkill()
    {
        // Candidates come from the parameters' symbolListA, in the ascending order given by
        // SymbolCalculateUtilNew.
        List<GameObject> result = SymbolCalculateUtilNew.Instance.GetLinkList(_buffParas.symbolListA, ESymbolUtilOrder.ASCENDING);

        if (result == null || result.Count == 0)
        {
            if (result != null)
            {
                result.Clear();
            }
            result = null;
            return;
        }
        int index = -1;
        GameObject targetSymbolToAdd = null;
        // A first symbol is picked only when the list is empty; if it already holds links, the new
        // picks extend it.
        if (_buffParas.LinkSymbolList.Count == 0)
        {
            index = Random.Range(0, result.Count);
            targetSymbolToAdd = result[index];
            if(targetSymbolToAdd != null)
            {
                _buffParas.LinkSymbolList.Add(targetSymbolToAdd);
                result.RemoveAt(index);
            }
        }

        // This also covers a null first pick, which leaves the list empty.
        if (_buffParas.LinkSymbolList.Count <= 0)
        {
            return;
        }

        // Example: needLinkNum 3 with 5 candidates gives one first pick plus two loop picks, three
        // in all. With only 2 candidates, the loop stops when they run out, leaving two.
        for (int i = 1; i < needLinkNum && result.Count > 0; i++)
        {
            //step1: randomly choose symbol
            index = Random.Range(0, result.Count);

            //step2: add target symbol to list
            targetSymbolToAdd = result[index];
            // A null candidate is skipped but still uses up one loop step.
            if(targetSymbolToAdd != null)
            {
                _buffParas.LinkSymbolList.Add(targetSymbolToAdd);

                // remove it from the list
                result.RemoveAt(index);
            }
        }

        // The coroutine runs on this component, so StopAllCoroutines in DoEliminate can cut the
        // drawing short.
        StartCoroutine(UpdateLinkLine());

        result.Clear();
        result = null;
    }

    IEnumerator UpdateLinkLine()
    {
        // The enter and quit effect calls bracket the drawing; an empty list returns right after
        // the enter call.
        dobbleSkill.PRIMITIVE_ENTER_EFFECT();
        List<GameObject> linkGOList = _buffParas.LinkSymbolList;
        if (linkGOList.Count <= 0)
        {
            yield break;
        }

        Symbol symbol = linkGOList[0].GetComponent<Symbol>();
        // isLinked on the Symbol stops a symbol that already has effects from getting a second set
        // on a repeated cast.
        if(!symbol.isLinked)
        {
            GameObject point = Instantiate(ringVFX);
            point.transform.SetParent(dobbleInBattle.transform);
            linkVFX.Add(point);

            DobbleSkillLinkRingCtrl ringControl
                = point.GetComponent<DobbleSkillLinkRingCtrl>();

            ringControl.GenerateRing(linkGOList[0].transform.position);

            symbol.isLinked = true;
        }

        for (int i = 1; i < linkGOList.Count; i++)
        {
            symbol = linkGOList[i].GetComponent<Symbol>();
            if(!symbol.isLinked)
            {
                // Each line runs from the previous symbol in the list to this one, so the links
                // form a chain in pick order.
                GameObject line = Instantiate(lineVFX);

                line.transform.SetParent(dobbleInBattle.transform);
                linkVFX.Add(line);

                DobbleSkillLinkLineCtrl lineControl
                    = line.GetComponent<DobbleSkillLinkLineCtrl>();

                lineControl.GenerateLine(
                    linkGOList[i - 1].transform.position,
                    linkGOList[i].transform.position
                );

                GameObject point = Instantiate(ringVFX);
                point.transform.SetParent(dobbleInBattle.transform);
                linkVFX.Add(point);

                DobbleSkillLinkRingCtrl ringControl
                    = point.GetComponent<DobbleSkillLinkRingCtrl>();

                ringControl.GenerateRing(linkGOList[i].transform.position);

                symbol.isLinked = true;
                symbol.IsBornBySkill = true;

                // The wait comes only after a newly drawn link, so symbols that are already linked
                // are passed at once.
                yield return new WaitForSeconds(lineControl.DrawLineTime);
            }
        }

        // Input is re-enabled and current-skill mode turned off only after the whole chain is
        // drawn.
        GlobleStateController.instance.currentState
            = GlobleStateController.GameStates.ENABLE_INPUT;

        dobbleSkill.PRIMITIVE_QUIT_EFFECT();

        dobbleSkill.ToggleCurrentSkills(false, null);
    }

    /// <summary>
    /// Returns true only for a symbol that is not in the link list and whose symbolID differs from
    /// the ID of every linked symbol.
    /// </summary>
    private bool predicateLink(GameObject go)
    {
        bool predicate = true;
        int symbolID = go.GetComponent<Symbol>().symbolID;
        if(!_buffParas.LinkSymbolList.Contains(go))
        {
            for (int i = 0; i < _buffParas.LinkSymbolList.Count; i++)
            {
                if (_buffParas.LinkSymbolList[i].GetComponent<Symbol>().symbolID == symbolID)
                {
                    predicate = false;
                }
            }
        }
        else
        {
            predicate = false;
        }

        return predicate;
    }

    private void InactivityLinkBuff()
    {
        if(_buffParas != null)
        {
            // Clearing the shared list means the next cast starts again with a fresh first pick.
            _buffParas.LinkSymbolList.Clear();
        }

        foreach(GameObject go in linkVFX)
        {
            Destroy(go);
        }

        linkVFX.Clear();

        // Lets the next CastBuff subscribe DoEliminate again.
        isEventAdd = false;
    }

    /// <summary>
    /// Runs after each elimination, but acts only when the controller flags the elimination as
    /// linked. It then stops the drawing, detaches itself and clears the links; other eliminations
    /// leave the chain in place.
    /// </summary>
    private void DoEliminate()
    {
        if(_buffParas != null)
        {
            if(_buffParas.isAi)
            {
                // Requires the controller to be a CardControllerAiPVP when the caster is the AI;
                // otherwise the as-cast gives null.
                CardControllerAiPVP aiCardController = BattleManager.Instance.cardController as CardControllerAiPVP;

                if(aiCardController.isAiLinkedEliminate)
                {
                    StopAllCoroutines();

                    aiCardController.onAiEliminateSymbolsComplete -= DoEliminate;

                    InactivityLinkBuff();
                }
            } else
            {
                CardController cardController = BattleManager.Instance.cardController;

                if (cardController.isLinkedEliminate)
                {
                    StopAllCoroutines();

                    cardController.onEliminateSymbolsComplete -= DoEliminate;

                    InactivityLinkBuff();
                }
            }
        }
    }
}
