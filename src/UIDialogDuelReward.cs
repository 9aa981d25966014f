/*
 * A reward dialog that shows the rank, the duel points and one cell for each reward item. The
 * collect button runs PVPManager's reward coroutine behind a loading screen, passing the box type
 * taken from the rewards, and then destroys the dialog. Init must run before collecting so that
 * _boxType matches the rewarded box.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDialogDuelReward : MonoBehaviour {

    [SerializeField] private Text _txtRank;
    [SerializeField] private Text _txtDuelPoint;
    [SerializeField] private GameObject _goRewardCell;
    [SerializeField] private RectTransform _rtfRewardPanel;
    [SerializeField] private Button _btnCollect;

    private MailInfo _mailinfo;
    /// <summary>
    /// Stays Normal when no reward is a box.
    /// </summary>
    private UIControlBox.EBoxType _boxType = UIControlBox.EBoxType.Normal;

	void Start () {
        _btnCollect.onClick.AddListener(OnClickCollect);
    }
	
	void Update () {

	}

    public void Init(int rank, int duelpoint, List<ItemInfo> rewards)
    {
        _txtRank.text = rank.ToString();
        _txtDuelPoint.text = duelpoint.ToString();
        // When several rewards are boxes, the last one decides _boxType.
        foreach (ItemInfo iteminfo in rewards)
        {
            var unit = Instantiate(_goRewardCell).GetComponent<UIRewardCell>();
            unit.transform.SetParent(_rtfRewardPanel);
            unit.transform.localPosition = new Vector3(0f, 0f, 0f);
            unit.transform.localScale = Vector3.one;
            unit.SetData(iteminfo);
            if (iteminfo.type == ItemType.Box)
            {
                var iconName = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(iteminfo.id)].icon;
                int typeNum = 1;
                // The last character of the icon name is parsed as the type number; an icon ending
                // in "3" gives 3. If parsing fails, TryParse writes 0, so the initial 1 does not
                // survive. An empty name makes Substring throw.
                int.TryParse(iconName.Substring(iconName.Length - 1, 1), out typeNum);
                _boxType = (UIControlBox.EBoxType)typeNum;
            }
        }
    }

    public void InitMailInfo(MailInfo mailinfo)
    {
        _mailinfo = mailinfo;
    }

    void OnClickCollect()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok", 1, false);
        StartCoroutine(StartCollectRewardProc());
    }

    IEnumerator StartCollectRewardProc()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARD"));
        // The coroutine is started on PVPManager, and this one waits for it to finish before
        // hiding the loading screen.
        yield return MonoSingleton<PVPManager>.instance.StartCoroutine(MonoSingleton<PVPManager>.instance.StartGetPVPReward(_boxType));
        MonoSingleton<LoadingManager>.instance.HideLoading();

        // The dialog is destroyed only after the request completes.
        Destroy(this.gameObject);
    }
}
