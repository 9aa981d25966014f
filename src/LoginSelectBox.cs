/*
 * Shows a dialog with two buttons, BtnLocal and BtnAir, each tied to a static callback that
 * callers assign before the box is used. Find reuses a box already in the scene or instantiates
 * one from the Resources prefab. ShowSimpliedProfileInfo fills one button with text lines and a
 * portrait. Pressing a button whose callback is set, pressing close, or pressing escape destroys
 * the box's GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
public class LoginSelectBox : UIBase
{
    /// <summary>
    /// These callbacks are static, so every instance shares them and they stay assigned after a box
    /// is destroyed.
    /// </summary>
    public static UnityAction RunLinkToPlayRealAccountToCurrentDevice;
    public static UnityAction RunLinkToPlayRealAccountWithProgress;
    public static UnityAction CloseButtonCall;
    public GameObject BtnLocal;
    public GameObject BtnAir;
    public Button ButtonClose;
    public enum LinkProfileType
    {
        Local,
        Cloud
    }
    public void Awake()
    {
        // When the matching callback is unset, a press does nothing and the box stays open;
        // otherwise the callback runs before the box is destroyed.
        BtnLocal.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (RunLinkToPlayRealAccountToCurrentDevice != null)
            {
                RunLinkToPlayRealAccountToCurrentDevice.Invoke();
                Destroy(this.gameObject);
            }

        });
        BtnAir.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (RunLinkToPlayRealAccountWithProgress != null)
            {
                RunLinkToPlayRealAccountWithProgress.Invoke();
                Destroy(this.gameObject);
            }

        });
        // Unlike the two choice buttons, the close path destroys the box even when CloseButtonCall
        // is unset.
        ButtonClose.GetComponent<Button>().onClick.AddListener(CloseLoginSelectBox);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Escape goes through the same close path, so CloseButtonCall fires here as well.
    /// </summary>
    protected override void OnEscape()
    {
        CloseLoginSelectBox();
    }

    /// <summary>
    /// Returns the first LoginSelectBox that FindObjectsOfType reports, which skips inactive
    /// objects; otherwise it instantiates the prefab, and returns null after logging if the prefab
    /// is missing or lacks this component.
    /// </summary>
    public static LoginSelectBox Find()
    {
        var result = default(LoginSelectBox);
        var found = FindObjectsOfType<LoginSelectBox>();
        if (found == null || found.Length == 0)
            result = null;
        else
            result = found[0];

        if (result != null)
            return result;

        var loginSelectBoxPrefab = Resources.Load<GameObject>("Prefabs/LoginSelectBox");
        if (loginSelectBoxPrefab != null)
        {
            var loginSelectBoxObj = Object.Instantiate<GameObject>(loginSelectBoxPrefab);
            result = loginSelectBoxObj.GetComponent<LoginSelectBox>();
        }

        if (result == null)
            Debug.LogError("can not found login select box ui!");

        return result;
    }

    public void ShowSimpliedProfileInfo(List<string> playerInfo, LinkProfileType profileType, string iconId, string iconUrl)
    {
        // Only the button matching profileType is updated, and the other keeps its current text
        // and icon.
        switch (profileType)
        {
            case LinkProfileType.Local:
                BtnLocal.GetComponent<ShowSimplifiedLinkProfileInfo>().ShowSimplifiedProfileInfo(playerInfo);
                // Falls back to the default portrait when the icon lookup returns null.
                BtnLocal.GetComponent<ShowSimplifiedLinkProfileInfo>().icon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(iconId, true, true) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
                break;
            case LinkProfileType.Cloud:
                BtnAir.GetComponent<ShowSimplifiedLinkProfileInfo>().ShowSimplifiedProfileInfo(playerInfo);
                BtnAir.GetComponent<ShowSimplifiedLinkProfileInfo>().icon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(iconId, true, true) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
                break;
            default:
                break;
        }
    }

    public void CloseLoginSelectBox()
    {
        if (CloseButtonCall != null)
        {
            CloseButtonCall.Invoke();
        }
        Destroy(this.gameObject);
    }

}
