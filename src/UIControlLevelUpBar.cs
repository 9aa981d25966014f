/*
 * Drives a level-progress bar: InitBar fills a slider from a current/max count and swaps the fill
 * sprite and level-up cue, while InitCurLevel writes the level number. Awake first fills in
 * unassigned level text and cue references from fixed child paths. InitCurLevel can hide the cue
 * that InitBar showed, so calling order decides what stays visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlLevelUpBar : MonoBehaviour {

    [SerializeField]
    private Slider _sliderBar;

    [SerializeField]
    private Text _txtNumPercent;

    [SerializeField]
    private Text _maxLevel;

    [SerializeField]
    private Text _txtCurLevel;

    [SerializeField]
    private Text _txtCurLevelTitle;

    [SerializeField]
    private Sprite _spNormal;

    [SerializeField]
    private Sprite _spFull;

    private Image _imgSlider;

    [SerializeField]
    private Image _imgUpCue;




    /// <summary>
    /// Write-only; true hides the level title and up cue, while false leaves both unchanged.
    /// </summary>
    public bool IsTopLevel {
        set {
            if (value) {
                _txtCurLevelTitle.gameObject.SetActive (!value);
                _imgUpCue.gameObject.SetActive (!value);
            }
       }
    }

    void Awake() {

        // Tries the path under "ImgCards" first, then directly under this object; the title comes
        // from the level text's parent.
        if (_txtCurLevel == null) {
            Transform target = this.gameObject.transform.Find("ImgCards/TxtLevelTitle/TxtLevel");
            if (target != null){
            _txtCurLevel = target.GetComponent<Text>();
            _txtCurLevelTitle = target.parent.GetComponent<Text>();
        }else {
            target = this.gameObject.transform.Find("TxtLevelTitle/TxtLevel");
            if( target != null) {
                    _txtCurLevel = target.GetComponent<Text>();
                    _txtCurLevelTitle = target.parent.GetComponent<Text>();
                }
            }
        }

        if (_imgUpCue == null) {
            Transform target = this.gameObject.transform.Find("ImgLvUp");
            if (target != null) {
                _imgUpCue = target.GetComponent<Image>();
            }
        }
    }

    public void InitBar (int currentNum, int maxNum) {
        _imgSlider = _sliderBar.fillRect.GetComponent<Image>();

        //最高等級
        if (maxNum == 0) {
            // A maxNum of zero marks the maximum level: the count text gives way to the localized
            // max-level label on a full bar.
            _txtNumPercent.gameObject.SetActive (false);
            _maxLevel.gameObject.SetActive (true);
            _maxLevel.text = LocalizationManager.Get("LOC_MAXLEVEL");              
            _sliderBar.value = 1f;

            if (_spFull != null) {
                _imgSlider.sprite = _spFull;
                // The cue is shown here only when a full sprite is assigned.
                if (_imgUpCue != null) { 
                    _imgUpCue.gameObject.SetActive (true);
                }
            }
        }else { 
            //未到達最高等級
            _txtNumPercent.gameObject.SetActive (true);
            _maxLevel.gameObject.SetActive (false);
            if (_txtCurLevelTitle != null) {
                _txtCurLevelTitle.gameObject.SetActive (true);
            }
            _txtNumPercent.text = currentNum + "/" + maxNum;
            // For example, 30/50 gives 0.6, which keeps the normal sprite and hides the cue, while
            // 50/50 gives 1, which shows both.
            float percent = (float)currentNum / (float)maxNum;

            if (percent >= 1) {
                if (_spFull != null) {
                    _imgSlider.sprite = _spFull;
                }
                if (_imgUpCue != null) {
                    _imgUpCue.gameObject.SetActive (true);
                }
            } else {
                if (_imgUpCue != null) {
                    _imgUpCue.gameObject.SetActive (false);
                }
                if (_spNormal != null) {
                    _imgSlider.sprite = _spNormal;
                }
            }
            _sliderBar.value = percent;
        }
    }

    public void InitCurLevel(int curLevel) {
        if(_txtCurLevel != null) {

            _txtCurLevel.text = curLevel.ToString();
            // Only level 10 hides the title and cue.
            IsTopLevel = (curLevel == 10);
        }
    }


}
