using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//the button of a dobble's or power's skill in the battle: shows its charge and casts it on a tap
public class UIDobbleSkillInBattle : MonoBehaviour
{
    [SerializeField]
    protected Button btnSkill;
    [SerializeField]
    protected Image imgIcon;
    [SerializeField]
    protected Image imgYellowTable;
    [SerializeField]
    protected Image imgFillYellow;
    [SerializeField]
    protected Image imgFillBlue;
    [SerializeField]
    protected GameObject dobblePop;
    [SerializeField]
    protected Text txtSkillReady;
    [SerializeField]
    protected Text txtSkillCount;
    [SerializeField]
    protected Text txtSkillPara;
    [SerializeField]
    protected ParticleSystem vfxSkillFullConstant;
    [SerializeField]
    protected ParticleSystem vfxSkillFullBurst;
    [SerializeField]
    protected AudioSource skillCueAudio;

    [HideInInspector]
    public SpriteSet powerSpriteSet;

    protected DobbleSkill dobbleSkill;
    protected UIDobbleInBattle owner;
    protected UIDobbleSkillStateCtrl stateCtrl;

    public DobbleSkill TheDobbleSkill { get { return dobbleSkill; } }

    public Image ImgFillYellow { get { return imgFillYellow; } }
    public Image ImgFillBlue { get { return imgFillBlue; } }
    public Text TxtSkillCount { get { return txtSkillCount; } }
    public Text TxtSkillPara { get { return txtSkillPara; } }

    public bool IsTimeBonus { get; set; }
    public TimeCountDowner TimeCounter { get; set; }

    public bool IsImgYellowTable { set { imgYellowTable.gameObject.SetActive(value); } }
    public bool IsImgYellowBar { set { imgFillYellow.gameObject.SetActive(value); } }
    public bool IsImgBlueBar { set { imgFillBlue.gameObject.SetActive(value); } }
    public bool IsDobblePop { set { dobblePop.SetActive(value); } }
    public bool IsBtnSkillReady { set { btnSkill.interactable = value; } }
    public bool IsTxtSkillReady
    {
        set
        {
            txtSkillReady.gameObject.SetActive(value);
            txtSkillReady.text = value ? LocalizationManager.Get("LOC_SKILL_READY") : string.Empty;
        }
    }
    public bool IsVfxSkillFullConstant { set { PlayVfx(vfxSkillFullConstant, value); } }
    public bool IsVfxSkillFullBurst { set { PlayVfx(vfxSkillFullBurst, value); } }

    protected virtual bool IsAiSkill { get { return false; } }

    public void InitData(DobbleSkill skill, UIDobbleInBattle owner)
    {
        this.dobbleSkill = skill;
        this.owner = owner;
        skill.UIDobbleSkill = this;

        stateCtrl = ConcreteStateCtrl(skill);
        stateCtrl.Init(skill, this);

        if (powerSpriteSet != null)
            imgIcon.sprite = powerSpriteSet[skill.SkillProperty.icon];

        IsTimeBonus = false;
        TimeCounter = null;
        txtSkillPara.text = string.Empty;
        IsTxtSkillReady = false;
        ShowCooldownBar();

        //a passive skill casts by itself: its paras are set once the battle's game mode has started
        if (skill.CurrSkillType == DobbleSkill.ESkillType.PASSIVE)
            BattleManager.Instance.onGameStarted += SetPassiveBuffParas;
    }

    void OnDestroy()
    {
        if (BattleManager.Instance != null)
            BattleManager.Instance.onGameStarted -= SetPassiveBuffParas;
    }

    private void SetPassiveBuffParas()
    {
        BattleManager.Instance.onGameStarted -= SetPassiveBuffParas;
        DobbleSkillBuffParas paras;
        if (dobbleSkill.SkillProperty.id == (int)UsingSkillId.TIME_EXTEN)
        {
            DobbleGameModeAiPVP aiPVP = BattleManager.Instance.currentGameModeEntity as DobbleGameModeAiPVP;
            TimeCountDowner aiTimer = aiPVP != null ? aiPVP.aiTimeCountDowner : null;
            TimeCountDowner playerTimer = BattleManager.Instance.currentGameModeEntity.timeCountDowner;
            paras = new DobbleSkillBuffParasTimeExten { timeCounter = IsAiSkill ? aiTimer : playerTimer, oppoTimeCounter = IsAiSkill ? playerTimer : aiTimer };
        }
        else
        {
            paras = new DobbleSkillBuffParas();
        }
        paras.isAi = IsAiSkill;
        dobbleSkill.SetBuffParas(paras);
    }

