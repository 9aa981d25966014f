/*
 * Plays the reward reveal after a box is opened. Init turns the rewards into a queue of items,
 * sets the title and footer, and starts the OpenBox coroutine. OpenBox waits for the box
 * animation, then flies cards from a start anchor to end anchors in lines of up to four. Each
 * line's last card, when it lands, either lifts the scroll content and starts FlyNextLine, or ends
 * the sequence by showing the OK button and, for PVP boxes, the video-ad button. A successful ad
 * requests bonus gold from the server and redraws the gold card. OK restores the previous top
 * screen, may first open the new-unlock dialog, and then Close logs navigation by BoxType and
 * closes the screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Dobble.Net;

public class UISceneOpenBox : UIBase
{
	/// <summary>
	/// Chooses the footer behaviour, the title override and the closing navigation. It is separate
	/// from UIControlBox.EBoxType, which Init receives to pick the box look and the title text.
	/// </summary>
	public enum EBoxType
	{
		PVEBox,
		ShopBox,
		PVPBox,
		PVPBattleBox,
		DailySoloEventBox,
		GoldRushEventBox,
		DailyRewardBox,
		PlayerLevelUpBox,
        FreeBoxInShop,
        MissionBox,
	}
	
	/// <summary>
	/// Read by both Init and Close, so the opener must set it before calling Init.
	/// </summary>
	public EBoxType BoxType = EBoxType.ShopBox;

    /// <summary>
    /// Invoked from Close with this instance, just before UIManager closes the screen.
    /// </summary>
    public Action <UISceneOpenBox> onClose;

    [SerializeField]
    private RectTransform _rtfTitle;

    [SerializeField]
    private Text _txtTitle;

    [SerializeField]
    private RectTransform _rtfFlyBegin;
    /// <summary>
    /// Anchors for a full line of four cards, indexed by the card's position in the line (0 to 3).
    /// </summary>
    [SerializeField]
    private List<RectTransform> _rtfFlyEndList;
    /// <summary>
    /// Anchors that centre lines shorter than four cards. PrepareEndPointList reads indices 0 to 4,
    /// so this list needs at least five entries.
    /// </summary>
    [SerializeField]
    private List<RectTransform> _rtfSpecialEndList;
    /// <summary>
    /// Every end anchor that ReSetEndPos moves down once the fourth and later lines start.
    /// </summary>
    [SerializeField]
    private List<RectTransform> _rtfAllEndList;
    [SerializeField]
    private RectTransform _tfItemContainer;
    [SerializeField]
    private RectTransform _tfScrollContent;
    [SerializeField]
    private ScrollRect _itemScrollRect;
    [SerializeField]
    private Mask _itemScrollMask;

    [Header("Box:")]
    [SerializeField]
    private Text _txtCardNum;

    [SerializeField]
    private GameObject _goCardNum;

    [SerializeField]
    private RectTransform _rtfBoxRoot;
    [SerializeField]
    private UIControlBox _uiControlBox;
    [SerializeField]
    private RectTransform _rtfBox;

    [SerializeField]
    private GameObject _goBtnOK;
    [SerializeField]
    private Button _btnShowVideo;

    [SerializeField]
    private GameObject uiControlCardItemPrefab;
    [SerializeField]
    private GameObject uiDialogNewUnlockedPrefab;

    /// <summary>
    /// Every card spawned across all lines. The final step uses it to start slider animations, and
    /// FindItemObject searches it by object name.
    /// </summary>
    private List<GameObject> _cardObjectList = new List<GameObject>();

    /// <summary>
    /// Collects every item passed to Init and is never drained. GetGachaAdReward can therefore
    /// still find the gold reward after all cards have flown.
    /// </summary>
    private List<ItemInfo> _rewards = new List<ItemInfo>();

    /// <summary>
    /// Pending queue. It is the same list object the caller passed in, and OpenBox and FlyNextLine
    /// remove entries as lines fly, so the caller's list ends up empty.
    /// </summary>
    private List<ItemInfo> _cardList;

    /// <summary>
    /// Card objects grouped per flown line, one inner list added per FlyItems call.
    /// </summary>
    List<List<GameObject>> _goCardList;
    /// <summary>
    /// Number of lines flown so far. OpenBox resets it to 0 and each FlyItems call raises it by
    /// one. It decides whether the scroll content moves up or the end anchors move down.
    /// </summary>
    private int _currentLineIndex;
    /// <summary>
    /// Vertical distance, in local units, added to the content height and used for each scroll or
    /// anchor shift per line.
    /// </summary>
    int _addOneLineHeight = 350;

    /// <summary>
    /// Top screen type saved in Start and restored in OnOKBtnClick.
    /// </summary>
    AnalyticsLogger.EScreenType _tempTopType;

    private bool _hasPlayedAd = false;
    private bool _isAdAvailable = false;

    /// <summary>
    /// Seconds until the ad may play again, taken from the ad status. Zero or below shows the hint
    /// without a time, and -1 is the reset value.
    /// </summary>
    private long _nextAdLeftTime = -1;

    /// <summary>
    /// Makes CloseUI act only once. After it is set, later OK clicks do nothing while the unlock
    /// dialog is in charge of closing.
    /// </summary>
    private bool hasShownUnlockDialog = false;
    public bool hasPlayedAd
    {
        get { return _hasPlayedAd; }
        set { _hasPlayedAd = value; }
    }

    void Awake()
    {
        this._goBtnOK.gameObject.SetActive(false);
    }

    void Destroy()
    {
        this._cardObjectList.Clear();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// The OK button is only activated once every card has landed, so the back key is ignored
    /// during the animation.
    /// </summary>
    protected override void OnEscape()
    {
        if (_goBtnOK.GetComponent<Button>().isActiveAndEnabled)
        {
            this.OnOKBtnClick();
        }
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
    }

    /// <summary>
    /// Keeps the title, OK and video buttons hidden until the reveal ends, and wires both button
    /// listeners once.
    /// </summary>
    void Start()
    {
        this._rtfTitle.gameObject.SetActive(false);
        this._goCardList = new List<List<GameObject>>();

        this._itemScrollRect.enabled = false;
        this._goBtnOK.SetActive(false);

        _goBtnOK.GetComponent<Button>().onClick.AddListener(OnOKBtnClick);
        _btnShowVideo.gameObject.SetActive(false);
        _btnShowVideo.onClick.AddListener(OnClickShowVideo);

        _tempTopType = MonoSingleton<UIManager>.instance.TopScreenType;
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
    }

    /// <summary>
    /// Entry point for the reveal: sets the title from the box look type, sets the footer from
    /// BoxType, then starts OpenBox on the given list, which it consumes.
    /// </summary>
    public void Init(List<ItemInfo> cardList, UIControlBox.EBoxType type = UIControlBox.EBoxType.Normal)
    {
        // Normal and Free boxes have no title. The other branches pick a localized title from the
        // integer value of the enum.
        if(type == UIControlBox.EBoxType.Normal || type == UIControlBox.EBoxType.Free)
        {
            _rtfTitle.gameObject.SetActive(false);
        }
        else if(type < UIControlBox.EBoxType.BattleBox_Common)
        {
            _rtfTitle.gameObject.SetActive(true);
            // Only values whose integer is 1 to 3 index inside the three-entry shop array. For
            // example, value 2 gives strShopBoxLocArray[1].
            _txtTitle.text = LocalizationManager.Get(strShopBoxLocArray[(int)type - 1]);
        }
        else if(type > UIControlBox.EBoxType.BattleBox_Common && type < UIControlBox.EBoxType.Free)
        {
            // Only values 5 to 7 fit the three-entry battle array. The title object isn't
            // activated here; OpenBox activates it later because the text is non-empty.
            // BattleBox_Common itself matches no branch.
            _txtTitle.text = LocalizationManager.Get(strBattleBoxLocArray[(int)type - 5]);
        }

        // Argument 0 hides the footer's dobble display during the reveal, and Close sends 1 for
        // the same box types.
        switch (BoxType)
        {
            case EBoxType.PVEBox:
                {
                    break;
                }
            case EBoxType.ShopBox:
                {
                    EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
                    break;
                }
            case EBoxType.DailySoloEventBox:
                {
                    EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
                    break;
                }
            case EBoxType.GoldRushEventBox:
                {
                    break;
                }
            case EBoxType.PVPBox:
                {
                    // PVP boxes override the title set above: Normal hides it, and any other look
                    // shows the star-box title.
                    if(type == UIControlBox.EBoxType.Normal)
                    {
                        this._rtfTitle.gameObject.SetActive(false);
                    }
                    else
                    {
                        _rtfTitle.gameObject.SetActive(true);
                        _txtTitle.text = LocalizationManager.Get("LOC_STAR_BOX");
                    }                    

                    // Kept non-interactable until the last card lands and IsGachaAdAvailable
                    // decides.
                    _btnShowVideo.interactable = false;
                    EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
                    break;
                }
            case EBoxType.PVPBattleBox:
                {
                    _btnShowVideo.interactable = false;
                    EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
                    break;
                }
            case EBoxType.PlayerLevelUpBox:
                {
                    EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
                    break;
                }
            case EBoxType.DailyRewardBox:
                {
                    break;
                }
            default:
                break;
        }

        this._uiControlBox.Init(type);
        // Copies the items into the undrained reward list before _cardList starts being consumed.
        this._rewards.AddRange(cardList);

        this._cardList = cardList;

        StartCoroutine(this.OpenBox());
    }

    /// <summary>
    /// Converts id-to-count rewards into ItemInfo entries and hands them to the list overload. Box
    /// and Token ids are skipped, so they are never shown as cards.
    /// </summary>
    public void Init(Dictionary<string, int> rewards, UIControlBox.EBoxType type = UIControlBox.EBoxType.Normal)
    {
        List<ItemInfo> infoList = new List<ItemInfo>();
        foreach(KeyValuePair<string,int> dic in rewards)
        {
            var type1 = ItemTypeUtilty.GetType(dic.Key);
            if (type1 == ItemType.Box || type1 == ItemType.Token)
                continue;

            var item = new ItemInfo();
            item.type = type1;
            item.count = dic.Value;
            item.id = dic.Key;
            infoList.Add(item);
        }
        this.Init(infoList, type);
    }

    /// <summary>
    /// Coroutine that starts the box animation, then flies the first line once the 2.5 second wait
    /// ends.
    /// </summary>
    IEnumerator OpenBox()
    {
        AudioManager.Instance.PlaySFX("SFX_BOXAPPEAR2", 1f);
        // The counter starts at the total card count and drops by one as each card launches.
        this._txtCardNum.text = this._cardList.Count.ToString();
        this._currentLineIndex = 0;

        this._uiControlBox.StartOpenBox();
        yield return new WaitForSeconds(2.5f);

        // Shows the title only if Init put some text into it.
        if (this._txtTitle.text.Length > 0)
        {
            this._rtfTitle.gameObject.SetActive(true);
        }      
      
        // More than four cards fly the first four to the full-line anchors and leave the rest
        // queued. For 6 cards, four fly now and 2 remain for FlyNextLine. Exactly four take the
        // else path, whose endpoint list is the same full-line anchors.
        if (this._cardList.Count > 4)
        {
            List<ItemInfo> tempCardList = new List<ItemInfo>();
            tempCardList.Add(this._cardList[0]);
            tempCardList.Add(this._cardList[1]);
            tempCardList.Add(this._cardList[2]);
            tempCardList.Add(this._cardList[3]);

            FlyItems(tempCardList);
            _cardList.RemoveRange(0, 4);
        }
        else
        {
            List<ItemInfo> tempCardList = new List<ItemInfo>();
            tempCardList.AddRange(this._cardList);
            // With zero cards the endpoint list is empty and FlyItems loops zero times, so no
            // landing callback is scheduled.
            List<RectTransform> rtfFlyEndList = PrepareEndPointList(this._cardList.Count);
            this._cardList.Clear();
            FlyItems(tempCardList, rtfFlyEndList);
        }
    }

    /// <summary>
    /// Spawns one card object per item and tweens each along a curve to its end anchor, 0.2 s
    /// apart. Only the last card's landing callback continues the sequence. A null endpoint list
    /// means a full line that uses _rtfFlyEndList.
    /// </summary>
    void FlyItems(List<ItemInfo> cardList, List<RectTransform> rtfFlyEndList = null)
    {
        this._currentLineIndex++;

        // From the fourth line on, the anchors themselves move down one step, because the content
        // is no longer lifted for those lines.
        if (_currentLineIndex > 3)
        {
            ReSetEndPos();
        }

        List<GameObject> goCardOnLine = new List<GameObject>();

        for (int i = 0; i < cardList.Count; i++)
        {            
            ItemInfo cardInfo = cardList[i];
            
            GameObject goCardItem = GameObject.Instantiate(this.uiControlCardItemPrefab);

            // Parenting keeps the world position, so the card can then be put exactly at the start
            // anchor.
            goCardItem.transform.SetParent(this._tfItemContainer, true);

            goCardItem.transform.position = this._rtfFlyBegin.position;
            goCardItem.transform.localScale = Vector3.one;
            // Zeroes local z so the card lies on the container's plane, whatever depth the start
            // anchor has.
            goCardItem.transform.localPosition = new Vector3(goCardItem.transform.localPosition.x, goCardItem.transform.localPosition.y, 0);
            goCardItem.SetActive(true);            

            goCardOnLine.Add(goCardItem);
            goCardItem.name = cardInfo.type.ToString();
            _cardObjectList.Add(goCardItem);

            UIControlCardItem controlCardItem = goCardItem.GetComponent<UIControlCardItem>();
            controlCardItem.SetCardInfo(cardInfo, 1);

            Debugger.Log("ItemType:" + Enum.GetName(typeof(ItemType), cardInfo.type));

            // Decrements the counter by parsing its own text. For 3 cards, "3" becomes 2, 1, 0 at
            // 0, 0.2 and 0.4 seconds.
            LeanTween.delayedCall(i * cardFlyDelay, () =>
            {
                this._txtCardNum.text = (Convert.ToInt32(this._txtCardNum.text) - 1).ToString();
            });

            // Starts almost invisible and grows to full size in 0.2 s, in step with its launch
            // delay.
            goCardItem.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            LeanTween.scale(goCardItem, Vector3.one, 0.2f).setDelay(i * cardFlyDelay);

            // Full lines pass null, so i stays within 0 to 3 of _rtfFlyEndList.
            RectTransform rtfEnd = rtfFlyEndList == null ? _rtfFlyEndList[i] : rtfFlyEndList[i];
            Vector3 v3End = rtfEnd.position;
            Vector3 v3Line = v3End - this._rtfFlyBegin.position;
            // The control points sit at half and at two thirds of the straight line, pushed 2
            // units right (the half point also 2 up). For begin (0,0) and end (6,-3): top is
            // (5,0.5) and down is (6,-2).
            Vector3 v3Top = this._rtfFlyBegin.position + v3Line / 2 + new Vector3(2, 2, 0);
            Vector3 v3Down = this._rtfFlyBegin.position + v3Line * 2 / 3 + new Vector3(2, 0, 0);

            Vector3[] v3ArrayPath = new Vector3[4] { this._rtfFlyBegin.position, v3Down, v3Top, v3End };


            // Every card gets the same tween. Only the last card in the line carries the logic
            // that continues or ends the reveal.
            if (i < cardList.Count - 1)
            {
                LeanTween.move(goCardItem, new LTBezierPath(v3ArrayPath), 0.8f)
                    .setDelay(i * cardFlyDelay)
                    .setEase(LeanTweenType.easeOutQuad)
                    .setOnStart(() => {
                        AudioManager.Instance.PlaySFX("SFX_GACHA_CARD_FLY", 1f);
                    })
                    .setOnComplete(() =>
                    {
                        Debug.Log("Fly finish " + i);
                        Debugger.Log("lastCard.transform.localPosition.x=" + goCardItem.transform.localPosition.x);
                        Debugger.Log("lastCard.transform.localPosition.y=" + goCardItem.transform.localPosition.y);
                        Debugger.Log("lastCard.transform.localPosition.z=" + goCardItem.transform.localPosition.z);
                    });
            }
            else
            {
                LeanTween.move(goCardItem, new LTBezierPath(v3ArrayPath), 0.8f)
                    .setDelay(i * cardFlyDelay)
                    .setEase(LeanTweenType.easeOutQuad)
                    .setOnStart(() => {
                        AudioManager.Instance.PlaySFX("SFX_GACHA_CARD_FLY", 1f);
                    })
                    .setOnComplete(() =>
                    {
                        Debugger.Log("last card in line");
                        Debugger.Log("lastCard.transform.localPosition.x=" + goCardItem.transform.localPosition.x);
                        Debugger.Log("lastCard.transform.localPosition.y=" + goCardItem.transform.localPosition.y);
                        Debugger.Log("lastCard.transform.localPosition.z=" + goCardItem.transform.localPosition.z);

                        // Cards remain: grow the scroll content by one line and make the item
                        // container the same size.
                        if (_cardList.Count > 0)
                        {
                            _tfScrollContent.sizeDelta = new Vector2(_tfScrollContent.sizeDelta.x, _tfScrollContent.sizeDelta.y + _addOneLineHeight);
                            _tfItemContainer.sizeDelta = _tfScrollContent.sizeDelta;

                            if (_currentLineIndex > 2)
                            {
                                StartCoroutine(FlyNextLine());
                            }
                            else
                            {
                                LeanTween.moveLocalY(this._tfScrollContent.gameObject, this._tfScrollContent.localPosition.y + _addOneLineHeight, 0.2f)
                                    .setEase(LeanTweenType.easeInOutCubic)
                                    .setOnComplete(() =>
                                    {
                                        StartCoroutine(FlyNextLine());
                                    });
                            }
                        }
                        else
                        {
                            Debugger.Log("no card");

                            // Queue empty: the reveal is done, so every card starts its slider
                            // animation and the OK button appears.
                            for (int k = 0; k < _cardObjectList.Count; k++)
                            {
                                _cardObjectList[k].gameObject.GetComponent<UIControlCardItem>().StartSliderAni();
                            }

                            this._goBtnOK.SetActive(true);
                            this._goCardNum.SetActive(false);

                            // Only PVP boxes offer the video ad. The flags are reset and
                            // availability is checked fresh at this point.
                            if (BoxType == EBoxType.PVPBox || BoxType == EBoxType.PVPBattleBox)
                            {
                                _btnShowVideo.gameObject.SetActive(true);

                                _nextAdLeftTime = -1;
                                _hasPlayedAd = false;
                                _isAdAvailable = IsGachaAdAvailable();
                                _btnShowVideo.interactable = _isAdAvailable;
                                InputListener inputListener = InputListener.Get(_btnShowVideo.gameObject);
                                inputListener.onPointerClick += OnClickWatchVideo;
                                // The pointer listener is active only while the button can't be
                                // used, so a click then shows a hint through OnClickWatchVideo.
                                inputListener.enabled = !_isAdAvailable;
                            }
                            // A single-line reveal never lifted the content, so it is lifted once
                            // here.
                            if (_currentLineIndex == 1)
                            {
                                LeanTween.moveLocalY(this._tfScrollContent.gameObject, this._tfScrollContent.localPosition.y + _addOneLineHeight, 0.2f).setEase(LeanTweenType.easeInOutCubic);
                            }
                        }
                    });
            }
        }
        this._goCardList.Add(goCardOnLine);
    }

    /// <summary>
    /// Click handler for the video button while it is unusable: explains why no ad can play.
    /// </summary>
    private void OnClickWatchVideo(object sender, UnityEngine.EventSystems.PointerEventData data)
    {
        Debug.Log("OnClickWatchVideo");
        // The ad was offered and already watched, so the hint carries no time.
        if (_isAdAvailable && _hasPlayedAd)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"), 1f);
        }
        else
        {
            if (_nextAdLeftTime > 0)
            {
                // Rounds the wait up to whole hours. For 5400 seconds, 1.5 hours shows as 2.
                var tempTS = TimeSpan.FromSeconds(_nextAdLeftTime);
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_ADS_DISABLE_WITH_TIME"), Mathf.CeilToInt((float)tempTS.TotalHours)), 1f);
            }
            else
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"), 1f);
            }
        }
    }

    /// <summary>
    /// Runs one frame after the previous landing and applies the same split as OpenBox: four cards
    /// if more than four remain, otherwise all of them. An empty queue does nothing.
    /// </summary>
    IEnumerator FlyNextLine()
    {
        yield return new WaitForEndOfFrame();
        if (this._cardList.Count > 4)
        {
            List<ItemInfo> tempCardList = new List<ItemInfo>();
            tempCardList.Add(this._cardList[0]);
            tempCardList.Add(this._cardList[1]);
            tempCardList.Add(this._cardList[2]);
            tempCardList.Add(this._cardList[3]);

            FlyItems(tempCardList);
            this._cardList.RemoveRange(0, 4);
        }
        else if (this._cardList.Count > 0)
        {
            List<ItemInfo> tempCardList = new List<ItemInfo>();
            tempCardList.AddRange(this._cardList);
            List<RectTransform> rtfFlyEndList = PrepareEndPointList(this._cardList.Count);
            this._cardList.Clear();
            FlyItems(tempCardList, rtfFlyEndList);
        }
    }

    /// <summary>
    /// Maps a line's card count to centred anchors: 1 uses slot 2, 2 use slots 1 and 3, 3 use slots
    /// 0, 2 and 4, and 4 use the full-line list. Any other count returns an empty list.
    /// </summary>
    List<RectTransform> PrepareEndPointList(int lineCount)
    {
        List<RectTransform> rtfEndPointList = new List<RectTransform>();
        switch (lineCount)
        {
            case 1:
                rtfEndPointList.Add(this._rtfSpecialEndList[2]);
                break;
            case 2:
                rtfEndPointList.Add(this._rtfSpecialEndList[1]);
                rtfEndPointList.Add(this._rtfSpecialEndList[3]);
                break;
            case 3:
                rtfEndPointList.Add(this._rtfSpecialEndList[0]);
                rtfEndPointList.Add(this._rtfSpecialEndList[2]);
                rtfEndPointList.Add(this._rtfSpecialEndList[4]);
                break;
            case 4:
                rtfEndPointList.AddRange(this._rtfFlyEndList);
                break;
        }
        return rtfEndPointList;
    }

    /// <summary>
    /// The shift adds up: each call from the fourth line on moves every anchor a further 350 local
    /// units down.
    /// </summary>
    void ReSetEndPos()
    {
        foreach (RectTransform rtf in this._rtfAllEndList)
        {
            rtf.gameObject.transform.localPosition = new Vector3(rtf.gameObject.transform.localPosition.x, rtf.gameObject.transform.localPosition.y - _addOneLineHeight, rtf.gameObject.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Restores the top screen saved in Start and announces the dobble change before closing.
    /// </summary>
    private void OnOKBtnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f);
        MonoSingleton<UIManager>.instance.TopScreenType = _tempTopType;
        EventDispatcher.Instance.DispatchEvent("DobbleChanged", "fromOpenBox");
        CloseUI();
    }

    /// <summary>
    /// If the static unlock lists hold new dobbles or powers, hides the cards and box and opens the
    /// unlock dialog, which calls Close once all unlocks are shown. Otherwise it closes
    /// immediately.
    /// </summary>
    void CloseUI()
    {
        if (!hasShownUnlockDialog)
        {
            if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
            {
                this._tfItemContainer.gameObject.SetActive(false);
                this._rtfBoxRoot.gameObject.SetActive(false);
                hasShownUnlockDialog = true;
                UIDialogNewUnlocked ui = (UIDialogNewUnlocked)MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked", null);
                ui.onAllUnlockedShown = Close;
            }
            else
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Runs the closing step for BoxType: navigation analytics, footer restore (argument 1) and
    /// screen-type changes. Every path then fires onClose and asks UIManager to close this screen.
    /// </summary>
    private void Close()
    {
        switch (this.BoxType)
        {
            case EBoxType.PVEBox:
                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.CHALLENGE;
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.CHALLENGE, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                break;
            case EBoxType.ShopBox:
                // If the shop still has boxes queued for display, IAPManager is asked to open the
                // next one. Otherwise the return to the shop is logged.
                if(MonoSingleton<IAPManager>.instance.boxsListForDisplay.Count > 0)
                {
                    Debugger.Log("IAPManager.instance.boxsListForDisplay.Count = " + MonoSingleton<IAPManager>.instance.boxsListForDisplay.Count);
                    MonoSingleton<IAPManager>.instance.OpenBox();
                }
                else
                {
                    Debugger.Log("ShopDataManager.instance._isOutSideShop = " + ShopDataManager.instance._isOutSideShop);
                    MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                }
                EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 1);
                break;
            case EBoxType.DailySoloEventBox:
                EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 1);
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.EVENT, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                break;
            case EBoxType.GoldRushEventBox:
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.EVENT_GOLDRUSH, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                break;
            case EBoxType.PVPBox:
            case EBoxType.PVPBattleBox:
                EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 1);
                MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPMainPage.RefreshFooter();
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                break;
            case EBoxType.DailyRewardBox:
                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DAILY_REWARD_PAGE;
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.DAILY_REWARD_PAGE, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                // Lets the login reward dialog behind this screen enable its OK button again, if
                // that dialog exists.
                UIDialogLoginReward uiDialog = FindObjectOfType<UIDialogLoginReward>();
                if (uiDialog != null)
                {
                    uiDialog.SetOkBtn(true);
                }
                break;
            case EBoxType.PlayerLevelUpBox:
                EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 1);
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;
                MonoSingleton<TournamentController>.instance.isLevelUpPopupClosed = true;
                break;
            case EBoxType.MissionBox:
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.DAILY_QUEST, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
                EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 1);
                break;
        }

        if (this.onClose != null)
            this.onClose(this);

        MonoSingleton<UIManager>.instance.Close(this);
    }

    /// <summary>
    /// Seconds between the launches of cards in one line.
    /// </summary>
    float cardFlyDelay = 0.2f;
    /// <summary>
    /// Asks the ad manager whether the gacha video is ready, stores the wait time it reports, and
    /// logs a denial reason. Playback also requires tutorial 11 to be completed.
    /// </summary>
    bool IsGachaAdAvailable()
    {
        AdvertisementCheckStatus status = null;
        bool isReady = MonoSingleton<AdvertisementManager>.instance.IsAdReady("gachaVideo", out status);
        _nextAdLeftTime = status.nextAvailableLeftTime;
        bool isTutorialElevenFinished = TutorialProgressRecorder.IsTutorialCompleted(11);
        if (!isReady)
        {
            // Ad system refused: logs its own denial reason, with no logic reason.
            MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO,
                AnalyticsLogger.GetAdsContexId("gachaVideo"),
                AnalyticsLogger.GetAdsDeniedReason(status.deniedReason),
                AnalyticsLogger.AdsDeniedLogicReason.NA);
        }
        else
        {
            AnalyticsLogger.AdsDeniedLogicReason logicReason = AnalyticsLogger.AdsDeniedLogicReason.NA;
            // Ad ready but the tutorial isn't finished: logs the tutorial as the logic reason.
            if (!isTutorialElevenFinished)
                logicReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ELEVEN_NOT_FINISHED;

            if (logicReason != AnalyticsLogger.AdsDeniedLogicReason.NA)
            {
                MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO,
                AnalyticsLogger.GetAdsContexId("gachaVideo"),
                AnalyticsLogger.AdsDeniedReason.NA,
                logicReason);
            }
        }
        Debugger.Log(string.Format("<color=green>IsAdReady = {0}, DeniedReason = {1}, isTutorialElevenFinished = {2}</color>",
            isReady, status.deniedReason.ToString(), isTutorialElevenFinished));
        return isReady && isTutorialElevenFinished;
    }

    /// <summary>
    /// Starts the ad. The button is disabled and marked as played, and the pointer listener is
    /// turned on so later clicks get the "no more ads" hint.
    /// </summary>
    void OnClickShowVideo()
    {
        Debug.Log("OnClickShowVideo");
        AudioManager.Instance.PlaySFX("SFX_Button", 1f);
        _btnShowVideo.interactable = false;
        this._hasPlayedAd = true;
        InputListener inputListener = InputListener.Get(_btnShowVideo.gameObject);
        inputListener.enabled = true;
        // Replaces whatever callbacks the shared ad manager held, so only this screen receives
        // this ad's result.
        MonoSingleton<AdvertisementManager>.instance.onShowAdSuccess = OnShowAdSuccess;
        MonoSingleton<AdvertisementManager>.instance.onShowAdFailed = OnShowAdFailed;
        MonoSingleton<AdvertisementManager>.instance.ShowAd("gachaVideo", null);
    }

    IEnumerator DummyWatchVedio()
    {
        yield return new WaitForSeconds(2);
        OnShowAdSuccess(string.Empty, string.Empty);
    }

    /// <summary>
    /// Ad finished: claims the reward from the server.
    /// </summary>
    void OnShowAdSuccess(string placementId, object customArgs)
    {
        Debugger.Log("UISceneOpenBox::OnShowAdSuccess");
        StartCoroutine(this.GetGachaAdReward());
    }

    /// <summary>
    /// Only logs, so after a failed ad the button stays disabled and counts as played.
    /// </summary>
    void OnShowAdFailed(string placementId, object customArgs)
    {
        Debugger.Log("UISceneOpenBox::OnShowAdFailed");
    }

    /// <summary>
    /// Sends the gold amount from the reveal to the server, applies the server's resulting gold
    /// total, logs it, and shows the gold card in its second display mode. Loading is shown and OK
    /// is blocked while the request runs.
    /// </summary>
    IEnumerator GetGachaAdReward()
    {
        Debugger.Log("GetGachaAdReward");
        LoadingManager.instance.ShowLoading();
        _btnShowVideo.interactable = false;
        this._goBtnOK.GetComponent<Button>().interactable = false;
        
        // Needs a gold entry in _rewards, because its count is the amount sent to the server.
        ItemInfo item = _rewards.Find(o => o.type == ItemType.Gold);
        var param = new GetGachaVideoRewardParameter();
        param.gold = item.count;
        var task = NetworkManager.instance.SendMessage<IGetGachaVideoRewardAPI, GetGachaVideoRewardParameter, GetGachaVideoRewardResult>(param);
        yield return StartCoroutine(task);

        // On failure the video button stays disabled, OK is usable again and loading is hidden.
        if (task.hasError)
        {
            Debugger.Log(string.Format("<color=red>GetGachaVideoReward failed with error {0}</color>", task.error.message));
            this._goBtnOK.GetComponent<Button>().interactable = true;
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debugger.Log(string.Format("<color=green>GetGachaVideoReward success </color>"));
        // The local gold total is replaced with the value from the server rather than adding the
        // bonus locally.
        UserProfileManager.instance.UpdateGold(task.result.currentGold);
        UserProfileManager.instance.Save();

        // Builds the transaction id from the time fields joined with no separators. 9:05:07.042
        // gives "95742".
        string tx_id = "gacha_ad_reward_" + UserProfile.current.account.id + 
            "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.VIDEO_ADS, AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY, null, null,
            "gold", false, "gold", "softcurrency", item.count, tx_id);

        // FlyItems named each card object after its item type, so the gold card is found by the
        // name "Gold".
        UIControlCardItem uiItem = FindItemObject(ItemType.Gold);
        uiItem.SetCardInfo(item, 2);

        this._goBtnOK.GetComponent<Button>().interactable = true;
        LoadingManager.instance.HideLoading();
    }

    /// <summary>
    /// Returns the first spawned card whose object name matches the type, or null if none does.
    /// </summary>
    UIControlCardItem FindItemObject(ItemType type)
    {
        GameObject itemObj = _cardObjectList.Find(o => o.name == type.ToString());
        if (itemObj == null) return null;
        return itemObj.GetComponent<UIControlCardItem>();
    }

    string[] strArenaBoxLocArray = new string[] { "LOC_PVP_BOX_1", "LOC_PVP_BOX_2", "LOC_PVP_BOX_3" };
    /// <summary>
    /// Shop box titles, indexed by the look type's integer value minus 1.
    /// </summary>
    string[] strShopBoxLocArray = new string[] { "LOC_SHOP_BOX_1", "LOC_SHOP_BOX_2", "LOC_SHOP_BOX_3" };
    /// <summary>
    /// Battle box titles, indexed by the look type's integer value minus 5.
    /// </summary>
    string[] strBattleBoxLocArray = new string[] { "LOC_ARENABOX_SMALLBOX", "LOC_ARENABOX_BIGBOX", "LOC_ARENABOX_GIANTBOX" };
}
