/*
 * Shows the arena reward box in one of three child views: progress toward the next box, ready to
 * open, or cooling down. Init picks the view from the server box status and the player's star
 * count, and cycles box definitions by opened-box count. While cooling, Update ticks the cooldown
 * view. When the cooldown completes, the state becomes COLLECTING and Init runs again with the
 * current star count. Opening raises onClickTreasureBox; the other two views only flash a hint
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIControlTournamentBox : MonoBehaviour
{
    #region MV

    [SerializeField]
    Button _btnNormalState;
    [SerializeField]
    Button _btnOpenState;
    [SerializeField]
    Button _btnCooldownState;
    [SerializeField]
    Text _txtHint;
    [SerializeField]
    UIControlNormalState _normalState;
    [SerializeField]
    UIControlOpenState _openState;
    [SerializeField]
    UIControlCooldownState _cooldownState;
    [SerializeField]
    List<Sprite> _boxSpriteList;
    [SerializeField]
    Sprite _spStarBox;

    public enum ETournamentBoxState
    {
        DISABLE,
        COOLING,
        COLLECTING
    }

    ETournamentBoxState _treasureState;
    public ETournamentBoxState state
    {
        get { return _treasureState; }
        set { _treasureState = value; }
    }

    string _curBoxName;
    public string boxName
    {
        set { _curBoxName = value; }
    }
    #endregion

    /// <summary>
    /// Must be filled before Init, since every branch of Init indexes into it.
    /// </summary>
    public List<PVPArenaBoxInfo> pvpArenaBoxInfo;
    AiPVPArenaBoxStatusInfo _pvprewardBoxStatus;

    public event Callback onClickTreasureBox;
    // Use this for initialization
    void Start()
    {
        _btnNormalState.onClick.AddListener(OnClickHint);
        _btnOpenState.onClick.AddListener(OnClickBox);
        _btnCooldownState.onClick.AddListener(OnClickHint);
    }

    void Update()
    {
        if (_treasureState == ETournamentBoxState.COOLING)
        {
            _cooldownState.UpdateCooling();
        }
    }

    //當程式到背景，會中斷協程，所以當程式到前景要重新倒數 
    public void OnApplicationPause(bool pause)
    {
        // On resume, the remaining cooldown is recomputed from the server clock. For example, a
        // nextPickTime 90,000 ms ahead gives 90 s.
        if (pause == false && _treasureState == ETournamentBoxState.COOLING)
        {
            long nowTimestamp = _pvprewardBoxStatus.nextPickTime - TimeManager.instance.serverStampMillisecondsBySystem;
            float cooldown = (float)(nowTimestamp / 1000d);
            _cooldownState._cooldown = cooldown;
        }        
    }

    public void Init(int starNum, AiPVPArenaBoxStatusInfo rewardBoxStatus)
    {
        _pvprewardBoxStatus = rewardBoxStatus;
               
        // All views are hidden and the open button is re-enabled, because OnClickBox disables it
        // until the next Init.
        _normalState.gameObject.SetActive(false);
        _openState.gameObject.SetActive(false);
        _cooldownState.gameObject.SetActive(false);
        _btnOpenState.enabled = true;
        _btnOpenState.interactable = true;


        //獎勵箱
        //所有箱子開完CD中
        if (rewardBoxStatus != null && rewardBoxStatus.nextPickTime > TimeManager.instance.serverStampMillisecondsBySystem)
        {
            Debugger.Log("all box opend");
            // Remaining milliseconds are converted to seconds for the cooldown view. The cooling
            // view always shows the first box definition.
            long nowTimestamp = rewardBoxStatus.nextPickTime- TimeManager.instance.serverStampMillisecondsBySystem;
            float cooldown = (float)(nowTimestamp / 1000d);
            
            _cooldownState.gameObject.SetActive(true);
            _cooldownState._cooldown = cooldown;
            _cooldownState.SetBox(pvpArenaBoxInfo[0].name,_spStarBox);
            _cooldownState.OnCooldownComplete += OnCooldownComplete;

            _treasureState = ETournamentBoxState.COOLING;
        }
        else if (rewardBoxStatus == null || rewardBoxStatus.boxNum == 0)
        {
            // With no status, or no boxes opened yet, the first box definition is used.
            _normalState.SetBox(pvpArenaBoxInfo[0].name, _spStarBox);
            _openState.SetBox(pvpArenaBoxInfo[0].name, _spStarBox);
            // The ready view appears once stars reach the box cost; otherwise the progress view
            // shows stars against the cost.
            if (starNum >= pvpArenaBoxInfo[0].cost)
            {
                _openState.gameObject.SetActive(true);
            }
            else
            {
                _normalState.SetStartProcess(starNum, pvpArenaBoxInfo[0].cost);
                _normalState.gameObject.SetActive(true);
            }   
        }
        else
        {
            // The opened-box count wraps around the definitions: 5 opened boxes with 3 definitions
            // selects index 2.
            int boxNum = (rewardBoxStatus.boxNum) % pvpArenaBoxInfo.Count;
            _normalState.SetBox(pvpArenaBoxInfo[boxNum].name, _spStarBox);
            _openState.SetBox(pvpArenaBoxInfo[boxNum].name, _spStarBox);
            if (starNum >= pvpArenaBoxInfo[boxNum].cost)
            {
                _openState.gameObject.SetActive(true);
            }
            else
            {
                _normalState.SetStartProcess(starNum, pvpArenaBoxInfo[boxNum].cost);
                _normalState.gameObject.SetActive(true);
            }   
        }       
    }

    /// <summary>
    /// Re-evaluates with a new star count using the last stored status, and does nothing until the
    /// two-argument Init has run once.
    /// </summary>
    public void Init(int starNum)
    {
        if (_pvprewardBoxStatus != null)
        {
            Init(starNum, _pvprewardBoxStatus);
        }
    }

    void OnCooldownComplete()
    {       
        _treasureState = ETournamentBoxState.COLLECTING;
        // The status is marked as no longer cooling before Init rebuilds the views with the
        // player's current pvpStar.
        _pvprewardBoxStatus.cooldown = false;        
        Init(UserProfile.current.gameInfo.pvpStar, _pvprewardBoxStatus);
    }

    void OnClickBox()
    {
        Debug.Log("Click Get Reward Box");
        AudioManager.Instance.PlaySFX("SFX_Button");
        // Blocks repeated opening until the next Init re-enables the button.
        _btnOpenState.interactable = false;
        if (onClickTreasureBox != null)
        {
            onClickTreasureBox();
        }
    }

    void OnClickHint()
    {
        Debug.Log("Click Box");
        AudioManager.Instance.PlaySFX("SFX_Button");
        // The hint starts fully transparent, fades in over 1 s, holds for 1 s, then fades out over
        // 1 s.
        Color textColor = _txtHint.color;
        textColor.a = 0f;
        _txtHint.color = textColor;
        LeanTween.alphaText(_txtHint.rectTransform, 1f, 1f).setOnComplete(() =>
        {
            LeanTween.alphaText(_txtHint.rectTransform, 0f, 1f).setDelay(1f).setOnComplete(() =>
            {               
            });
        });
    }
}
