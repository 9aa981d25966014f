/*
 * Lists one reward cell per rank key and highlights the cell whose tier contains the given rank.
 * InitDuelPoint then asks the duel point ladder for the entry at each key's rank and writes its
 * duel points into the matching cell. Close plays a sound and destroys the dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Dobble.Net;

public class UIDialogDuelRewardInfo : MonoBehaviour {

    private const string REWARDINFO_CELL = "UIControlRewardCell";

    [SerializeField] private RectTransform _rtfContent;
    [SerializeField] private Button _btnClose;

    /// <summary>
    /// Maps each rank key to its cell. InitDuelPoint and the ladder callbacks depend on it, so Init
    /// must run first.
    /// </summary>
    private Dictionary<int, UIControlRewardCell> uiControlRewardDic = new Dictionary<int, UIControlRewardCell>();

    void Start () {
        _btnClose.onClick.AddListener(OnClickClose);
	}

    void Update() {

    }

    public void Init(Dictionary<int, ItemInfo> infoDic, int rank = -1)
    {
        // The dictionary's enumeration order is used as the tier order. The highlight test assumes
        // the keys come out in ascending order.
        List<KeyValuePair<int, ItemInfo>> infos = new List<KeyValuePair<int, ItemInfo>>(infoDic);
        for (int i = 0; i < infos.Count; i++)
        {
            Object asset = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(REWARDINFO_CELL);

            GameObject go = Instantiate(asset) as GameObject;
            go.transform.SetParent(_rtfContent);
            go.GetComponent<RectTransform>().SetAsLastSibling();
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            UIControlRewardCell control = go.GetComponent<UIControlRewardCell>();
            control.Init(infos[i].Key, infos[i].Value, 0);
            // Keys come from a dictionary, so each cell gets its own entry.
            uiControlRewardDic[infos[i].Key] = control;
            // A rank of -1 means no highlight. With keys 1, 10 and 50 and a rank of 7, the first
            // cell needs a rank of exactly 1, and the second is lit because 1 < 7 <= 10. A rank of
            // 60 lights none.
            if (rank != -1)
            {
                if (i == 0)
                {
                    if(rank == 1)
                        control.SetIsHightLigt(true);
                }
                else
                {
                    if (rank <= infos[i].Key)
                    {
                        if (rank > infos[i-1].Key)
                            control.SetIsHightLigt(true);
                    }
                }
            }
        }
    }

    public void InitDuelPoint()
    {
        foreach (KeyValuePair<int, UIControlRewardCell> keyValuePair in uiControlRewardDic)
        {
            // One coroutine per cell, so the requests run side by side and finish in any order.
            StartCoroutine(StartRefreshGoldRankListInfo(keyValuePair.Key));
        }
    }

    private IEnumerator StartRefreshGoldRankListInfo(int rank)
    {
        GetDuelPointLadderParameter goldRankParam = new GetDuelPointLadderParameter();
        goldRankParam.startRank = rank;
        // Asks for the single ladder entry at this rank, so the cell shows that position's duel
        // points.
        goldRankParam.count = 1;
        var getGoldRankResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetDuelPointLadderAPI, GetDuelPointLadderParameter, GetDuelPointLadderResult>(goldRankParam);
        yield return StartCoroutine(getGoldRankResult);
        // On error, or on an empty result, the cell keeps its current duel point.
        if (getGoldRankResult.hasError)
        {
            Debug.Log(string.Format("<color=red>Get Gold Rank fail</color>"));
        }
        else
        {
            if (getGoldRankResult.result.infos != null && getGoldRankResult.result.infos.Count > 0)
            {
                uiControlRewardDic[rank].SetDuelPoint(getGoldRankResult.result.infos[0].duelPoint);
            }
            Debug.Log(string.Format("<color=green>Get Gold Rank success!</color>" + (getGoldRankResult.result.infos != null ? getGoldRankResult.result.infos.Count : 0)));
        }
    }

    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);
        // Destroying the object also stops any ladder coroutines still running on it.
        Destroy(this.gameObject);
    }
}