    public void UpdateState()
    {
        stateCtrl.Update();
    }

    public void OnClickSkill()
    {
        if (dobbleSkill == null || dobbleSkill.CurrSkillType != DobbleSkill.ESkillType.ACTIVE || dobbleSkill.CurrSkillState != ESkillState.WAITING)
            return;

        dobbleSkill.SetBuffParas(CreateBuffParas());
        dobbleSkill.OnCastSkill();
    }

    public void DisableButtonClick()
    {
        btnSkill.interactable = false;
    }

    public void ShowCooldownBar()
    {
        IsImgBlueBar = true;
    }

    public void SilenceSkill()
    {
        dobbleSkill.SilenceSkill();
        IsBtnSkillReady = false;
        IsVfxSkillFullConstant = false;
        StopSkillCueAudio();
    }

    public void RelieveSilenceSkill()
    {
        dobbleSkill.RelieveSilenceSkill();
    }

    //the time a power adds, shown on its icon when it is cast
    public void SetParas()
    {
        txtSkillPara.text = "+" + dobbleSkill.SkillProperty.powerParameters[0] + "s";
    }

    public void ShowBonusCountDown(TimeCountDowner timeCounter)
    {
        TimeCounter = timeCounter;
        IsTimeBonus = true;
    }

    public void PlaySkillCueAudio()
    {
        if (!skillCueAudio.isPlaying)
            skillCueAudio.Play();
    }

    public void StopSkillCueAudio()
    {
        skillCueAudio.Stop();
    }

    private void PlayVfx(ParticleSystem vfx, bool isPlay)
    {
        if (!isPlay)
            vfx.Stop(true);
        else if (!vfx.isPlaying)
            vfx.Play(true);
    }

    private UIDobbleSkillStateCtrl ConcreteStateCtrl(DobbleSkill skill)
    {
        if (skill.CurrSkillType == DobbleSkill.ESkillType.PASSIVE)
            return new UIDobbleSkillStateCtrlPassive();

        switch (skill.SkillCastType)
        {
            case ESkillCastType.ENERGY_CHARGE:
                return new UIDobbleSkillStateCtrlActEnergy();
            case ESkillCastType.ONE_TIME_USE_ONCE:
                return new UIDobbleSkillStateCtrlActOneTimeUseOnce();
            case ESkillCastType.MANY_TIME_USE_ONCE:
                return new UIDobbleSkillStateCtrlActManyTimeUseOnce();
            default:
                return new UIDobbleSkillStateCtrlActNormal();
        }
    }

