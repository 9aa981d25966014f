/*
 * Colour-match skill that opens a "colour time" on its first block test. During colour time, each
 * completed elimination on the card controller counts as one cast. The skill sets its owner as the
 * current skill, turns on colour elimination for the AI or player controller, and subscribes
 * DoEliminate to the matching completion event. QuitColorTime undoes all of this when the cast
 * count runs out, or on silence or destroy. The fury bar shows how many eliminations remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class DobbleSkillColorMatch : DobbleSkill
{
    private DobbleSkillBuffParasColorMatch _buffParas;
    private List<GameObject> paints = new List<GameObject>();

    private bool isEventAdd = false;
    private bool isInColorTime = false;
    private UIFuryBar furyBar;
    /// <summary>
    /// Set to castNumber when colour time starts and lowered once per elimination; used only for
    /// the fury bar.
    /// </summary>
    private int furyBarCounter;

	public override void UpdateSkill()
	{
		base.UpdateSkill();
        if(furyBar != null)
            furyBar.UpdateProgress((float)furyBarCounter / (float)SkillProperty.castNumber, false);
	}

    /// <summary>
    /// Keeps the typed parameters and their fury bar here, and does not pass them on to the buff as
    /// the base method does.
    /// </summary>
    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        this._buffParas = buffParas as DobbleSkillBuffParasColorMatch;
        furyBar = this._buffParas.furyBar;
    }



    protected override void CastSkill()
    {
        base.CastSkill();
		this.dobbleSkillBuff.CastBuff();
    }

   

	public override void DestroySkill()
	{
		base.DestroySkill();
        // QuitColorTime must run before _buffParas is cleared, since it reads isAi to find which
        // controller to turn off and unsubscribe from.
        QuitColorTime();
        if(_buffParas != null)
        {
            _buffParas = null;
        }
	}

    public override void SilenceSkill()
    {
        base.SilenceSkill();
        QuitColorTime();
        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

	protected override void BlockConditionTest()
    {
        base.BlockConditionTest();
        if (_buffParas != null)
        {
            // The setup for entering colour time runs once; isInColorTime stops later block tests
            // from repeating it.
            if (!isInColorTime)
            {

                MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;

                ToggleCurrentSkills(true, _buffParas);

                isInColorTime = true;


                if (_buffParas != null)
                {
                    if (_buffParas.isAi)
                        (BattleManager.Instance.cardController as CardControllerAiPVP).EnableAiColorElimate(paints);
                    else
                        BattleManager.Instance.cardController.EnableColorElimate(paints);
                }
                if (furyBar != null)
                {
                    furyBar.OnEnterFuryMode();
                    furyBar.TurnOnFire(_buffParas.isAi);
                }
                furyBarCounter = SkillProperty.castNumber;
            }

            // isEventAdd keeps DoEliminate subscribed at most once; a second subscription would
            // count each elimination twice.
            if(!isEventAdd)
            {
                if (_buffParas != null)
                {
                    if (_buffParas.isAi)
                        (BattleManager.Instance.cardController as CardControllerAiPVP).onAiEliminateSymbolsComplete += DoEliminate;
                    else
                        BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
                }
                isEventAdd = true;

                this.dobbleSkillBuff.SkillBlockBuffExpression();
            }
        }
    }

    /// <summary>
    /// Each completed elimination fires one cast through OnBlockConditionReached and then uses up
    /// one charge. With castNumber 3, the third elimination brings CastNumberCounter to 0 and ends
    /// colour time.
    /// </summary>
    private void DoEliminate()
    {
        OnBlockConditionReached();
        this.CastNumberCounter--;

        furyBarCounter--;


        if (this.CastNumberCounter == 0)
        {
            if (isInColorTime)
            {
                QuitColorTime();
            }
        }
    }

    private void QuitColorTime()
    {
        ToggleCurrentSkills(false);
        this.isInColorTime = false;
        // Unsubscribing and resetting isEventAdd happen only while the parameters are still set,
        // since isAi picks which controller event to detach from.
        if (_buffParas != null)
        {
            if (_buffParas.isAi)
            {
                (BattleManager.Instance.cardController as CardControllerAiPVP).DisableAiColorElimate();
                (BattleManager.Instance.cardController as CardControllerAiPVP).onAiEliminateSymbolsComplete -= DoEliminate;
            }
            else
            {
                BattleManager.Instance.cardController.DisableColorElimate();
                BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
            }
            isEventAdd = false;
        }
        if (furyBar != null)
        {
            furyBar.OnExitFuryMode();
            if (_buffParas != null)
            {
                furyBar.TurnOffFire(_buffParas.isAi);
            }
        }
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }
}
