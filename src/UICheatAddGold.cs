/*
 * A debug panel whose three buttons each start a coroutine that asks the server, through the cheat
 * API, to change the item "SC" by 100, 1000 or 10000. The loading overlay covers the request. Only
 * a successful reply changes the local gold, then the items and inventory returned by the server
 * are applied and the profile is saved. A failed reply logs and hides the overlay without touching
 * the profile.
 */
using Dobble.Net;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICheatAddGold : MonoBehaviour
{
    [SerializeField]
    private Button _btn_100_gold;
    [SerializeField]
    private Button _btn_1000_gold;
    [SerializeField]
    private Button _btn_10000_gold;
	
	void Start ()
    {
        _btn_100_gold.onClick.AddListener(OnClick_100_Gold);
        _btn_1000_gold.onClick.AddListener(OnClick_1000_Gold);
        _btn_10000_gold.onClick.AddListener(OnClick_10000_Gold);
	}

    void OnClick_100_Gold()
    {
        StartCoroutine(GetGold(100));
    }

    void OnClick_1000_Gold()
    {
        StartCoroutine(GetGold(1000));
    }

    void OnClick_10000_Gold()
    {
        StartCoroutine(GetGold(10000));
    }

    IEnumerator GetGold(int count)
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress("Get Gold");

        // The ID and count lists are read as pairs by index, so each ID needs exactly one count at
        // the same position.
        CheatParameter parameter = new CheatParameter();
        parameter.modifyItemIds = new System.Collections.Generic.List<string>();
        parameter.modifyItemIds.Add("SC");
        parameter.modifyItemCounts = new System.Collections.Generic.List<int>();
        parameter.modifyItemCounts.Add(count);

        var result = MonoSingleton<NetworkManager>.instance.SendMessage<ICheatAPI, CheatParameter, CheatResult>(parameter, null, null, true, 0, false, null);
        // The result object is itself the coroutine, and the wait ends only when the request has
        // finished.
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red>Get Gold failed!</color>"));
            MonoSingleton<LoadingManager>.instance.HideLoading();
            yield break;
        }

        Debug.Log(string.Format("<color=green>Get Gold success</color>"));
        // The local change happens only here, after the server accepted it, so the client never
        // shows gold the server refused.
        UserProfileManager.instance.ModifyGold(count);
        UserProfileManager.instance.UpdateItems(result.result.items);
        UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
        UserProfileManager.instance.Save();

        // Hidden on success here, and on failure in the branch above.
        MonoSingleton<LoadingManager>.instance.HideLoading();
    }
}
