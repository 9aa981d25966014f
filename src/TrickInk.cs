/*
 * Spawns ink for one trick. Casting creates one top and one bottom ink prefab under the
 * TrickManager, starts each effect for trickLength and tracks both in trickObjs. Destroying or
 * interrupting destroys every tracked object and empties the list. TrickInkPVP reuses the list and
 * this cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrickInk : Trick
{
    /// <summary>
    /// Spawned ink objects owned by this trick; subclasses add to it so the shared DestroyTrick
    /// removes them too.
    /// </summary>
    protected List<GameObject> trickObjs = new List<GameObject>(4);
    const float trickLenghtAdjust = 0.5f;

    #region  overriders

    #region  public
    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);

        isContinuous = false;
    }

    public override void DestroyTrick()
    {
        base.DestroyTrick();
        foreach (GameObject o in trickObjs)
        {
            Destroy(o);
        }
        trickObjs.Clear();
    }

    public override void InterruptTrick()
    {
        base.InterruptTrick();

        DestroyTrick();
    }
    #endregion
    #region  protected

    protected override void CastTrick()
    {
        AudioManager.Instance.PlaySFX("SFX_Trick_Splash");
        base.CastTrick();

        // Each prefab is parented under the manager so it sits in the trick system's hierarchy.
        GameObject inkTop = GameObject.Instantiate(trickManager.inkTopPrefab);
        inkTop.transform.SetParent(trickManager.transform);
        if (inkTop != null)
        {
            TrickInkVFXCtrl inkVFXCtrl = inkTop.GetComponent<TrickInkVFXCtrl>();
            inkVFXCtrl.Play(trickManager.trickLength);
        }
        trickObjs.Add(inkTop);

        GameObject inkBottom = GameObject.Instantiate(trickManager.inkBottomPrefab);
        inkBottom.transform.SetParent(trickManager.transform);
        if (inkBottom != null)
        {
            TrickInkVFXCtrl inkVFXCtrl = inkBottom.GetComponent<TrickInkVFXCtrl>();
            inkVFXCtrl.Play(trickManager.trickLength);
        }
        trickObjs.Add(inkBottom);
    }
    #endregion
    #endregion // overriders
}
