using UnityEngine;
using UnityEngine.UI;

//the player's dobble in the battle: its animations and its speech bubble
public class UIDobbleCharacterInBattle : MonoBehaviour
{
    [SerializeField]
    protected GameObject dialog;
    [SerializeField]
    protected Text txtDialog;

    protected const float DIALOG_SHOW_TIME = 3f;

    public UIDobbleAnimatorCtrl animatorCtrl { get; set; }

    public bool InLead { set { if (value) PlayAnimation("Happy"); } }
    public bool FellBehind { set { if (value) PlayAnimation("Sad"); } }
    public bool IsEqual { set { if (value) PlayAnimation("Idle"); } }

    public void Init()
    {
        HideDialog();
        IsEqual = true;
    }

    public void ClearCharacter()
    {
        HideDialog();
        animatorCtrl = null;
    }

    public void GetStunned()
    {
        PlayAnimation("Stunned");
    }

    public void ReleasePower()
    {
        PlayAnimation("ReleasePower");
    }

    public void PlayFuryModeAnim()
    {
        PlayAnimation("Fury");
    }

    public void StopFuryModeAnim()
    {
        PlayAnimation("Idle");
    }

    public void ShowTextDialog(string text, bool autoHide)
    {
        CancelInvoke("HideDialog");
        txtDialog.text = text;
        dialog.SetActive(true);
        if (autoHide)
            Invoke("HideDialog", DIALOG_SHOW_TIME);
    }

    public void HideDialog()
    {
        dialog.SetActive(false);
    }

    protected void PlayAnimation(string trigger)
    {
        if (animatorCtrl != null)
            animatorCtrl.Play(trigger);
    }
}
