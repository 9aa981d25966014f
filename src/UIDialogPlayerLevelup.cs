/*
 * Shows the level-up reward popup. Init fills in the level, the fixed energy reward and the
 * unlocks granted at this level, plus a preview of the next higher level that unlocks something;
 * all of it comes from PVPDataManager's levelUpUnlockDic and is localized. Init then starts a
 * coroutine that shows or hides the unlock block and resizes the background. The claim button is
 * wired once, disabled on click and re-enabled by the next Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 玩家等级提升弹窗
/// </summary>
public class UIDialogPlayerLevelup : UIBase {

    /// <summary>界面完整高度</summary>
    private const float S_HEIGHT = 1452;
    /// <summary>界面高度间隔(由于文字数量导致的界面形态变化高度差)</summary>
    private const float INTERVAL_HEIGHT = 100;

    /// <summary>每次提升获得的能量</summary>
    private const int ENERGY_REWARD = 10;

    [SerializeField] private Button _btnOpen;                            // 领取奖励按钮
    [SerializeField] private Text _txtCurLevel;                          // 等级数字
    [SerializeField] private Text _txtCurLevelReward;                    // 等级奖励
    [SerializeField] private RectTransform _rtfBg;                       // 背景
    [SerializeField] private RectTransform _rtfContentText;              // 本次升级内容
    [SerializeField] private RectTransform _rtfExpectContentText;        // 下次提升内容
    [SerializeField] private Text _txtContentText;                       // 本次升级描述
    [SerializeField] private Text _txtExpectText;                        // 下次提示描述
    [SerializeField] private GameObject _goVFXLight;                     // 背景光动画
    /// <summary>
    /// Whether this level has at least one unlock entry; it decides between the long and short
    /// layout.
    /// </summary>
    private bool isShowSet;

    /// <summary>本地化字段：升级获得能量</summary>
    private const string LOC_LEVELUP_ENERGY = "LOC_ENERGY_REFILL_FULL";
    /// <summary>本地化字段：玩家升级解锁xx</summary>
    private const string LOC_LEVELUP_UNLOCK = "LOC_LEVELUP_UNLOCK";
    /// <summary>本地化字段：升级解锁等级</summary>
    private const string LOC_LEVELUP_UNLOCKLEVEL = "LOC_LEVELUP_UNLOCKLEVEL";
    /// <summary>本地化字段：下次升级解锁xx</summary>
    private const string LOC_LEVELUP_NEXT = "LOC_LEVELUP_NEXT";

    /// <summary>
    /// 弹窗初始化
    /// </summary>
    /// <param name="level"></param>
    public void Init(int level) {
        _btnOpen.interactable = true;
        _txtCurLevel.text = level.ToString();
        _txtCurLevelReward.text = string.Format(LocalizationManager.Get(LOC_LEVELUP_ENERGY), ENERGY_REWARD);

        var unlockInfo = new List<Tuple<string, int>>();
        // Each entry pairs a localization key with a level number.
        if (PVPDataManager.instance.levelUpUnlockDic.TryGetValue(level, out unlockInfo)) {
            string unlock = string.Empty;
            for (int i=0;i<unlockInfo.Count;i++) {
                string lv = string.Empty;
                // An Item2 of -1 leaves the level text empty, so the unlock template gets only the
                // localized name.
                if (unlockInfo[i].Item2 != -1) {
                    lv = string.Format(LocalizationManager.Get(LOC_LEVELUP_UNLOCKLEVEL), unlockInfo[i].Item2);
                }
                var u = string.Format(LocalizationManager.Get(LOC_LEVELUP_UNLOCK), LocalizationManager.Get(unlockInfo[i].Item1),lv);

                //最后一个不换行
                if (i+1 < unlockInfo.Count) {
                    u += "\n";
                }

                unlock += u;
            }
            _txtContentText.text = unlock;
            _txtContentText.fontSize = 40;

            isShowSet = (unlockInfo.Count > 0);
        } else {
            // With no entry the old content text is left as it was, but the layout coroutine hides
            // that block.
            isShowSet = false;
        }

        //查看下次升级解锁
        bool isfindExpect = false;
        // Takes the first entry, in the dictionary's enumeration order, whose key is above the
        // current level; e.g. level 5 with entries 3, 8 and 12 picks 8 and passes a distance of 3
        // to the template.
        foreach (var info in PVPDataManager.instance.levelUpUnlockDic) {
            if(info.Key > level) {
                isfindExpect = true;
                string tmp = string.Empty;
                for(int i=0;i< info.Value.Count; i++) {
                    var txt = LocalizationManager.Get(info.Value[i].Item1) + " ";
                    // Here the level suffix is added only for positive values, and the name is
                    // followed by a space.
                    if (info.Value[i].Item2 > 0) {
                        txt += string.Format(LocalizationManager.Get(LOC_LEVELUP_UNLOCKLEVEL), info.Value[i].Item2);
                    }
                    if (i + 1 < info.Value.Count) {
                        txt += "\n";
                    }
                    tmp += txt;
                }
                _txtExpectText.text = string.Format(LocalizationManager.Get(LOC_LEVELUP_NEXT),info.Key - level, tmp);
                _txtExpectText.fontSize = 40;
                break;
            }
        }
        // Hidden when no higher level has unlocks.
        _rtfExpectContentText.gameObject.SetActive(isfindExpect);

        //根据是否有解锁文本设定 界面结构
        StartCoroutine(SetLayoutIsL(isShowSet));
    }

    /// <summary>
    /// 设定界面布局内容
    /// </summary>
    /// <param name="isLong"></param>
    /// <returns></returns>
    private IEnumerator SetLayoutIsL(bool isLong) {
        _rtfContentText.gameObject.SetActive(isLong);
        // Waits one frame so the layout system updates the text rects before their heights are
        // read.
        yield return null;
        
        // E.g. with a 200 high preview and a 120 high unlock block the long layout is 1452+200+120
        // = 1772, and the short one is 1452+200-100 = 1552.
        float height = isLong?(S_HEIGHT + _rtfExpectContentText.rect.height + _rtfContentText.rect.height) : (S_HEIGHT + _rtfExpectContentText.rect.height- INTERVAL_HEIGHT);
        _rtfBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    private void Start() {
        // Added once here rather than in OnEnable, so reopening the popup does not stack handlers.
        _btnOpen.onClick.AddListener(OnClickGetReward);
    }

    protected override void OnEnable() {
        base.OnEnable();

        // Play(true) also starts child particle systems; OnDisable stops them the same way.
        _goVFXLight.GetComponent<ParticleSystem>().Play(true);
        AudioManager.Instance.PlaySFX("SFX_POPUP");
    }
    protected override void OnDisable() {
        base.OnDisable();

        _goVFXLight.GetComponent<ParticleSystem>().Stop(true);
    }

    /// <summary>
    /// 点击领取奖励 
    /// </summary>
    void OnClickGetReward() {
        // Stays off after a claim until Init runs again, which blocks repeated reward requests.
        _btnOpen.interactable = false;
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<TournamentController>.instance.GetLevelUpReward();
    }
}
