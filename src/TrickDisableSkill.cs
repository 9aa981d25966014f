/// <summary>
/// Trick disable skill.
/// </summary>
public class TrickDisableSkill : Trick
{
    /// <summary>
    /// Both references are copied from the manager in InitTrick; iceCtrl may be null and is checked
    /// before each use.
    /// </summary>
    private DobbleSkillFreezeTrickIceCtrl iceCtrl;
    private UIDobbleInBattle uiDobbleInBattle;
    #region  overriders
    #region  PUBLIC
    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);
        isContinuous = false;

        iceCtrl = manager.dobbleIceVFXCtrl;
        uiDobbleInBattle = manager.uiDobbleInBattle;
    }

    /// <summary>
    /// Lifts the silence and removes the ice; InterruptTrick also arrives here after its own
    /// relieve call.
    /// </summary>
    public override void DestroyTrick()
    {
        base.DestroyTrick();
        //relive dobble's skill
        uiDobbleInBattle.RelieveSilenceSkill();

        if (iceCtrl != null)
        {
            iceCtrl.DestroyIce();
        }
    }

    public override void InterruptTrick()
    {
        base.InterruptTrick();

        uiDobbleInBattle.RelieveSilenceSkill();

        DestroyTrick();
    }
#endregion
#region PROTECTED
    protected override void CastTrick()
    {
        base.CastTrick();

        // Silencing happens only when the battle UI reports that a skill can be silenced;
        // otherwise isCasting is set back to false and no ice is shown.
        if (uiDobbleInBattle.CanSilenceSkill())
        {
            uiDobbleInBattle.SilenceSkill();

            if (iceCtrl != null)
            {
                iceCtrl.gameObject.SetActive(true);
                // The ice effect is played with the manager's trickLength, the same length the
                // trick runs.
                iceCtrl.Play(trickManager.trickLength);
            }
        }
        else
        {
            isCasting = false;
            UnityEngine.Debug.Log("No Dobble, can not disable Dobble");
        }

    }
    
#endregion
    #endregion
}