    //what an active skill and its buff act on, seen from the side (player or AI) that owns the skill
    private DobbleSkillBuffParas CreateBuffParas()
    {
        bool isAi = IsAiSkill;
        BattleManager battleManager = BattleManager.Instance;
        CardController cardController = battleManager.cardController;
        DobbleInBattle dobbleInBattle = MonoSingleton<DobbleInBattle>.instance;
        CardControllerAiPVP cardControllerAiPVP = cardController as CardControllerAiPVP;
        Card myCard = isAi ? cardControllerAiPVP.cardOpponent.GetComponent<Card>() : cardController.cardList[0].GetComponent<Card>();
        Card oppoCard = isAi ? cardController.cardList[0].GetComponent<Card>() : (cardControllerAiPVP != null ? cardControllerAiPVP.cardOpponent.GetComponent<Card>() : null);
        Card bottomCard = cardController.cardList[1].GetComponent<Card>();
        List<Symbol> matchedList = isAi ? ((NormalCardAiPVP_2)bottomCard).aiSymbolMatchedList : bottomCard.symbolMatchedList;

        DobbleSkillBuffParas paras;
        switch ((UsingSkillId)dobbleSkill.SkillProperty.id)
        {
            case UsingSkillId.ADD_COMBO:
                paras = new DobbleSkillBuffParasAddCombo { card = (NormalCard)myCard, matchedList = matchedList };
                break;
            case UsingSkillId.EATER:
                paras = new DobbleSkillBuffParasEater { card = (NormalCard)myCard, matchedList = matchedList };
                break;
            case UsingSkillId.ACTIVE_HELPER:
                paras = new DobbleSkillBuffParasActiveHelper { matchedList = matchedList };
                break;
            case UsingSkillId.FROZEN_TIME:
                paras = new DobbleSkillBuffParasFrozenTime
                {
                    oppoCard = (NormalCard)oppoCard,
                    iceControl = isAi ? dobbleInBattle.oppoFrozenTimeCardIce : dobbleInBattle.playerFrozenTimeCardIce,
                    iceBigControl = isAi ? dobbleInBattle.oppo_dobbleSkillTimeSlowerBigIceCtrl : dobbleInBattle.player_dobbleSkillTimeSlowerBigIceCtrl,
                    size_factor = isAi ? 1f : 0.45f
                };
                break;
            case UsingSkillId.COLOR_MATCH:
                paras = new DobbleSkillBuffParasColorMatch { furyBar = GenerateFuryBar(isAi) };
                break;
            case UsingSkillId.FURY_PROFESSOR:
                paras = new DobbleSkillBuffParasFuryProfessor { furyBar = GenerateFuryBar(isAi) };
                break;
            case UsingSkillId.LINK:
                paras = new DobbleSkillBuffParasLink { LinkSymbolList = new List<GameObject>() };
                break;
            case UsingSkillId.MIRROR:
                paras = new DobbleSkillBuffParasMirror
                {
                    copiedSymbols = oppoCard != null ? new List<GameObject>(oppoCard.symbolList) : new List<GameObject>(),
                    originSymbols = new List<GameObject>(myCard.symbolList),
                    matchedList = matchedList,
                    bottomCard = bottomCard
                };
                break;
            case UsingSkillId.RECOVER:
                paras = new DobbleSkillBuffParasRecover
                {
                    blackHole = isAi ? dobbleInBattle.blackHole1 : dobbleInBattle.blackHole,
                    recoverSymbols = new List<Symbol>(),
                    maxRecoverNum = dobbleSkill.SkillProperty.castNumber,
                    bottomCard = bottomCard,
                    TopSymbolSortingLayer = "AfterUpperSymbol",
                    BottomSymbolSortingLayer = "AfterSymbol"
                };
                break;
            case UsingSkillId.TRICK_MASTER:
            case UsingSkillId.TRICK_PUNCHER:
                TrickManagerPVP myTrick = isAi ? battleManager.trickManagerPVPOpponent : battleManager.trickManagerPVP;
                TrickManagerPVP oppoTrick = isAi ? battleManager.trickManagerPVP : battleManager.trickManagerPVPOpponent;
                //both sides' trick managers come with the first dobble that plays tricks; a side's runs (has its collector) only if its own dobble does
                paras = new DobbleSkillBuffParasTrickMaster
                {
                    myTrick = myTrick != null && myTrick._dobbleTrickCollector != null ? myTrick : null,
                    oppoTrick = oppoTrick != null && oppoTrick._dobbleTrickCollector != null ? oppoTrick : null
                };
                break;
            default:
                paras = new DobbleSkillBuffParas();
                break;
        }

        paras.isAi = isAi;
        paras.symbolListA = isAi ? myCard.symbolList : cardController.symbolListA;
        paras.symbolListB = cardController.symbolListB;
        paras.dobbleChracterPosition = DobbleCharacterPosition(isAi);
        return paras;
    }

    private UIFuryBar GenerateFuryBar(bool isAi)
    {
        GameObject bar = isAi ? owner.AiGenerateFuryProfessorBar() : owner.GenerateFuryProfessorBar();
        return bar.GetComponent<UIFuryBar>();
    }

    private Vector3 DobbleCharacterPosition(bool isAi)
    {
        List<GameObject> characters = isAi ? owner.dobbleCharacterOppoList : owner.dobbleCharacterList;
        return characters.Count > 0 ? characters[0].transform.position : transform.position;
    }
}
