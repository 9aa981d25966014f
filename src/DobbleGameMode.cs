/*
 * Base MonoBehaviour for battle game modes. It holds the card controllers, start countdown, story
 * controller, view, timer and combo ending, and records progress in gameModeState. Subclasses
 * override the start, reset and intro hooks. FinishGameMode moves to OVER, hides the tap bubble,
 * raises the static finish event, then closes the combo ending. For survival mode,
 * SurvivalAddEvent subscribes to the card controller, so every successful elimination adds timer
 * time. It must run after SetCardController, and SurvivalDeleteEvent removes the subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DobbleGameMode : MonoBehaviour
{
    public delegate void OnGameModeFinish(bool isFinishByTimeOut);
    /// <summary>
    /// Being static, this event keeps its subscribers beyond any single game mode instance.
    /// Handlers must unsubscribe themselves.
    /// </summary>
    public static event OnGameModeFinish onGameModeFinished;

    public EGameModeState gameModeState;
    public static bool isAvailableStartCDInTutorial;

    public enum EGameModeState
    {
        UN_KNOWN = 0,
        STORYING,
        COUNTDOWN,
        INITING,
        PLAYING,
        OVER
    }

    public EGameMode currentGameMode { get; protected set; }
    public CardController cardController { get; protected set; }
    public CardControllerClassic cardControllerClassic { get; protected set; }
    public StarRank starRank { get; protected set; }
    public StoryController storyController { get; protected set; }
    public BattleStartCountdown battleStartCountdown { get; protected set; }
    public ViewGameMode view { get; protected set; }

    public TimeCountDowner timeCountDowner { get; protected set; }
    public MultiPointEnding multiPointEnding { get; protected set; }//MultiPoint means combo

    public virtual void SetCardController(CardController cardController, CardControllerClassic cardControllerClassic)
    {
        this.cardController = cardController;
        this.cardControllerClassic = cardControllerClassic;
    }

    public virtual void SetBattleStartCountdown(BattleStartCountdown battleStartCountdown)
    {
        this.battleStartCountdown = battleStartCountdown;
    }

    private void Start()
    {
    }

    public virtual void StartGameMode()
    {
    }

    protected virtual IEnumerator DelayStartGameMode()
    {
        yield return 0;
    }

    /// <summary>
    /// Waits one frame before unloading unused assets, so objects released this frame can be
    /// collected. It only works when started with StartCoroutine.
    /// </summary>
    protected IEnumerator DelayGarbageCollect() 
    {
        yield return null;
        Resources.UnloadUnusedAssets();
    }

    public virtual void ResetGameMode()
    {
    }

    /// <summary>
    /// The state is set to OVER before the event is raised, so handlers already see the mode as
    /// finished. When called without an argument, the finish counts as a time-out.
    /// </summary>
    public virtual void FinishGameMode(bool isFinishByTimeOut = true)
    {
        gameModeState = EGameModeState.OVER;
        MonoSingleton<BubbleManager>.instance.TapMeBubble(false);

        if (onGameModeFinished != null)
            onGameModeFinished(isFinishByTimeOut);

        if (multiPointEnding != null)
        {
            multiPointEnding.FinishMultiPoint();
        }
    }

    public virtual void FinishGameUIConfig()
    {
        this.view.FinishGameUIConfig();
    }



    /// <summary>
    /// Builds a new GameResult from the one passed in through its constructor. Subclasses override
    /// this to adjust the result for their mode.
    /// </summary>
    public virtual GameResult GetGameResult(GameResult gameResult)
    {
        return new GameResult(gameResult);
    }

    /// <summary>
    /// Unity defers Destroy until the end of the frame, so the story cleanup below still runs on a
    /// live object.
    /// </summary>
    public virtual void DestroyGameMode()
    {
        Destroy(gameObject);

        if (storyController != null)
        {
            storyController.DestroyStory();
            storyController = null;
        }
    }

    public void InitStoryController(BattleData battleData, StoryDataManager storyDataManager, UIStoryDisplay uistoryDisplay)
    {
        this.storyController = new StoryController();
        this.storyController.InitStory(battleData, storyDataManager, uistoryDisplay);
    }

    protected virtual void PlayIntroStory()
    {
    }

    /// <summary>
    /// InitStoryController must have run first, because storyController is used without a null
    /// check.
    /// </summary>
    public virtual void PlayOutroStory()
    {
        if (storyController.OutroStoryState == StoryController.EStoryState.enable_play)
        {
            Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^OUTRO STORY START");
            gameModeState = EGameModeState.STORYING;
            storyController.PlayOutroStory();

            Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^OUTRO STORY OVER");
        }
    }

    public void ShowStartCountdown()
    {
        StartCoroutine(StartCountdown());
    }

    /// <summary>
    /// Yields one frame after Play so isPlaying is read only after the countdown has started, then
    /// waits frame by frame until it ends. With no countdown set, the coroutine ends at once.
    /// </summary>
    public IEnumerator StartCountdown()
    {
        if (battleStartCountdown != null)
        {
            battleStartCountdown.Play();

            yield return 0;

            while (battleStartCountdown.isPlaying)
            {
                yield return 0;
            }
        }
    }

    //combo ending--start
    protected virtual void GenerateMultiPointEndingGame()
    {
        switch (BattleManager.Instance.battleType)
        {
            case EBattleType.PVP_DUEL:
                multiPointEnding = gameObject.AddComponent<MultiPointEnding_PVPDuel>();
                break;
            case EBattleType.PVE_MISSION:
                multiPointEnding = gameObject.AddComponent<MultiPointEnding_PVEMission>();
                break;
            case EBattleType.EVENT_DAILY_SOLO:
                multiPointEnding = gameObject.AddComponent<MultiPointEnding_Event>();
                break;
            default:
                multiPointEnding = gameObject.AddComponent<MultiPointEnding>();
                break;
        }
    }

    //for survval mode add symbol--start
    protected virtual int SurvivalAddTimeCalculator(int elNum, BattleData battleData)
    {
        battleData.powFactor = GameConfig.GetValue<float>("survial_mode_symbol_pow");
        int cap = GameConfig.GetValue<int>("survial_mode_symbol_cap");
        return Mathf.RoundToInt(battleData.survivalIncreaseTimePerSymbol * Mathf.Pow(Mathf.Min(cap, cardController.eliminateSymbolNum), battleData.powFactor));
    }

    /// <summary>
    /// Failed attempts, and successes during the last hurrah, add no time and leave the view
    /// untouched.
    /// </summary>
    protected virtual void OnTryEliminateSymbol(bool isSuccess)
    {
        if (isSuccess && !BattleManager.Instance.IsInHurrah)
        {
            int times = SurvivalAddTimeCalculator(cardController.eliminateSymbolNum, BattleManager.Instance.battleData);
            timeCountDowner.AddIncrementTime(times);
            view.TryToEliminateSymbol(isSuccess);
        }
    }

    /// <summary>
    /// Subscribes only when the per-symbol time is positive and a card controller is set. Each call
    /// adds another subscription, so calling it twice grants the bonus twice.
    /// </summary>
    public void SurvivalAddEvent()
    {
        if (BattleManager.Instance.battleData.survivalIncreaseTimePerSymbol > 0 && cardController != null)
            cardController.onTryToEliminateSymbol += OnTryEliminateSymbol;
    }
    /// <summary>
    /// Removing a handler that was never added has no effect in C#.
    /// </summary>
    public void SurvivalDeleteEvent()
    {
        if (cardController != null)
            cardController.onTryToEliminateSymbol -= OnTryEliminateSymbol;
    }
}
