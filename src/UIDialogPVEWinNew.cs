/*
 * Plays the victory sequence after a won PvE match, step by step, and then runs the follow-up
 * actions: the ad offer, a level retry and scaling up the coin rewards. SetGameResult starts the
 * ShowDialog coroutine, which runs the steps in order: the title and score count-up from
 * JumpNumber, the reward chest, the reward drops laid out by RegroupRewardItems and
 * GenerateRewardItems, and finally the buttons. The same rewards dictionary is kept in _rewards
 * and edited in place, so callers reading the rewards property see the pruned set. The ad button's
 * state comes from IsPveAdAvailable, and OnClickWatchVideo only explains why an ad is unavailable.
 * Drop objects renamed "Reward" under each drop zone are what UpdateExtraRewards later finds and
 * rescales.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDialogPVEWinNew : UIBase, IPointerClickHandler
{
    /// <summary>
    /// Resource keys for the SpriteSet assets loaded in Start; character and power icons are looked
    /// up in those sets by icon name.
    /// </summary>
    private string characterIconPath = "CardIcon";
    private string powerIconPath = "PowerIcon";

    [Header("Dobble")]
    [SerializeField]
    public UIControlCharacterPVEResult characterModel;

    [SerializeField, Header("BG")]
    private RectTransform layoutMainPage;

    [SerializeField, Header("Title")]
    private GameObject objYouWin;

    [SerializeField]
    private Text txtChapter;

    [SerializeField]
    private Text txtLevel;

    [Header("Goals")]
    [SerializeField]
    private GameObject goLayoutGoals;

    [SerializeField]
    private Text txtGoals;

    [SerializeField]
    private Image imgGoalTick;

    [SerializeField]
    private GameObject goLayoutGoalsForTutorial;

    [SerializeField]
    private Text txtMyGoals;

    [SerializeField]
    private Text txtOppoGoals;

    [Header("Reward")]
    [SerializeField]
    private RectTransform layoutReward;

    [SerializeField]
    private GameObject rewardHead;

    [SerializeField]
    private GameObject treasureBoxObj;

    [SerializeField]
    private CanvasGroup boxAnimationCanvasGroup;

    [SerializeField]
    private Animator boxAnimator;

    [SerializeField]
    private GameObject boxOpenVFXObj;

    [SerializeField]
    private CanvasGroup layoutRewardResultCanvasGroup;

    [SerializeField]
    private Transform[] tfIconContainers;

    [SerializeField]
    private Text[] txtRewardCounts;

    [SerializeField]
    private GameObject boxItemPrefab;

    [SerializeField]
    private Transform boxCenter;

    [SerializeField]
    private Transform[] dropZones;

    [SerializeField]
    private CanvasGroup boxAnimMaskCanvasGroup;

    [SerializeField]
    private Sprite spriteCoin;

    [SerializeField]
    private Sprite spriteGem;

    [SerializeField]
    private Sprite spriteEnergy;

    [SerializeField]
    private Sprite spriteExp;

    [SerializeField]
    private Sprite spriteBox;

    [Header("Button")]
    [SerializeField]
    private RectTransform layoutButton;

    public Button btnContinue;

    public Button btnViewAds;

    public Button btnRetry;

    [SerializeField]
    private Sprite lightSpriteButton;

    [SerializeField]
    private Text txtEnergy;

    private SpriteSet characterIcon;

    private SpriteSet powerIcon;

    /// <summary>
    /// Static switches shared by every instance: canGetDoubleReward is one of the conditions in
    /// IsPveAdAvailable, and canRetryLevel becomes btnRetry.interactable at the end of ShowDialog.
    /// </summary>
    public static bool canGetDoubleReward = true;
    public static bool canRetryLevel = true;

    /// <summary>
    /// Set by any click on this dialog; InterruptableWaitForSeconds checks it to cut its wait
    /// short.
    /// </summary>
    private bool userSkipFlag;
    public void OnPointerClick(PointerEventData eventData)
    {
        userSkipFlag = true;
    }
    /// <summary>
    /// The same dictionary instance passed to SetGameResult, after ShowDialog has removed its
    /// Same-type entries.
    /// </summary>
    public Dictionary<string, int> rewards
    {
        get { return _rewards; }
    }

    public bool hasPlayedAd
    {
        get { return _hasPlayedAd; }
        set { _hasPlayedAd = value; }
    }

    /// <summary>
    /// Loads the icon sets before any reward drops are built. During the tutorial it also marks the
    /// Next button as not ready; the Continue button's intro animation sets it back to ready.
    /// </summary>
    private void Start()
    {
        characterIcon = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(characterIconPath);
        powerIcon = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(powerIconPath);
        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            TutorialConditions.IsNextButtonReady = false;
        }
    }

    private void OnEnable()
    {
        characterModel.PlayWin();
    }

    /// <summary>
    /// Pausing hides the dialog; Resume shows it again and reclaims the analytics top-screen type,
    /// as Open does.
    /// </summary>
    public override void Pause()
    {
        base.Pause();
        Hide();
    }

    public override void Resume()
    {
        base.Resume();
        Show();
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_PVE_WIN;
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_PVE_WIN;
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Whenever the dialog's depth changes, the fixed player info bar is closed unless the current
    /// UI group is the shop.
    /// </summary>
    public override void OnDepthChanged()
    {
        base.OnDepthChanged();
        if (MonoSingleton<UIManager>.instance.curGroup != EGroup.SHOP)
        {
            MonoSingleton<UIManager>.instance.Close("UIFixedPlayerInfo");
        }
    }

    /// <summary>
    /// Resets the character display and then starts the whole timed sequence. StartCoroutine needs
    /// this GameObject to be active, so the dialog must already be shown.
    /// </summary>
    public void SetGameResult(GameResult result, BattleData battleData, Dictionary<string, int> rewards)
    {
        characterModel.InitPlay();
        StartCoroutine(ShowDialog(result, battleData, rewards));
    }

    /// <summary>
    /// Each yield below separates one visual step, and later steps depend on earlier ones. The
    /// rewards must be pruned before they are dropped, the server must have answered before the
    /// chest opens, and the buttons only become interactable at the end.
    /// </summary>
    private IEnumerator ShowDialog(GameResult result, BattleData battleData, Dictionary<string, int> rewards)
    {
        AudioManager.Instance.PlaySFX("SFX_Win");
        _rewards = rewards;
        characterModel.PlayWin();
        // The title starts at double size and the goals panel at zero, so the tweens below can
        // grow both to their normal scale.
        objYouWin.transform.localScale = new Vector3(2, 2, 1);
        goLayoutGoals.transform.localScale = new Vector3(0, 0, 1);
        btnContinue.interactable = false; // button unavailble for freezing glow effect
        btnRetry.interactable = false;
        btnViewAds.interactable = false;
        
        txtChapter.text = LocalizationManager.Get("LOC_CHAPTER_2") + " " + battleData.chapter;
        txtLevel.text = LocalizationManager.Get("LOC_PVE_LEVEL") + " " + battleData.level;

        BounceDialog();
        LeanTween.scale(objYouWin, new Vector3(1, 1, 1), 0.6f).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(1f);
        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            goLayoutGoalsForTutorial.SetActive(true);
            goLayoutGoals.SetActive(false);
        }
        else
        {
            goLayoutGoalsForTutorial.SetActive(false);
            goLayoutGoals.SetActive(true);
            LeanTween.scale(goLayoutGoals, new Vector3(1, 1, 1), 0.4f).setEase(LeanTweenType.easeOutBack);
        }

        yield return new WaitForSeconds(0.5f);
        var playerScore = 0;
        var rivalScore = 0;
        // Scores only count when the level has a one-star threshold or chapter is -1; otherwise
        // both stay 0. AI_PVP compares against the AI's total. Other modes, except COMBO_MASTER,
        // compare against the one-star score read from BattleManager's own battleData.
        if (battleData.oneStarScore > 0 || battleData.chapter == -1)
        {
            playerScore = result.gameScoreResult.totalScore;
            rivalScore = 0;
            if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
            {
                rivalScore = result.gameScoreResult.aiTotalScore;
            }
            else if (BattleManager.Instance.battleData.challengeType != EChallengeType.COMBO_MASTER)
            {
                rivalScore = BattleManager.Instance.battleData.oneStarScore;
            }
        }

        // A COMBO extra goal replaces both scores with its current and target counts, so the
        // count-up then shows combo progress. The ITEM and unknown kinds only log.
        Dictionary<EExtraGoal, UnityEngine.Object> extraGoals = battleData.extraGoalDic;
        if (extraGoals != null && extraGoals.Count > 0)
        {
            foreach (KeyValuePair<EExtraGoal, UnityEngine.Object> pair in extraGoals)
            {
                GoalData data = pair.Value as GoalData;

                switch (pair.Key)
                {
                    case EExtraGoal.ITEM:
                        Debug.Log("No ITEM goal!!!");
                        break;
                    case EExtraGoal.COMBO:
                        playerScore = data.currentCount;
                        rivalScore = data.goalCount;
                        break;
                    default:
                        Debug.Log("No this kind of extra goal!!!");
                        break;
                }
            }
        }

        // Waits for the count-up to finish, so the tick only appears once the final numbers are
        // shown.
        yield return StartCoroutine(JumpNumber(playerScore,rivalScore));

        imgGoalTick.gameObject.SetActive(true);
        imgGoalTick.transform.localScale = new Vector3(2, 2, 1);
        LeanTween.scale(imgGoalTick.gameObject, new Vector3(1, 1, 1), 0.4f).setEase(LeanTweenType.easeInOutBack);
        AudioManager.Instance.PlaySFX("SFX_POPUP", 1f, false);

        yield return new WaitForSeconds(0.5f);
        yield return null;
        // handle reward items
        List<string> removeSameKeyRewards = new List<string>();
        // Keys are collected first and removed afterwards, because removing from a Dictionary
        // while enumerating it throws. This edits the caller's dictionary, which is also _rewards.
        foreach (KeyValuePair<string, int> raw in rewards)
        {
            ItemType itemType = ItemTypeUtilty.GetType(raw.Key);
            if (itemType == ItemType.Same)
            {
                removeSameKeyRewards.Add(raw.Key);
            }
        }
        foreach (string key in removeSameKeyRewards)
        {
            rewards.Remove(key);
        }

        //If in tutorial, force to scroll down
        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            // In the tutorial the reward block is moved down by moveDelta, 140 units, before it is
            // shown.
            Transform tf = layoutReward.gameObject.transform;
            tf.localPosition = new Vector3(tf.localPosition.x, tf.localPosition.y - moveDelta, 0);
        }

        layoutReward.gameObject.SetActive(true);

        rewardHead.transform.localScale = new Vector3(0, 0, 1);
        LeanTween.scale(rewardHead, new Vector3(1, 1, 1), 0.4f).setEase(LeanTweenType.easeInOutBack);

        yield return new WaitForSeconds(0.5f);
        // Holds the chest until the battle UI no longer needs to wait for the server. The loading
        // overlay covers the wait, and the flag is polled every 0.25 seconds.
        if (UIManagerForBattle.Instance.NeedsWaitingForServer)
        {
            MonoSingleton<LoadingManager>.instance.ShowLoading();
            while (UIManagerForBattle.Instance.NeedsWaitingForServer)
            {
                yield return new WaitForSeconds(0.25f);
            }
            MonoSingleton<LoadingManager>.instance.HideLoading();
        }

        AudioManager.Instance.PlaySFX("SFX_BOXAPPEAR");
        LeanTween.alphaCanvas(boxAnimationCanvasGroup, 1.0f, 1f);
        LeanTween.alphaCanvas(boxAnimMaskCanvasGroup, 1.0f, 1f);

        yield return new WaitForSeconds(1f);

        // The open trigger and the VFX start together. The 1.6 + 0.4 seconds of waiting line the
        // sounds and drops up with the opening animation.
        boxAnimator.SetTrigger("OpenBox");
        boxOpenVFXObj.SetActive(true);
        yield return new WaitForSeconds(1.6f);
        AudioManager.Instance.PlaySFX("SFX_BoxOpen");
        AudioManager.Instance.PlaySFX("SFX_REWARD");
        yield return new WaitForSeconds(0.4f);

        GenerateRewardItems(rewards);

        LeanTween.alphaCanvas(layoutRewardResultCanvasGroup, 1.0f, 0.4f);
        yield return new WaitForSeconds(0.9f);
        LeanTween.alphaCanvas(boxAnimationCanvasGroup, 0f, 0.2f);
        boxOpenVFXObj.GetComponentInChildren<ParticleSystem>().Stop();

        // Drop animations grow by 0.1 seconds per index, so the wait grows with the reward count;
        // with 3 rewards it is 3 × 0.1 + 0.9 = 1.2 seconds.
        yield return new WaitForSeconds(rewards.Count * 0.1f + 0.9f);
        LeanTween.alphaCanvas(boxAnimMaskCanvasGroup, 0f, 1f);
        // This wait can be skipped by a click on the dialog, through userSkipFlag.
        yield return StartCoroutine(InterruptableWaitForSeconds(0.5f));
        for (int i = 0; i < dropZones.Length; i++)
        {
            dropZones[i].GetComponentInChildren<TrailRenderer>().enabled = false;
        }

        // show button first to hide some stuffs under UI
        layoutButton.gameObject.SetActive(true);
        // All three buttons start at zero scale and pop in with delays of 0, 0.2 and 0.4 seconds.
        // The three popup sounds below fire on the same 0.2-second steps.
        btnContinue.gameObject.transform.localScale = new Vector3(0, 0, 1);
        btnViewAds.gameObject.transform.localScale = new Vector3(0, 0, 1);
        btnRetry.gameObject.transform.localScale = new Vector3(0, 0, 1);

        //If it is in tutorial, hide the view ads button
        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            btnViewAds.gameObject.SetActive(false);
        }
        else
        {
            LeanTween.scale(btnViewAds.gameObject, new Vector3(1, 1, 1), 0.4f).setEase(LeanTweenType.easeOutBack);
        }

        LeanTween.scale(btnRetry.gameObject, new Vector3(1, 1, 1), 0.4f).setDelay(.2f).setEase(LeanTweenType.easeOutBack);
        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            btnContinue.gameObject.GetComponent<Image>().sprite = lightSpriteButton;
            btnContinue.gameObject.GetComponent<Image>().color = new Color(0.9f, 0.9f, 0.9f);
        }

        // In the tutorial, Continue only starts pulsing, becomes interactable and reports itself
        // ready after its pop-in finishes. Outside the tutorial it is enabled after the third
        // popup sound instead.
        LeanTween.scale(btnContinue.gameObject, new Vector3(1, 1, 1), 0.4f).setDelay(.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
            {
                LeanTween.scale(btnContinue.gameObject, new Vector3(1.1f, 1.1f, 1.0f), 0.4f).setDelay(0.1f).setLoopPingPong();
                LeanTween.color(btnContinue.gameObject.GetComponent<Image>().rectTransform, Color.white, 0.4f).setDelay(0.1f).setLoopPingPong();
                TutorialConditions.IsNextButtonReady = true;
                btnContinue.interactable = true;
            }
        });

        AudioManager.Instance.PlaySFX("SFX_POPUP", 1f, false);

        yield return new WaitForSeconds(.2f);
        AudioManager.Instance.PlaySFX("SFX_POPUP", 1f, false);

        yield return new WaitForSeconds(.2f);
        AudioManager.Instance.PlaySFX("SFX_POPUP", 1f, false);
        if (!MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            btnContinue.interactable = true;
        }
        btnRetry.interactable = canRetryLevel;

        Debugger.Log("UIDialogPVEWin::ShowDialog");

        //Log received reward items
        string pveBattleId = "pve_battle_end_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        foreach (var pair in rewards)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                      "player"
                    , true
                    , AnalyticsLogger.EContext.MATCH_CHALLENGE_STOP
                    , AnalyticsLogger.EItemFrom.REWARD
                    , AnalyticsLogger.EItemTo.INVENTORY
                    , MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId
                    , null
                    , ItemTypeUtilty.GetItemUni(pair.Key)
                    , false
                    , ItemTypeUtilty.GetItemUni(pair.Key)
                    , ItemTypeUtilty.GetItemType(pair.Key).ToString()
                    , pair.Value
                    , pveBattleId
                    );
        }

        // The ad offer is only set up for a win whose rewards include "SC". _nextAdLeftTime is
        // reset and then filled again by IsPveAdAvailable.
        if (result.isWin && rewards.ContainsKey("SC"))
        {
            _nextAdLeftTime = -1;
            _hasPlayedAd = false;
            _isAdAvailable = IsPveAdAvailable();

            btnViewAds.interactable = _isAdAvailable;
            // The click listener is enabled only when an ad is not available. Clicks on the
            // disabled button then reach OnClickWatchVideo, which explains why no ad can be
            // played.
            InputListener listener = InputListener.Get(btnViewAds.gameObject);
            listener.onPointerClick += OnClickWatchVideo;
            listener.enabled = !_isAdAvailable; ;
        }

        txtEnergy.text = GameConfig.GetValue<int>("EnergyCostPerMatch").ToString();
    }

    /// <summary>
    /// Shows a hint for why the ad can't be played. If one was already watched, it shows the
    /// message without a time. With a known cooldown, the hours are rounded up: 5400 seconds is 1.5
    /// hours and shows as 2. Otherwise it shows the message without a time.
    /// </summary>
    private void OnClickWatchVideo(System.Object sender, PointerEventData data)
    {
        Debug.Log("OnClickWatchVideo");

        if (_isAdAvailable && _hasPlayedAd)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(
                        LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"),
                        1.0f);
            return;
        }

        if (_nextAdLeftTime > 0)
        {
            var timespan = TimeSpan.FromSeconds(_nextAdLeftTime);
            var hoursLeft = Mathf.CeilToInt((float)timespan.TotalHours);
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(
                string.Format(LocalizationManager.Get("LOC_ADS_DISABLE_WITH_TIME"), hoursLeft),
                1.0f);
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(
                LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"),
                1.0f);
        }
    }

    /// <summary>
    /// Counts the scores up in 25 steps of 0.01 seconds, then sets the exact values. For example,
    /// 1234 gives steps of 1234 / 25 = 49, showing 0, 49 … 1176 and then 1234. The integer division
    /// is why the last line is needed. n0 adds thousands separators.
    /// </summary>
    private IEnumerator JumpNumber(int playerScore, int rivalScore)
    {
        int _jumpNum = 25;
        int playerScoreLength = playerScore.ToString().Length;
        int rivalScoreLength = rivalScore.ToString().Length;

        int playerinternalNum = playerScore / _jumpNum;
        int rivalInternalNum = rivalScore / _jumpNum;

        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            for (int i = 0; i < _jumpNum; i++)
            {
                txtMyGoals.text = String.Format("<size=90>{0:n0}</size>", playerinternalNum * i);
                txtOppoGoals.text = string.Format("<size=90>{0:n0}</size>", rivalInternalNum * i);
                yield return new WaitForSeconds(0.01f);
            }
            txtMyGoals.text = String.Format("<size=90>{0:n0}</size>", playerScore);
            txtOppoGoals.text = String.Format("<size=90>{0:n0}</size>", rivalScore);
        }

        else
        {
            // Outside the tutorial there is one combined label: the player's count climbs in
            // orange while the target after the slash stays fixed.
            for (int i = 0; i < _jumpNum; i++)
            {
                txtGoals.text = string.Format("<size=50><color=#FF8400>{0:n0}</color></size>/{1:n0}", playerinternalNum * i, rivalScore);
                yield return new WaitForSeconds(0.01f);
            }
            txtGoals.text = string.Format("<size=50><color=#FF8400>{0:n0}</color></size>/{1:n0}", playerScore, rivalScore);
        }
            
    }

    /// <summary>
    /// Waits like WaitForSeconds but ends at once if userSkipFlag is set. Once any click has set
    /// it, the wait returns on its first frame.
    /// </summary>
    private IEnumerator InterruptableWaitForSeconds(float seconds)
    {
        float timeOnStart = Time.time;
        while (Time.time - timeOnStart < seconds)
        {
            if (userSkipFlag)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// An ad is offered only when the provider has the "challengesVideo" ad ready and the eleventh
    /// tutorial, the arena tutorial and double reward are all in place. It also stores the
    /// provider's cooldown in _nextAdLeftTime for OnClickWatchVideo.
    /// </summary>
    private bool IsPveAdAvailable()
    {
        AdvertisementCheckStatus checkStatus;
        bool adReady = MonoSingleton<AdvertisementManager>.instance.IsAdReady("challengesVideo", out checkStatus);
        _nextAdLeftTime = checkStatus.nextAvailableLeftTime;

        bool tutorialCompleted = TutorialProgressRecorder.IsTutorialCompleted(ETutorialId.NORMAL_ELEVEN);
        bool tutorialArenaCompleted = BattleStatusRecorder.isArenaTutorialFinished;
        bool isDobbleRewardEnabled = canGetDoubleReward;

        // for analysis
        if (!adReady)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(
                    AnalyticsLogger.AddType.VIDEO,
                    AnalyticsLogger.GetAdsContexId("challengesVideo"),
                    AnalyticsLogger.GetAdsDeniedReason(checkStatus.deniedReason),
                    AnalyticsLogger.AdsDeniedLogicReason.NA);
        }
        else
        {
            var logicDenieReason = AnalyticsLogger.AdsDeniedLogicReason.NA;

            if (!tutorialCompleted)
            {
                logicDenieReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ELEVEN_NOT_FINISHED;
            }
            else if (!tutorialArenaCompleted)
            {
                logicDenieReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ARENA_NOT_FINISHED;
            }
            else if (!isDobbleRewardEnabled)
            {
                logicDenieReason = AnalyticsLogger.AdsDeniedLogicReason.DOUBLE_REWARD_DISABLED;
            }

            if (logicDenieReason != AnalyticsLogger.AdsDeniedLogicReason.NA)
            {
                //It must be logic problem!
                MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(
                        AnalyticsLogger.AddType.VIDEO,
                        AnalyticsLogger.GetAdsContexId("challengesVideo"),
                        AnalyticsLogger.AdsDeniedReason.NA,
                        logicDenieReason);
            }
        }

        Debugger.Log(String.Format("<color=green>IsAdReady = {0}, DeniedReason = {1}, isTutorialElevenFinished = {2}, isTutorialArenaFinished = {3}, isDobbleRewardEnabled = {4}</color>",
            adReady, checkStatus.deniedReason, tutorialCompleted, tutorialArenaCompleted, isDobbleRewardEnabled));

        return (adReady && tutorialCompleted && tutorialArenaCompleted && isDobbleRewardEnabled);
    }

    /// <summary>
    /// Turns the reward dictionary into a list of drops and splits gold into several piles. Every
    /// non-gold reward takes one drop zone, and gold gets the zones left over, so all zones are
    /// filled. With 5 zones and 3 rewards, gold gets 5 - 3 + 1 = 3 piles.
    /// </summary>
    private List<Tuple<string, int>> RegroupRewardItems(Dictionary<string, int> rewardDict)
    {
        List<Tuple<string, int>> items = new List<Tuple<string, int>>();
        bool amplify = false;

        foreach (KeyValuePair<string, int> pair in rewardDict)
        {
            ItemType itemType = ItemTypeUtilty.GetType(pair.Key);

            if (itemType == ItemType.Gold)
            {
                int numOfAvailableDrops = dropZones.Length - rewardDict.Count + 1;
                if (numOfAvailableDrops > 1)
                {
                    int originCoins = pair.Value;

                    // Amounts under 50 are multiplied by 10, so that rounding to multiples of 10
                    // below still leaves room to vary the piles. The final loop divides gold by 10
                    // again: 30 becomes 300, and piles of 90, 120 and 90 end up as 9, 12 and 9.
                    if (originCoins < 50)
                    {
                        amplify = true;
                        originCoins = originCoins * 10;
                    }

                    // opFactor is the share of the total worth 11 coins, so a pile that is not
                    // raised to it would round to less than 10 and lose its value when the last
                    // digit is dropped.
                    float opFactor = 11f / originCoins;
                    float[] targetMultipliers = new float[numOfAvailableDrops];
                    for (int i = 0; i < numOfAvailableDrops; i++)
                    {
                        targetMultipliers[i] = 1f / numOfAvailableDrops;
                    }
                    // The shares start equal, at 1/n each. Paired indexes get equal and opposite
                    // random offsets, so the total stays 1. An unpaired last index, when n is odd,
                    // takes an offset that is spread evenly in reverse over all the others.
                    for (int i = 0; i < numOfAvailableDrops - 1; i += 2)
                    {
                        float offset = (UnityEngine.Random.Range(-1f / numOfAvailableDrops * 0.8f, 1f / numOfAvailableDrops * 0.8f));
                        targetMultipliers[i] += offset;
                        targetMultipliers[i + 1] -= offset;
                    }
                    if (numOfAvailableDrops % 2 == 1)
                    {
                        float offset = (UnityEngine.Random.Range(-1f / numOfAvailableDrops * 0.8f, 1f / numOfAvailableDrops * 0.8f));
                        targetMultipliers[numOfAvailableDrops - 1] += offset;
                        for (int i = 0; i < numOfAvailableDrops - 1; i++)
                        {
                            targetMultipliers[i] -= (offset / (numOfAvailableDrops - 1));
                        }
                    }

                    // Shares below opFactor are raised to it. The amount added is then taken back
                    // from shares above opFactor, in index order, until it is used up or no share
                    // is left to take from.
                    float sum = 0;
                    for (int i = 0; i < numOfAvailableDrops; i++)
                    {
                        if (targetMultipliers[i] < opFactor)
                        {
                            sum += opFactor - targetMultipliers[i];
                            targetMultipliers[i] = opFactor;
                        }
                    }
                    for (int i = 0; i < numOfAvailableDrops; i++)
                    {
                        if (sum == 0) break;
                        if (targetMultipliers[i] > opFactor)
                        {
                            float check = Mathf.Min(targetMultipliers[i] - opFactor, sum);
                            targetMultipliers[i] -= check;
                            sum -= check;
                        }
                    }

                    //Calculate drops' coin amount
                    int[] coinsDrops = new int[numOfAvailableDrops];
                    // Each pile is rounded and then cut down to a multiple of 10, and the
                    // difference is tracked. The leftover, which can be negative when rounding
                    // went up, is added to the first smallest pile, so the piles add up exactly to
                    // originCoins.
                    int remainingCoins = originCoins;
                    for (int i = 0; i < numOfAvailableDrops; i++)
                    {
                        coinsDrops[i] = Mathf.RoundToInt(targetMultipliers[i] * originCoins);
                        coinsDrops[i] -= coinsDrops[i] % 10;
                        remainingCoins -= coinsDrops[i];
                    }
                    int minVal = coinsDrops.Min();
                    for (int i = 0; i < numOfAvailableDrops; i++)
                    {
                        if (coinsDrops[i] == minVal)
                        {
                            coinsDrops[i] += remainingCoins;
                            break;
                        }
                    }
                    remainingCoins = 0;
                    for (int i = 0; i < coinsDrops.Length; i++)
                    {
                        items.Add(new Tuple<string, int>(pair.Key, coinsDrops[i]));
                    }
                }
                else
                {
                    items.Add(new Tuple<string, int>(pair.Key, pair.Value));
                }
            }
            else
            {
                items.Add(new Tuple<string, int>(pair.Key, pair.Value));
            }
        }
        if (amplify == true)
        {
            foreach (Tuple<string, int> tuple in items)
            {
                ItemType itemType = ItemTypeUtilty.GetType(tuple.Item1);
                if (itemType == ItemType.Gold)
                {
                    tuple.Item2 = tuple.Item2 / 10;
                }
            }
        }
        return items;
    }
    /// <summary>
    /// Builds at most five drop objects; Box rewards are skipped without using up a drop zone. Each
    /// drop starts at the chest centre and travels to the drop zone matching its position, and
    /// later drops take a little longer.
    /// </summary>
    private void GenerateRewardItems(Dictionary<string, int> rewardDict)
    {
        List<Tuple<string, int>> rewards = RegroupRewardItems(rewardDict);

        int i = 0;
        foreach (Tuple<string, int> rewardItem in rewards)
        {
            if (i >= 5)
                break;

            ItemType itemType = ItemTypeUtilty.GetType(rewardItem.Item1);
            if (itemType == ItemType.Box)
            {
                continue;
            }
            GameObject rewardObj = GameObject.Instantiate(boxItemPrefab) as GameObject;
            RectTransform rectTransform = rewardObj.GetComponent<RectTransform>();
            rectTransform.SetParent(boxCenter, false);
            rectTransform.localPosition = UnityEngine.Vector3.zero;
            rectTransform.localEulerAngles = UnityEngine.Vector3.zero;
            rectTransform.localScale = UnityEngine.Vector3.one;

            // These child paths are part of the prefab layout. FindChild returns null when a path
            // is missing, and the GetComponent call that follows would then throw.
            Image itemIconImage = rectTransform.FindChild("Loft/UpperLayer/ItemIcon").GetComponent<Image>();
            Image cardBG = rectTransform.FindChild("Loft/UpperLayer/CardBG").GetComponent<Image>();
            itemIconImage.raycastTarget = false;

            switch (itemType)
            {
                case ItemType.Gold:
                    itemIconImage.sprite = spriteCoin;
                    break;
                case ItemType.Gem:
                    itemIconImage.sprite = spriteGem;
                    break;
                case ItemType.Energy:
                    itemIconImage.sprite = spriteEnergy;
                    break;
                case ItemType.Experience:
                    itemIconImage.sprite = spriteExp;
                    itemIconImage.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    break;
                case ItemType.Dobble:
                case ItemType.DobbleCard:
                    cardBG.gameObject.SetActive(true);
                    // Card rewards look up their icon in two steps: card id to character or power
                    // id, then the icon name in the loaded SpriteSet. A missing key throws
                    // KeyNotFoundException.
                    string dobbleId = GamePlayDataManager.instance.dobbleCardInfos[rewardItem.Item1].dobbleId;
                    itemIconImage.sprite = characterIcon[MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[dobbleId].icon];
                    itemIconImage.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    itemIconImage.transform.localPosition = new Vector3(0f, -18f, 0f);
                    break;
                case ItemType.Power:
                case ItemType.PowerCard:
                    string powerId = GamePlayDataManager.instance.powerCardInfos[rewardItem.Item1].powerId;
                    int skillId = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerId];
                    itemIconImage.sprite = powerIcon[MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[new Skill_ID_Level(skillId, 1)].icon];
                    itemIconImage.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
                case ItemType.Box:
                    itemIconImage.sprite = spriteBox;
                    itemIconImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    break;
                default:
                    itemIconImage.sprite = null;
                    break;
            }
            Text rewardQuantity = rectTransform.FindChild("Loft/UpperLayer/Quantity").GetComponent<Text>();
            rewardQuantity.text = rewardItem.Item2.ToString();

            // A copy of i is taken here because the tween callbacks run later, after i has moved
            // on.
            int index = i;
            Transform loftTransform = rectTransform.FindChild("Loft");

            LeanTween.rotate(rewardObj, dropZones[index].eulerAngles, 0.8f + (float)index * 0.1f);
            LeanTween.move(rewardObj, dropZones[index].position, 0.8f + (float)index * 0.1f).setEase(LeanTweenType.linear);
            LeanTween.scale(rewardObj, new Vector3(2.0f, 2.0f, 1f), 0.4f + (float)index * 0.05f);
            // The loft rises 150 units and falls back while the whole drop moves, which gives the
            // arc. When it lands, the drop is reparented to its zone and renamed "Reward", the
            // path UpdateExtraRewards searches for.
            LeanTween.moveLocalY(loftTransform.gameObject, 150, 0.4f + (float)index * 0.05f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
            {
                LeanTween.moveLocalY(loftTransform.gameObject, 0, 0.4f + (float)index * 0.05f).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
                {
                    rewardObj.transform.SetParent(dropZones[index], true);
                    rewardObj.name = "Reward";
                    rewardObj.transform.localPosition = UnityEngine.Vector3.zero;
                    rewardObj.transform.localEulerAngles = UnityEngine.Vector3.zero;
                    rectTransform.FindChild("Loft/item_trail").GetComponentInChildren<ParticleSystem>().Stop();
                });
                LeanTween.alphaCanvas(dropZones[index].FindChild("Shadow").GetComponent<CanvasGroup>(), 1f, 0.25f + (float)index * 0.05f).setEase(LeanTweenType.easeInCubic);
                LeanTween.scale(rewardObj, new Vector3(1.6f, 1.6f, 1f), 0.4f + (float)index * 0.05f);
            });
            i++;
        }
    }

    /// <summary>
    /// A quick horizontal wobble in four steps, 1.06, 0.96, 1.02 and then 1, lasting 0.04 + 0.08 +
    /// 0.06 + 0.04 = 0.22 seconds in total.
    /// </summary>
    private void BounceDialog()
    {
        LeanTween.scaleX(layoutMainPage.gameObject, 1.06f, 0.04f).setOnComplete(() =>
        {
            LeanTween.scaleX(layoutMainPage.gameObject, 0.96f, 0.08f).setOnComplete(() =>
            {
                LeanTween.scaleX(layoutMainPage.gameObject, 1.02f, 0.06f).setOnComplete(() =>
                {
                    LeanTween.scaleX(layoutMainPage.gameObject, 1f, 0.04f);
                });
            });
        });
    }

    /// <summary>
    /// The character display is torn down only when a character is equipped in battle.
    /// </summary>
    public void DestroyCharacterDisplay()
    {
        if (!MonoSingleton<DobbleInBattle>.instance.isNoEquiped)
        {
            characterModel.DestroyPlay();
        }
    }

    /// <summary>
    /// How far the reward block is moved down in the tutorial. _nextAdLeftTime stays -1 until the
    /// ad check fills it; only values above 0 are shown as hours.
    /// </summary>
    private int moveDelta = 140;
    private bool _hasPlayedAd;
    private bool _isAdAvailable;

    private long _nextAdLeftTime = -1;

    private Dictionary<string, int> _rewards;

    /// <summary>
    /// When double rewards clicked, update coin amount on item
    /// </summary>
    /// <param name="multiplier">Multiplier is a factor of double reward, e.g. 1.5, 2</param>
    public void UpdateExtraRewards(float multiplier)
    {
        // Finds coin drops by their sprite name and scales the number shown, cutting off any
        // fraction; 15 × 1.5 = 22.5 becomes 22. It needs the "Reward" objects placed by
        // GenerateRewardItems, and zones without one are skipped.
        foreach (Transform dropzone in dropZones)
        {
            Transform itemIcon = dropzone.FindChild("Reward/Loft/UpperLayer/ItemIcon");
            if (itemIcon != null && itemIcon.GetComponent<Image>().sprite.name == "common_icon_monery")
            {
                Text quantity = dropzone.FindChild("Reward/Loft/UpperLayer/Quantity").GetComponent<Text>();
                quantity.text = ((int)(int.Parse(quantity.text) * multiplier)).ToString();
            }
        }
    }
}
