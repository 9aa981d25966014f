/*
 * Shows one gold-rush event task as a list cell: text, progress count, gold reward and a claim
 * button. Assigning taskInfo fills the description and reward amount. Assigning taskStatus
 * afterwards fills the progress text and picks one of three visual states through SetTaskState.
 * The claim button sends the event id, round and task number to the gold-rush controller.
 * taskStatus reads _taskInfo, so taskInfo must be assigned first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlGoldRushTaskCell : MonoBehaviour
{
    /// <summary>
    /// Template data for this cell; it stays null until the taskInfo setter runs.
    /// </summary>
    private GoldRushEventTaskTemplateInfo _taskInfo;
    private GoldRushEventTaskStatusInfo _taskStatus;

    [SerializeField]
    private RectTransform _rtfShade;

    [SerializeField]
    private RectTransform _rtfComplete;

    [SerializeField]
    private Text _txtContent;

    [SerializeField]
    private Text _txtProcess;

    [SerializeField]
    private Button _btnClaim;

    [SerializeField]
    private Text _txtGoldNum;

    [SerializeField]
    private Image _imgGold;

    [SerializeField]
    private Sprite _spGrayGold;

    [SerializeField]
    private Sprite _spNormalGold;

    /// <summary>
    /// Colors read from the prefab in Awake, so SetTaskState can restore them after a cell has been
    /// grayed out.
    /// </summary>
    private Color colorContent;
    private Color colorGoldOutline;

    /// <summary>
    /// UnFinish means progress is not done, Finished means done but not claimed, and Completed
    /// means the reward was claimed.
    /// </summary>
    public enum ETaskState
    {
        UnFinish = 0,
        Finished = 1,
        Completed = 2,
    }

    public GoldRushEventTaskTemplateInfo taskInfo
    {
        get 
        {
            return _taskInfo;
        }
        set
        {
            _taskInfo = value;
            if (_taskInfo == null)
            {
                return;
            }
            // The second format argument depends on the action, and the goal is always the first
            // argument.
            string param = string.Empty;
            if (_taskInfo.action == EGoldRushEventTaskAction.WinArenaWithUsingTricks)
            {
                // Trick tasks show the parameter less one, so an actionParam of "4" is shown as 3;
                // a value that is not an integer makes int.Parse throw.
                param = (int.Parse(_taskInfo.actionParam) - 1).ToString();
            }
            else if (_taskInfo.action ==EGoldRushEventTaskAction.WinArenaVSDobble)
            {
                param = MonoSingleton<DobbleDataManager>.instance.GetCharacterProperty(_taskInfo.actionParam).name;
            }
            else
            {
                param = _taskInfo.actionParam;
            }
            string taskNameLocKey = string.Format("LOC_GOLDRUSH_NAME_{0}", (int)_taskInfo.action);
            _txtContent.text = LocalizationManager.Get(taskNameLocKey) + ": " + string.Format(LocalizationManager.Get(_taskInfo.descriptionLoc), _taskInfo.goal, param);
            // Only the first reward's count is shown, so rewards must have at least one entry.
            _txtGoldNum.text = _taskInfo.rewards[0].count.ToString();
        }
    }

    public GoldRushEventTaskStatusInfo taskStatus
    {
        get { return _taskStatus; }
        set 
        { 
            _taskStatus = value;
            if(_taskStatus == null)
            {
                Debugger.Log("[GOLD RUSH]no status");
                // A missing status is swapped for a default instance so the code below can still
                // draw a progress text and a state.
                _taskStatus = new GoldRushEventTaskStatusInfo();                
            }
            // For grand-slam tasks the target is the actionParam string, not goal, so the text
            // reads progress/actionParam.
            if (_taskInfo.action == EGoldRushEventTaskAction.WinArenaGranSlam)
            {
                // Once the task is finished the target is shown in place of raw progress, so the
                // text always reads full, e.g. "5/5".
                string progressStr = _taskStatus.finished ? taskInfo.actionParam : _taskStatus.progress.ToString();
                _txtProcess.text = string.Format("{0}/{1}", progressStr, taskInfo.actionParam);
            }
            else
            {
                string progressStr = _taskStatus.finished ? taskInfo.goal.ToString() : _taskStatus.progress.ToString();
                _txtProcess.text = string.Format("{0}/{1}", progressStr, taskInfo.goal);
            }


            if (_taskStatus.finished)
            {
                if (_taskStatus.gotReward)
                {
                    SetTaskState(ETaskState.Completed);
                }
                else
                {
                    SetTaskState(ETaskState.Finished);
                }
            }
            else if(!_taskStatus.finished)
            {
                SetTaskState(ETaskState.UnFinish);
            }
        }
    }

    private void Awake()
    {
        colorContent = _txtContent.color;
        colorGoldOutline = _txtGoldNum.GetComponent<Outline>().effectColor;
    }

    void Start()
    {
        _btnClaim.onClick.AddListener(OnClickClaim);
    }
    private void SetTaskState(ETaskState taskState)
    {
        // Normal visuals are reset first, so a reused cell that was Completed does not keep gray
        // colors when it moves to another state.
        _imgGold.sprite = _spNormalGold;
        _txtContent.color = colorContent;
        _txtGoldNum.GetComponent<Outline>().effectColor = colorGoldOutline;
        switch(taskState)
        {
            case ETaskState.UnFinish:

                _rtfShade.gameObject.SetActive(false);
                _rtfComplete.gameObject.SetActive(false);
                _btnClaim.interactable = false;
                break;
            
            case ETaskState.Finished:

                _rtfShade.gameObject.SetActive(false);
                _rtfComplete.gameObject.SetActive(false);
                _btnClaim.interactable = true;
                break;

            case ETaskState.Completed:

                _rtfShade.gameObject.SetActive(true);
                _rtfComplete.gameObject.SetActive(true);
                _btnClaim.interactable = false;
                _txtContent.color = Color.gray;
                _imgGold.sprite = _spGrayGold;
                _txtGoldNum.GetComponent<Outline>().effectColor = Color.gray;
                break;

            default:
                break;
        }
    }

    private void OnClickClaim()
    {
        // Re-checks finished; the button is already only interactable in the Finished state.
        if(taskStatus.finished)
        {
            AudioManager.Instance.PlaySFX("SFX_Button", 1.0f);
            MonoSingleton<GoldRushEventController>.instance.StartGetTaskReward(MonoSingleton<GoldRushEventController>.instance.GREventInfo.id, taskStatus.round, taskStatus.task);
        }
    }
}
