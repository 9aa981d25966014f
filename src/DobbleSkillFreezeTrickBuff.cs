/*
 * Freezes the trick system while the buff runs. Unless the trick manager is in its FREE state,
 * casting plays the ice effect for the buff's duration and interrupts tricks. Stopping or
 * destroying the buff removes the ice and restarts the trick timeline, and casting always returns
 * the global state to ENABLE_INPUT.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillFreezeTrickBuff : DobbleSkillBuff
{
    private DobbleSkillFreezeTrickIceCtrl iceCtrl;
    public DobbleSkillFreezeTrickBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        // Taken from the owning battle object; it may be null, and each use below checks for that.
        iceCtrl = dobbleInBattle.dobbleSkillFreezeTrickIceCtrl;
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();

        if(iceCtrl != null)
        {
            iceCtrl.DestroyIce();
            // Set to null so that later StopBuff or DestroyBuffEffect calls skip DestroyIce.
            iceCtrl = null;
        }

        BattleManager.Instance.trickManager.RestartTrickTimeLine();
    }

    public override void CastBuff()
    {
        base.CastBuff();

        // In the FREE state there is nothing to interrupt, so neither the ice nor the interrupt
        // happens; input is re-enabled in both cases.
        if(BattleManager.Instance.trickManager.trickState != TrickManager.ETrickSystemState.FREE)
        {
            if(iceCtrl != null)
            {
                iceCtrl.gameObject.SetActive(true);

                iceCtrl.Play(buffDuration);
            }

            BattleManager.Instance.trickManager.InterruptTrickSystem();
        }

        GlobleStateController.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    public override void StopBuff(int index = 0)
    {
        base.StopBuff();

        if(iceCtrl != null)
        {
            iceCtrl.DestroyIce();
        }

        // Unlike DestroyBuffEffect, this keeps iceCtrl, so a later cast can show the ice again.
        BattleManager.Instance.trickManager.RestartTrickTimeLine();
    }
}
