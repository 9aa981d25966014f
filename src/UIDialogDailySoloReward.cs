/*
 * Reward dialog for the daily solo event: it shows the player's rank, the event name, an icon for
 * the rank bracket and one cell per reward item. Init fills everything and tells the caller
 * whether any reward is a box. InitMailInfo stores the mail that is later sent to the controller.
 * Collect plays a sound and runs a coroutine that shows loading, waits for the controller's reward
 * request, then closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class UIDialogDailySoloReward : UIBase
{
    [SerializeField]
    private Text _txtTitle;

    [SerializeField]
    private Text _txtYouStood;

    [SerializeField]
    private Text _txtcollect;

    [SerializeField]
    private Text _txtRank;

    [SerializeField]
    private Text _txtEventName;

    [SerializeField]
    private GameObject _goRewardCell;

    [SerializeField]
    private RectTransform _rtfRewardPanel;

    [SerializeField]
    private Button _btnCollect;
    
    [SerializeField]
    private Image _imgRewardIcon;

    /// <summary>
    /// Indexed by the rank bracket that Init finds, so it needs an entry for each bracket index.
    /// </summary>
    [SerializeField]
    private List<Sprite> _spRankList;

    [SerializeField]
    private GameObject uiDialogNewUnlockedPrefab;

    private MailInfo _mailinfo;

    /// <summary>
    /// Set by Init, passed on when collecting; _boxType holds the open type of the last box reward
    /// found.
    /// </summary>
    private bool _isBox;
    private UIControlBox.EBoxType _boxType;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Empty override, so the escape key does not close this dialog.
    /// </summary>
    protected override void OnEscape() 
    {
    }

    void Start()
    {
        _btnCollect.onClick.AddListener(OnClickCollect);
    }

    void Update()
    {

    }

    /// <summary>
    /// Each label's current text is used as its localization key, so the labels must still hold
    /// their keys when this runs.
    /// </summary>
    public void Init(int rank, string eventname, List<ItemInfo> rewards, out bool isBox)
    {
        _txtTitle.text = LocalizationManager.Get(_txtTitle.text);
        _txtYouStood.text = LocalizationManager.Get(_txtYouStood.text);
        _txtcollect.text = LocalizationManager.Get(_txtcollect.text);

        _txtRank.text = rank.ToString();

        _txtEventName.text = LocalizationManager.Get(eventname);

        DailySoloRewardTemplateInfo dailySoloRewardInfo = null;

        if (EventDataManager.instance.TryGetDailySoloRewardInfo(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out dailySoloRewardInfo))
        {
            // The ranks list holds ascending bracket bounds, and a rank goes to bracket i+1 when
            // ranks[i] < rank <= ranks[i+1]. With ranks [0,1,3,10], rank 2 falls in (1,3], giving
            // index 2. A rank above the last bound leaves index at -1, so the default icon stays.
            int index = -1;
            for (int i = 0; i < dailySoloRewardInfo.ranks.Count; i++)
            {
                if (i < dailySoloRewardInfo.ranks.Count - 1)
                {
                    if (rank > dailySoloRewardInfo.ranks[i] && rank <= dailySoloRewardInfo.ranks[i + 1])
                    {
                        index = i + 1;
                    }
                }
                else
                {
                    break;
                }
            }

            if (index != -1)
            {
                if (_spRankList[index] != null)
                {
                    _imgRewardIcon.sprite = _spRankList[index];
                }
            }
        }
       

        StringBuilder sb = new StringBuilder();
        sb.Append("<color=green> reward:");

        _isBox = false;

        foreach (var reward in rewards)
        {
            // Each reward gets its own cell under the reward panel, with its position reset to
            // zero and its scale to one.
            GameObject obj = UnityEngine.Object.Instantiate(_goRewardCell);
            UIRewardCell rewardCell = obj.GetComponent<UIRewardCell>();
            rewardCell.transform.SetParent(_rtfRewardPanel);
            rewardCell.transform.localPosition = new Vector3(0, 0, 0);
            rewardCell.transform.localScale = Vector3.one;
            rewardCell.SetData(reward, UIRewardCell.ERewardScreen.NA);

            if (reward.type == ItemType.Box)
            {
                _isBox = true;
                // The box's open type string is parsed into the enum by name; a name that is not
                // in EBoxType makes Enum.Parse throw.
                string openType = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(reward.id)].boxOpenType;
                _boxType = (UIControlBox.EBoxType)System.Enum.Parse(typeof(UIControlBox.EBoxType), openType);
            }

            sb.AppendFormat("{0} x {1} ", reward.id, reward.count);
        }
        sb.Append("</color>");

        isBox = _isBox;
    }


    /// <summary>
    /// This must be called before the player presses collect, because StartCollectRewardProc passes
    /// this mail to the controller.
    /// </summary>
    public void InitMailInfo(MailInfo mailinfo) 
    {
        _mailinfo = mailinfo;
    }

    private void OnClickCollect()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok", 1.0f);
        StartCoroutine(StartCollectRewardProc());

    }

    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1.0f);
        MonoSingleton<UIManager>.instance.Close(this);
    }

    private IEnumerator StartCollectRewardProc()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARDMAIL"));
        // The loading screen stays up until the controller's coroutine finishes, and only then is
        // the dialog closed.
        yield return StartCoroutine( MonoSingleton<DailySoloEventController>.instance.StartGetReward(_mailinfo, _isBox, _boxType));
        MonoSingleton<LoadingManager>.instance.HideLoading();

        MonoSingleton<UIManager>.instance.Close(this);
    }
}
