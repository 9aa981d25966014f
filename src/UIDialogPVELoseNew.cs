/*
 * Runs the PVE loss dialog. SetGameResult starts the character's lose animation and a coroutine
 * that plays a timed reveal: bounce the panel, show the title, count up the player's score against
 * a target, stamp a cross, pop in the Retry and Next buttons, and only then make the buttons
 * clickable. Pause/Resume and Open keep the UI manager's top-screen analytics type set to this
 * dialog. OnDepthChanged closes the fixed player-info bar unless the shop group is current.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDialogPVELoseNew : UIBase {
    [SerializeField] public UIControlCharacterPVEResult characterModel;
    [SerializeField] private RectTransform layoutMainPage;
    [SerializeField] private GameObject objLoseBG;
    [SerializeField] private GameObject objYouLose1;
    [SerializeField] private GameObject objYouLose2;
    [SerializeField] private Text txtLose1;
    [SerializeField] private Text txtLose2;

    [Header("Goals")]
    [SerializeField] private GameObject goLayoutGoals;
    [SerializeField] private Text txtPlayerScore;
    [SerializeField] private Text txtRivalScore;
    [SerializeField] private Image imgGoalCrosse;

    [Header("Button")]
    [SerializeField] private RectTransform layoutButton;
    public Button btnNext;
    public Button btnRetry;
    [SerializeField] private Text txtEnergy;
    [SerializeField] private Text txtRetry;
    [SerializeField] private Text txtRetryMiddle;
    [SerializeField] private Image imgEnergy;


    private void OnEnable() {
    }

    public override void Pause() {
        base.Pause();
        Hide();
    }

    /// <summary>
    /// Resuming sets the top screen type again, because the dialog that was on top while this one
    /// was paused may have replaced it.
    /// </summary>
    public override void Resume() {
        base.Resume();

        Show();

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE;
    }

    public override void Open(object userData) {
        base.Open(userData);

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE;
    }

    public override void Close() {
        base.Close();
    }
    
    /// <summary>
    /// Outside the shop group, the fixed player-info panel is closed whenever this dialog's depth
    /// changes.
    /// </summary>
    public override void OnDepthChanged() {
        base.OnDepthChanged();

        if (MonoSingleton<UIManager>.instance.curGroup != EGroup.SHOP) {
            MonoSingleton<UIManager>.instance.Close("UIFixedPlayerInfo");
        }
    }

    public void SetGameResult(GameResult result, BattleData battleData, Dictionary<string, int> rewards) {
        characterModel.InitPlay(false);
        StartCoroutine(ShowDialog(result, battleData, rewards));
    }

    /// <summary>
    /// Each wait matches the length of the tween just started, so the steps play one after another.
    /// The whole sequence takes roughly 4.5 s plus the count-up.
    /// </summary>
    IEnumerator ShowDialog(GameResult result, BattleData battleData, Dictionary<string, int> rewards) {

        AudioManager.Instance.PlaySFX("SFX_Lose");
        characterModel.PlayLose();

        // Both buttons stay disabled until the end of the sequence, so they cannot be pressed
        // while the result is still animating.
        btnNext.interactable = false;
        btnRetry.interactable = false;

        goLayoutGoals.transform.localScale = new Vector3(0, 0, 1);

        txtLose1.text = LocalizationManager.Get("LOC_PVE_LOSETITLE_1");
        txtLose2.text = LocalizationManager.Get("LOC_PVE_LOSETITLE_2");

        BounceDialog();

        LeanTween.rotateZ(objLoseBG, 0, .4f).setEase(LeanTweenType.easeOutElastic);
        yield return new WaitForSeconds(.4f);

        objYouLose1.SetActive(true);
        objYouLose1.transform.localScale = new Vector3(2, 2, 1);
        LeanTween.scale(objYouLose1, new Vector3(1, 1, 1), .6f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(1);

        LeanTween.scale(goLayoutGoals, new Vector3(1, 1, 1), .4f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(.5f);

        // The cross is set to double size while still hidden, so its later scale to 1 shrinks it
        // in as a stamp after the count finishes.
        imgGoalCrosse.transform.localScale = new Vector3(2, 2, 1);


        // Both scores stay 0 when there is no one-star score and the chapter is not -1, unless a
        // COMBO goal below sets them.
        var playerScore = 0;
        var rivalScore = 0;

        // The rival value becomes the AI's total score in AI PvP mode; in every other mode it is
        // the one-star score.
        if (battleData.oneStarScore > 0 || battleData.chapter == -1) {
            playerScore = result.gameScoreResult.totalScore;
            rivalScore = BattleManager.Instance.battleData.oneStarScore;
            if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP) {
                rivalScore = result.gameScoreResult.aiTotalScore;
            } else if (BattleManager.Instance.battleData.challengeType != EChallengeType.COMBO_MASTER) {
                rivalScore = BattleManager.Instance.battleData.oneStarScore;
            }
        }

        Dictionary<EExtraGoal, Object> specialGoalDic = battleData.extraGoalDic;

        // A COMBO goal replaces both numbers with its progress, e.g. 7 combos of a 10 goal shows 7
        // /10. ITEM and any other goal kinds only log a message and leave the scores unchanged.
        if (specialGoalDic != null && specialGoalDic.Count > 0) {
            foreach (var goal in specialGoalDic) {
                var currentGoal = goal.Value as GoalData;
                switch (goal.Key) {
                    case EExtraGoal.ITEM:
                        Debug.Log("No ITEM goal!!!");
                        break;
                    case EExtraGoal.COMBO:
                        playerScore = currentGoal.currentCount;
                        rivalScore = currentGoal.goalCount;
                        break;
                    default:
                        Debug.Log("No this kind of extra goal!!!");
                        break;
                }
            }
        }

        // The n0 format adds group separators and drops decimals, e.g. 12345 becomes "12,345" in
        // an en-US culture.
        txtRivalScore.text = "/" + string.Format("{0:n0}", rivalScore);

        // Yielding on the nested coroutine holds the sequence until the count-up has written the
        // final score.
        yield return StartCoroutine(JumpNumber(playerScore));

        imgGoalCrosse.gameObject.SetActive(true);
        LeanTween.scale(imgGoalCrosse.gameObject, new Vector3(1, 1, 1), .4f).setEase(LeanTweenType.easeInOutBack);

        AudioManager.Instance.PlaySFX("SFX_POPUP");

        yield return new WaitForSeconds(.8f);

        txtEnergy.text = GameConfig.GetValue<int>("EnergyCostPerMatch").ToString();

        layoutButton.gameObject.SetActive(true);

        // Both buttons start at zero size. Next is delayed by 0.2 s, and the second popup sound
        // after the 0.2 s wait lines up with it.
        btnRetry.gameObject.transform.localScale = btnNext.gameObject.transform.localScale = new Vector3(0, 0, 1);
        LeanTween.scale(btnRetry.gameObject, new Vector3(1, 1, 1), .4f).setEase(LeanTweenType.easeInOutBack);
        LeanTween.scale(btnNext.gameObject, new Vector3(1, 1, 1), .4f).setEase(LeanTweenType.easeInOutBack).setDelay(0.2f);

        AudioManager.Instance.PlaySFX("SFX_POPUP");

        yield return new WaitForSeconds(.2f);

        AudioManager.Instance.PlaySFX("SFX_POPUP");

        yield return new WaitForSeconds(.8f);

        btnRetry.interactable = true;

        // Next is enabled only for chapter numbers above 0; chapter 0 and -1 leave it disabled.
        if (battleData.chapter > 0) {
            btnNext.interactable = true;
        } else {
            btnNext.interactable = false;
        }
        
        LeanTween.rotateLocal(objYouLose2, new Vector3(0, 0, -7), .8f).setEase(LeanTweenType.easeOutElastic);
    }

    /// <summary>
    /// Counts up in 25 steps of 0.01 s each, using an integer step size. For example, 1000 gives a
    /// step of 40 and shows 0, 40 … 960, then exactly 1000. A score under 25 gives a step of 0, so
    /// it shows 0 until the final line writes the real value.
    /// </summary>
    IEnumerator JumpNumber(int playerScore) {
        int _jumpNum = 25;
        int playerinternalNum = playerScore / _jumpNum;
        int j = 0;
        while (j < _jumpNum) {
            txtPlayerScore.text = string.Format("{0:n0}", playerinternalNum * j);
            yield return new WaitForSeconds(.01f);
            j++;
        }
        txtPlayerScore.text = string.Format("{0:n0}", playerScore);
    }

    /// <summary>
    /// Chains four scale tweens (1.06, 0.96, 1.02, then 1), each starting when the previous one
    /// ends, for a 0.22 s squash-and-settle.
    /// </summary>
    private void BounceDialog() {
        LeanTween.scale(layoutMainPage.gameObject, new Vector3(1.06f, 1.06f, 1), .04f).setOnComplete(() => {
            LeanTween.scale(layoutMainPage.gameObject, new Vector3(.96f, .96f, 1), .08f).setOnComplete(() => {
                LeanTween.scale(layoutMainPage.gameObject, new Vector3(1.02f, 1.02f, 1), .06f).setOnComplete(() => {
                    LeanTween.scale(layoutMainPage.gameObject, Vector3.one, .04f);
                });
            });
        });
    }

    /// <summary>
    /// The character display is destroyed only when the battle state reports something equipped.
    /// </summary>
    public void DestroyCharacterDisplay() {
        if (!MonoSingleton<DobbleInBattle>.instance.isNoEquiped) {
            characterModel.DestroyPlay();
        }
    }

    /// <summary>
    /// Replaces the Retry label and the energy cost with the centred Retry label, so the retry
    /// shows no energy price.
    /// </summary>
    public void SetTutorialRetry() {
        txtRetry.gameObject.SetActive(false);
        txtEnergy.gameObject.SetActive(false);
        imgEnergy.gameObject.SetActive(false);
        txtRetryMiddle.gameObject.SetActive(true);
    }
}
