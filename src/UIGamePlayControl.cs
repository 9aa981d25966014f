using UnityEngine;
using UnityEngine.UI;

// The battle screen: the panels, the clock, the score board, the goals, the duel panel and where the cards and dobbles stand.
public class UIGamePlayControl : MonoBehaviour
{
    public static UIGamePlayControl Instance { get; private set; }

    public GameObject CardContainer;
    public GameObject commonPanel;
    public GameObject ForeGroundPanel;
    public GameObject storyModePannel;
    public GameObject dobbleSkillContainer;
    public GameObject furyModeBar;
    public Button menuButton;
    public Image imgTopRect;
    public Image bg_screen_ban;
    public UIDobbleCharacterContainer dobbleCharacterContainer;
    public Transform bossCharacterContainer;
    public UIScoreBoard uiScoreBoard;
    public UICountdown uiCountdown;
    public UIRefreshCardButton uiRefreshCardBut;
    public UILoot uiLoot;
    public UIPanelAiPVP uiPanelAiPVP;
    public UIStep uiStep;
    public UIStarRankBar uiStarRankBar;
    public UIPlayerIcon uiPlayerIcon;
    public ParticleSystem psCardLandingDust;
    [SerializeField]
    private GameObject bubble;
    [SerializeField]
    private ParticleSystem skillCastVFX;
    [SerializeField]
    private Text txtSurvivalIncrement;
    [SerializeField]
    private Text txtAiSurvivalIncrement;

    private BattleUiData battleUiData;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Every widget off until the game mode's view turns on its own.
    public void DeactiveGameplayElements()
    {
        uiScoreBoard.gameObject.SetActive(false);
        uiCountdown.gameObject.SetActive(false);
        uiLoot.gameObject.SetActive(false);
        uiPanelAiPVP.gameObject.SetActive(false);
        uiStep.gameObject.SetActive(false);
        uiStarRankBar.gameObject.SetActive(false);
        bubble.SetActive(false);
    }

    public void SetBattleSessionUiData(BattleUiData uiData)
    {
        battleUiData = uiData;
    }

    // The widgets go where the battle's layout puts them.
    public void ConfigUI()
    {
        uiCountdown.transform.localPosition = battleUiData.clock_LocPos;
        uiRefreshCardBut.transform.localPosition = battleUiData.refreshBtn_LocPos;
        menuButton.transform.localPosition = battleUiData.pauseBtn_LocPos;
        uiPanelAiPVP.SetMyCardBgColor(Color.white);
        uiPanelAiPVP.ChangeMyCardBgSize(new Vector3(battleUiData.myCardBg_LocRect.x, battleUiData.myCardBg_LocRect.y, 1f));
        uiPanelAiPVP.ChangeOppoCardBgSize(new Vector3(battleUiData.oppoCardBg_LocRect.x, battleUiData.oppoCardBg_LocRect.y, 1f));
        if (battleUiData.isAiPVPPanelFlip)
        {
            uiPanelAiPVP.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            uiPanelAiPVP.transform.localScale = Vector3.one;
        }
    }

    public void FinishGameUIConfig()
    {
        DeactiveGameplayElements();
        uiRefreshCardBut.DestroyVfx();
    }

    // What the last good tap gave back (seconds or steps), beside the clock.
    public void ShowSurvivalIncrement(float increment)
    {
        txtSurvivalIncrement.text = "+" + Mathf.RoundToInt(increment);
    }

    public void ShowAiSurvivalIncrement(float increment)
    {
        txtAiSurvivalIncrement.text = "+" + Mathf.RoundToInt(increment);
    }

    public void SetAiPVPPanelData(AiPVPPlayerInfo attacker, AiPVPPlayerInfo defender)
    {
        uiPanelAiPVP.SetPlayerNames(attacker.nickName, defender.nickName);
    }

    public void SetAiPVPPanelDataForPVE()
    {
        uiPanelAiPVP.SetPlayerNames(UserProfile.current.userInfo.nickname, LocalizationManager.Get("LOC_AI_OPPONENT"));
    }

    public void ShowBubble()
    {
        bubble.SetActive(true);
    }

    public void HideBubble()
    {
        bubble.SetActive(false);
    }

    public void PlayDobbleSkillCastVFX(DobbleSkill dobbleSkill)
    {
        skillCastVFX.Play(true);
    }
}
