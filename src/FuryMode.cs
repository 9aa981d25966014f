using UnityEngine;

/// <summary>
/// different type of furyAction definition.
/// </summary>
public class FuryMode : MonoBehaviour
{
    /// <summary>
    /// Null until SetFuryModeController is called; the hooks below are empty and meant to be
    /// overridden.
    /// </summary>
    protected FuryModeController furyModeController;

    public void SetFuryModeController(FuryModeController controller)
    {
        furyModeController = controller;
    }

    /// <summary>
    /// all params init in start function;
    /// </summary>
    public virtual void StartFuryModeType()
    {

    }

    /// <summary>
    /// depends effect
    /// </summary>
    public virtual void DestroyFuryModeType()
    {
    }

    public virtual void ShowEnterAnimation()
    {
        
    }

    public virtual void ShowQuitAnimation()
    {

    }

    public virtual void FuryModeOperation(int symbolID)
    {

    }
}
