/*
 * Ink trick for player-versus-player battles. Instead of the top and bottom pair, it spawns a
 * single ink prefab placed over one card, sized by the current PVP trick property. It skips the
 * base cast and sets isCasting itself. The inherited DestroyTrick destroys what it adds to
 * trickObjs.
 */
using UnityEngine;

/// <summary>
/// This Trick is produce a vfx called Ink in PVPMatch
/// </summary>
public class TrickInkPVP : TrickInk
{

    float _trickInScale = 1f;
    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);
        // Scale factor read from the PVP trick property; this needs the manager to be a
        // TrickManagerPVP.
        _trickInScale = (manager as TrickManagerPVP).CurrentTrickProperty.trickPara;
    }

    #region  overriders
    #region  protected
    protected override void CastTrick()
    {
        AudioManager.Instance.PlaySFX("SFX_Trick_Splash");
        isCasting = true;
        TrickManagerPVP trickManagerPVP = trickManager as TrickManagerPVP;
        if(trickManagerPVP._isPlayerTrick)
        {
            GameObject inkTop = GameObject.Instantiate(trickManager.inkTopPrefab);
            inkTop.transform.SetParent(trickManager.transform);
            // The player's trick lands on the opponent's card and is drawn at 45% of the
            // configured scale, so a parameter of 2 gives 0.9.
            inkTop.transform.position = (BattleManager.Instance.cardController as CardControllerAiPVP_2).
				cardOpponent.transform.position;
            if (inkTop != null)
            {
                TrickInkVFXCtrl inkVFXCtrl = inkTop.GetComponent<TrickInkVFXCtrl>();
                inkVFXCtrl.SetScale(0.45f * _trickInScale);
                inkVFXCtrl.Play(trickManager.trickLength);
            }
            trickObjs.Add(inkTop);
        }
        else
        {
            GameObject inkTop = GameObject.Instantiate(trickManager.inkTopPrefab);
            inkTop.transform.SetParent(trickManager.transform);
            // Otherwise the ink covers the first card of the local card list at the full
            // configured scale.
            inkTop.transform.position = (BattleManager.Instance.cardController as CardControllerAiPVP_2).cardList[0].transform.position;
            if (inkTop != null)
            {
                TrickInkVFXCtrl inkVFXCtrl = inkTop.GetComponent<TrickInkVFXCtrl>();
                inkVFXCtrl.SetScale(_trickInScale);
                inkVFXCtrl.Play(trickManager.trickLength);
            }
            trickObjs.Add(inkTop);
        }
    }
    #endregion
    #endregion // overriders
}
