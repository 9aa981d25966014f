/*
 * Freezes the switch button for one trick. Casting makes the button non-interactable and plays an
 * ice particle effect; destroying or interrupting re-enables the button and stops and hides the
 * effect. InitTrick must run before a cast, as it pulls the button, ice image and particle system
 * from the TrickManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrickDisableSwitch : Trick
{
    private GameObject switchButton;
    public ParticleSystem iceControl;
    private GameObject iceImage;
    private Color defaultColor;

    #region  overriders

    #region  public
    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);

        isContinuous = false;


        switchButton = manager.SwitchButton;
        iceImage = manager.IceImage;
        iceControl = manager.iceControl;
        // Particles live 0.8 seconds past the trick, so a 5-second trick gives 5.8-second
        // particles.
        iceControl.startLifetime = trickManager.trickLength + 0.8f;
        iceControl.gameObject.SetActive(false);

        defaultColor = switchButton.GetComponent<Image>().color;

        iceImage.SetActive(false);
    }

    public override void DestroyTrick()
    {
        base.DestroyTrick();
        switchButton.GetComponent<Button>().interactable = true;

        iceImage.SetActive(false);

        // Stop(true) also stops child particle systems before the object is hidden.
        iceControl.Stop(true);
        iceControl.gameObject.SetActive(false);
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
        AudioManager.Instance.PlaySFX("SFX_FROZEN");
        base.CastTrick();

        switchButton.GetComponent<Button>().interactable = false;
        iceImage.SetActive(false);
        iceControl.gameObject.SetActive(true);
        iceControl.Play(true);
    }
    #endregion
    #endregion// overriders
}
