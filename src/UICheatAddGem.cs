/*
 * A debug panel whose three buttons each start a coroutine that asks the server, through the cheat
 * API, to change the item "HC" by 10, 100 or 1000. Only after the request succeeds does the same
 * amount get applied to the local profile, together with the items and inventory the server sends
 * back, and then the profile is saved. The loading overlay stays up for the whole round trip.
 */
using Dobble.Net;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICheatAddGem : MonoBehaviour
{
    [SerializeField]
    private Button _btn_10_gem;
    [SerializeField]
    private Button _btn_100_gem;
    [SerializeField]
    private Button _btn_1000_gem;
	
	void Start ()
    {
        _btn_10_gem.onClick.AddListener(OnClick_10_Gem);
        _btn_100_gem.onClick.AddListener(OnClick_100_Gem);
        _btn_1000_gem.onClick.AddListener(OnClick_1000_Gem);
	}

    void OnClick_10_Gem()
    {
        StartCoroutine(GetGem(10));
    }

    void OnClick_100_Gem()
    {
        StartCoroutine(GetGem(100));
    }

    void OnClick_1000_Gem()
    {
        StartCoroutine(GetGem(1000));
    }

    IEnumerator GetGem(int count)
    {
        // The overlay opens first and is hidden on both the error path and the success path, so no
        // return leaves it showing.
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress("Get Gem");

        // The two lists are parallel, so the ID at index 0 pairs with the count at index 0.
        CheatParameter parameter = new CheatParameter();
        parameter.modifyItemIds = new System.Collections.Generic.List<string>();
        parameter.modifyItemIds.Add("HC");
        parameter.modifyItemCounts = new System.Collections.Generic.List<int>();
        parameter.modifyItemCounts.Add(count);

        var result = MonoSingleton<NetworkManager>.instance.SendMessage<ICheatAPI, CheatParameter, CheatResult>(parameter, null, null, true, 0, false, null);
        // Yielding on the nested coroutine waits for the request to finish, so hasError and result
        // are only read afterwards.
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red>Get Gem failed!</color>"));
            MonoSingleton<LoadingManager>.instance.HideLoading();
            yield break;
        }

        Debug.Log(string.Format("<color=green>Get Gem success</color>"));
        // The local gem count gets the same delta, and then the server's item and inventory lists
        // are merged in before Save writes the profile.
        UserProfileManager.instance.ModifyGem(count);
        UserProfileManager.instance.UpdateItems(result.result.items);
        UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
        UserProfileManager.instance.Save();

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }
}
