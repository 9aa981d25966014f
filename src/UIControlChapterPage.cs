/*
 * Chapter selection screen. Each time it is enabled, it fills every chapter item in
 * _chapterItemList from the first level entry of the matching chapter and marks the stored current
 * chapter as selected. Clicking an item records the chapter, writes it to UIControlLevelPage's
 * static fields and opens the level page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIControlChapterPage : UIBase
{
    [Header("Chapter List")]
    [SerializeField]
    List<GameObject> _chapterItemList;

    /// <summary>
    /// 1-based chapter number. Item i is selected when i equals this value minus 1.
    /// </summary>
    public int _currentChapterIndex;

    SpriteSet _chapterBgSpriteSet;

    UIControlChapterItem _previousChapterItem;
    UIControlChapterItem _currentChapterItem;

    int _itemCount;
    float _itemHeight = 250;
    float _paddingY;
    float _tempIndex;

    // Use this for initialization
    void Awake()
    {
        // The sprite set is loaded once in Awake and read in every InitChapterList call.
        _chapterBgSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>("ChapterBgSpriteSet", true, true);
    }

    void Start()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        InitChapterList();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEscape()
    {
        OnClickReturn();
    }

    /// <summary>
    /// Item i is paired with chapterList[i], so the chapter list needs at least as many chapters as
    /// there are items.
    /// </summary>
    void InitChapterList()
    {
        for (int i = 0; i < _chapterItemList.Count; i++)
        {
            UIControlChapterItem tempChapterItem = _chapterItemList[i].GetComponent<UIControlChapterItem>();

            var tempData = PVEDataManager.instance.chapterList[i][0];

            string tempName = tempData.chapterName;
            int tempLevel = tempData.needPlayerLever;

            string tempKey = "";
            // Chapters at or past the configured threshold all use the sprite keyed "0". Others
            // use their 1-based position. Example: with threshold 5, the third item uses key "3"
            // while a chapter numbered 5 uses "0".
            if (tempData.chapter >= GameConfig.GetValue<int>("challenge_coming_soon_chapter_from"))
            {
                tempKey = "0";
            }
            else
            {
                tempKey = (i + 1).ToString();
            }

            Sprite temSpriteBg = _chapterBgSpriteSet[tempKey];

            tempChapterItem.Init(i + 1, tempName, tempLevel, temSpriteBg);

            // Removing the handler before adding it means repeated OnEnable calls leave exactly
            // one subscription.
            tempChapterItem.OnClick -= OnClickChapterItem;
            tempChapterItem.OnClick += OnClickChapterItem;
            if (i == _currentChapterIndex - 1)
            {
                _currentChapterItem = tempChapterItem;
                _currentChapterItem._selected = true;
            }
            else
            {
                tempChapterItem._selected = false;
            }
        }
    }

    void SwitchToLevelPage()
    {
        // The level position is reset to level 1 only when a different chapter is chosen.
        // Reopening the same chapter keeps the last level.
        if (_currentChapterItem._chapterIndex != UIControlLevelPage._currentChapterIndex)
        {
            UIControlLevelPage._currentLevelIndex = 1;
        }
        UIControlLevelPage._currentChapterIndex = _currentChapterItem._chapterIndex;

        MonoSingleton<UIManager>.instance.Open("UISceneLevelPage");

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ADVENTURES, AnalyticsLogger.EScreenType.LEVEL_SELECT, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    public void OnClickChapterItem(UIControlChapterItem item)
    {
        Debugger.Log("OnClickChapterItem");

        _previousChapterItem = _currentChapterItem;
        _currentChapterItem = item;

        _currentChapterIndex = _currentChapterItem._chapterIndex;

        if (_previousChapterItem != null)
        {
            _previousChapterItem._selected = false;
        }

        SwitchToLevelPage();
    }

    void OnClickOK()
    {
    }

    void OnClickReturn()
    {
        MonoSingleton<UIManager>.instance.CloseTop();
    }
}
