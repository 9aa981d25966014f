/*
 * Fills one row of the daily solo rewards list for a given rank. Init looks up the reward table
 * for the controller's current time slot and finds the rank's position in that table's rank list.
 * That position picks the background sprite, the text colours and the label form. Init then shows
 * the score the controller holds for that rank and the first reward item. Awake first sets the
 * labels to dashes, so a row whose time slot has no reward info keeps those placeholders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlDailySoloRewardItem : MonoBehaviour
{
    private const string DAILYSOLO_RANK_FIRST   = "LOC_DAILYSOLO_FIRST";
    private const string DAILYSOLO_RANK_TOP     = "LOC_TOP";

    [SerializeField]
    private Text _txtRank;
    [SerializeField]
    private Text _txtTopRank;
    [SerializeField]
    private Image _imgRankBg;
    [SerializeField]
    private Text _txtScoreToBeat;
    [SerializeField]
    private UIRewardCell _uiReward;
    [SerializeField]
    private Image _imgPlayerMark;
    [SerializeField]
    private Sprite[] _spTopList;
    /// <summary>
    /// Indexed by the rank's position in the rank list; positions past the end reuse the last
    /// colour.
    /// </summary>
    public static Color32[] COLOR_RANK = new Color32[]  
                                                {   new Color32(178, 111, 4 , 255),
                                                    new Color32(83 , 97 , 106, 255),
                                                    new Color32(121, 48 , 5 , 255),
                                                    new Color32(95 , 95 , 95 , 255),
                                                    new Color32(87 , 74 , 112, 255)
                                                };
    public static Color32[] COLOR_TOP_RANK = new Color32[]
                                                {   new Color32(222, 52 , 52 , 255),
                                                    new Color32(14 , 74 , 86 , 255),
                                                    new Color32(204, 48 , 224, 255),
                                                    new Color32(64 , 54 , 203, 255),
                                                    new Color32(108, 104, 150, 255)
                                                };
    public UIRewardCell uiReward { get { return _uiReward; } }
    private void OnEnable()
    {
    }

    private void Awake()
    {
        _txtScoreToBeat.text = "--";

        _txtRank.text = "-";
        _txtTopRank.text = "--";
    }

    public void Init(int rank)
    {
        DailySoloRewardTemplateInfo dsInfo;
        if (EventDataManager.instance.TryGetDailySoloRewardInfo(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out dsInfo))
        {
            var rankingsList = dsInfo.ranks;
            // The rank's position in the table; e.g. ranks {1, 3, 10, 50} and rank 10 give 2, and
            // a rank not in the list gives -1.
            var index = rankingsList.FindIndex(s => s == rank);
            // Positions past the sprite array's end reuse the last sprite.
            _imgRankBg.sprite = index > _spTopList.Length - 1 ? _spTopList[_spTopList.Length - 1] : _spTopList[index];

            if (rank == 1)
            {
                // Rank 1 gets its own localized first-place label.
                _txtTopRank.text = LocalizationManager.Get(DAILYSOLO_RANK_FIRST) + "!";
                _txtRank.text = rank.ToString();
            }
            else if (index < rankingsList.Count - 1)
            {
                // Ranks before the last entry fill the rank into the localized top label as its
                // format argument.
                _txtTopRank.text = string.Format(LocalizationManager.Get(DAILYSOLO_RANK_TOP) + "!", rank);
                _txtRank.text = rank.ToString();
            }
            else if (index == rankingsList.Count - 1)
            {
                // The last entry stands for every rank below the one before it; with {1, 3, 10,
                // 50} and rank 50, both labels read "10+".
                _txtRank.text = string.Format("{0}+", rankingsList[index - 1]);
                _txtTopRank.text = string.Format("{0}+", rankingsList[index - 1]);
            }

            _txtRank.color = index > COLOR_RANK.Length - 1 ? COLOR_RANK[COLOR_RANK.Length - 1] : COLOR_RANK[index];
            _txtTopRank.GetComponent<Outline>().effectColor = index > COLOR_TOP_RANK.Length - 1 ? COLOR_TOP_RANK[COLOR_TOP_RANK.Length - 1] : COLOR_TOP_RANK[index];

            //! upate score to beat.

            UserEventRankInfo myRank;
            // Shows the score the controller holds for this rank, or 0 points when it has none.
            if (MonoSingleton<DailySoloEventController>.instance.dailySoloUserRanksDic.TryGetValue(rank, out myRank))
            {
                _txtScoreToBeat.text = string.Format("{0:n0} " + LocalizationManager.Get("LOC_PTS"), myRank.score);
            }
            else
            {
                _txtScoreToBeat.text = string.Format("{0:n0} " + LocalizationManager.Get("LOC_PTS"), 0);
            }

            List<ItemInfo> items = null;
            // Only the first reward item is shown.
            if (EventDataManager.instance.TryGetDailSoloRewardItems(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, rank, out items))
            {
                _uiReward.SetData(items[0], UIRewardCell.ERewardScreen.SceneDailySolo);
            }
        }

    }

    /// <summary>
    /// Shows or hides the mark for the player's own row.
    /// </summary>
    public void InitUserSit(bool isSit)
    {
        _imgPlayerMark.gameObject.SetActive(isSit);
    }
}
