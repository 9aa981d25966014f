using UnityEngine;

//a trick that disturbs the cards while its manager runs it
public class Trick : MonoBehaviour
{
    protected TrickManager trickManager;
    //a continuous trick tries to cast again while it is not casting; a one-shot trick tries once
    protected bool isContinuous = true;
    protected bool isCasting = false;
    private bool isCastTried = false;

    public DobbleTrickProperty TrickProperty { get; set; }

    //a boss trick casts when its manager's charge ends; a dobble's trick casts on the first update of its run
    public virtual void InitTrick(TrickManager manager)
    {
        trickManager = manager;
        isContinuous = true;
        isCasting = false;
        isCastTried = false;
        manager.onCastTrick -= OnManagerCastTrick;
        manager.onCastTrick += OnManagerCastTrick;
    }

    public virtual void UpdateTrick()
    {
        if (isCasting || (isCastTried && !isContinuous))
            return;

        isCastTried = true;
        CastTrick();
    }

    public virtual void DestroyTrick()
    {
        Debugger.Log("Trick " + GetType().Name + " ends");
        isCasting = false;
        if (trickManager != null)
            trickManager.onCastTrick -= OnManagerCastTrick;
    }

    public virtual void InterruptTrick()
    {
        isCasting = false;
    }

    protected virtual void CastTrick()
    {
        Debugger.Log("Trick " + GetType().Name + " cast");
        isCasting = true;
    }

    private void OnManagerCastTrick()
    {
        isCastTried = true;
        CastTrick();
    }
}
