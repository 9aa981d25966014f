/*
 * Builds, drives and tears down the battle screen's character puppets, skill icons, boss figures,
 * pots, gamble overlay, fury bars and water overlay. StartDobbleInBattle, and in AI PVP also
 * StartOpponentDobbleInBattle, first read icon slot positions from BattleManager's battle UI data
 * and then instantiate prefabs under root nodes and containers. Every spawned object is recorded
 * in a list, and ClearDobbleAndSkill, which also runs from OnDisable, destroys those objects and
 * empties the lists so a later start begins fresh. Skill control methods forward to the recorded
 * skill controllers, some only to the first one. Gamble and water effects chain LeanTween tweens
 * and coroutines through shared wait-time and flag fields, and the water overlay also switches the
 * global input state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class UIDobbleInBattle : MonoBehaviour
{
    [SerializeField]
    private Vector3 pve_skill_container_local_position;

    [SerializeField]
    private Vector3 ai_pvp_skill_container_local_position;

    [SerializeField]
    private DobbleInBattle dobbleInBattle;
    [SerializeField]
    private GameObject dobbleSkillPrefab;
    [SerializeField]
    private GameObject bossSkillPrefab;

    [SerializeField]
    private GameObject aiDobbleSkill;

    [SerializeField]
    public GameObject bossSkillContainer;

    [SerializeField]
    public GameObject dobbleSkillContainer;

    [SerializeField]
    public UIDobbleCharacterInBattle uiDobbleCharacter; 

    [SerializeField]
    public UIAiDobbleCharacterInBattle uiAiDobbleCharacter;

    [SerializeField]
    private GameObject rootNodeCharacter;

    [SerializeField]
    private GameObject rootNodeBoss;

    public ParticleSystem singgleSkillFullyChargedVFX;

    [SerializeField]
    private GameObject waterScreen;
    [SerializeField]
    private GameObject playerPot;
    [SerializeField]
    private GameObject aiPot;

    /// <summary>
    /// World-space position, not the local position that StartDobbleInBattle assigns to the pot.
    /// </summary>
    public Vector3 PlayerPotPos
    {
        get
        {
            return playerPot.transform.position;
        }
    }

    public Vector3 AiPotPos
    {
        get
        {
            return aiPot.transform.position;
        }
    }

    [SerializeField]
    private Text gambleText;
    [SerializeField]
    private Image gambleBlackMask;

    /// <summary>
    /// Set by SetGambleText and read later by the mask, text and coin coroutines, so a new
    /// SetGambleText call changes the timing of any of those still waiting to read it.
    /// </summary>
    private float gambleWaitTime;
    /// <summary>
    /// Chooses whether the multiplier text is shown and whether a coin fades at once or only after
    /// gambleWaitTime.
    /// </summary>
    private bool isAddition = false;

    [SerializeField]
    private GameObject furyBarPrefab;
    private SpriteSet _PowerSpriteSet;
    /// <summary>
    /// Key used in Awake to fetch the sprite set that passive skill icons receive before InitData.
    /// </summary>
    private readonly string POWER_SPRITE_SET = "PowerIcon";
    /// <summary>
    /// Created lazily by GenerateFuryProfessorBar and destroyed in ClearDobbleAndSkill, after which
    /// the next call builds a new one.
    /// </summary>
    private GameObject furyProfessorBar;
    private GameObject aiFuryProfessorBar;

    /// <summary>
    /// Runs before either start method, so passive icons created later already have the sprite set
    /// available.
    /// </summary>
    private void Awake()
    {
        _PowerSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(POWER_SPRITE_SET);
    }

    /// <summary>
    /// Each start call appends two slot positions, and ClearDobbleAndSkill empties the lists;
    /// without that clear, a second battle would append behind the old entries and the icons would
    /// reuse the old slots.
    /// </summary>
    List<Vector3> passiveSkillPosList = new List<Vector3>(2);
    List<Vector3> passiveSkillPosOpponentList = new List<Vector3>(2);
    public delegate void OnFall();
    /// <summary>
    /// Invoked by MoveWaterScreen after its delay and before the water drops.
    /// </summary>
    public OnFall OnWaterFall;
    public List<GameObject> dobbleCharacterList = new List<GameObject>(3);
    /// <summary>
    /// Kept in creation order; the disable and silence methods act only on index 0, which is the
    /// first active or passive skill of the first character.
    /// </summary>
    public List<UIDobbleSkillInBattle> dobbleSkillCtrlList = new List<UIDobbleSkillInBattle>(5);
    List<GameObject> bossSkillGOList = new List<GameObject>();

    //AI Skill
    public List<GameObject> dobbleCharacterOppoList = new List<GameObject>(2);
    public List<UIAiDobbleSkillInBattle> dobbleSkillOppoCtrlList = new List<UIAiDobbleSkillInBattle>(4);

    //Water Reveal Container
    private Vector3 wtrPosLow = new Vector3(0, -1250, 0);
    private Vector3 wtrPosHigh = new Vector3(0, 500, 0);
    /// <summary>
    /// Becomes true only when the rise tween completes, so a hide request during the rise is
    /// ignored.
    /// </summary>
    private bool isWaterRevealed = false;
    /// <summary>
    /// Records which side raised the water, so only a hide request from the same side lowers it.
    /// </summary>
    private bool isWaterScreenAi = false;

    //Pot position
    private Vector3 potPosPVE = new Vector3(-287, -148, 0);
    private Vector3 potPosPVP = new Vector3(-296, -473, 0);

    /// <summary>
    /// Disabling the component destroys all spawned objects, so nothing carries over into the next
    /// battle.
    /// </summary>
    void OnDisable()
    {
        ClearDobbleAndSkill();
    }

    /// <summary>
    /// The slot positions must be parsed before generation, because passive icons index into them
    /// and an empty list spawns no passive icons. Init runs after generation, so the puppet's
    /// animator has already been handed to uiDobbleCharacter.
    /// </summary>
    public void StartDobbleInBattle()
    {
        ParsePassiveIconPosData();
        GenerateDobbleAndSkill();

        uiDobbleCharacter.Init();

        ShowAiPot(false);
        ShowPlayerPot(false);
        // Any mode other than PVE takes the PVP pot position.
        playerPot.transform.localPosition = BattleManager.Instance.gameMode == EGameMode.PVE ? potPosPVE : potPosPVP;

        InitWaterScreen();
    }

    /// <summary>
    /// Positions are parsed and Init runs in every mode, but GenerateOpponentDobbleAndSkill spawns
    /// nothing outside AI_PVP.
    /// </summary>
    public void StartOpponentDobbleInBattle()
    {
        ParseOppoPassiveIconPosData();
        GenerateOpponentDobbleAndSkill();

        uiAiDobbleCharacter.Init();
    }

    void ParsePassiveIconPosData()
    {
        passiveSkillPosList.Add(BattleManager.Instance.battleData.battleUiData.myPassiveSkil_1_LocPos);
        passiveSkillPosList.Add(BattleManager.Instance.battleData.battleUiData.myPassiveSkil_2_LocPos);
    }

    public void ShowPlayerPot(bool isShow)
    {
        playerPot.SetActive(isShow);
    }

    public void ShowAiPot(bool isShow)
    {
        aiPot.SetActive(isShow);
    }

    void ParseOppoPassiveIconPosData()
    {
        passiveSkillPosOpponentList.Add(BattleManager.Instance.battleData.battleUiData.oppoPassiveSkil_1_LocPos);
        passiveSkillPosOpponentList.Add(BattleManager.Instance.battleData.battleUiData.oppoPassiveSkil_2_LocPos);
    }

    /// <summary>
    /// Each key in bossActivatedList adds one icon and two boss figures to bossSkillGOList. With
    /// two keys, six objects are created, and the boss animator references keep those from the last
    /// key.
    /// </summary>
    void GenerateDobbleAndSkill()
    {
        //boss skill
        foreach (string bossKeyName in dobbleInBattle.bossActivatedList)
        {
            bossSkillContainer.SetActive(true);

            //Boss Skill Icon
            GameObject bossSkillGO = Instantiate(bossSkillPrefab);
            bossSkillGO.transform.SetParent(bossSkillContainer.transform);
            bossSkillGO.transform.localPosition = Vector3.zero;
            bossSkillGO.transform.localScale = Vector3.one;
            bossSkillGOList.Add(bossSkillGO);

            // The loaded prefab is a template, and only the instantiated copy is tracked and later
            // destroyed.
            GameObject singgleBread = Resources.Load("SINGGLE") as GameObject;
            GameObject tmpSinggle = Instantiate(singgleBread);
            tmpSinggle.transform.SetParent(rootNodeBoss.transform);
            tmpSinggle.transform.localPosition = Vector3.zero;
            bossSkillGOList.Add(tmpSinggle);

            UIBossAnimatorCtrl uiBossAnimator = tmpSinggle.GetComponent<UIBossAnimatorCtrl>();
            BattleManager.Instance.trickManager.uiBossInBattle.SinggleAnimator = uiBossAnimator;

            GameObject darkSinggleBread = Resources.Load("Dark_SINGGLE") as GameObject;
            GameObject tmpDarkSinggle = Instantiate(darkSinggleBread);
            tmpDarkSinggle.transform.SetParent(rootNodeBoss.transform);
            // Placed 0.56 units above the normal figure and left inactive until other code enables
            // it.
            tmpDarkSinggle.transform.localPosition = new Vector3(0, 0.56f, 0);
            bossSkillGOList.Add(tmpDarkSinggle);

            UIBossAnimatorCtrl uiDarkBossAnimator = tmpDarkSinggle.GetComponent<UIBossAnimatorCtrl>();
            BattleManager.Instance.trickManager.uiBossInBattle.DarkSinggleAnimator = uiDarkBossAnimator;

            tmpDarkSinggle.gameObject.SetActive(false);

        }

        //Character
        foreach (DobbleCharacter dobbleCharacter in dobbleInBattle.dobbleInBattleList)
        {
            // The puppet prefab is looked up by the character's uniSklt key; if it is missing, no
            // puppet is spawned, but the skill icons below are still built.
            UnityEngine.Object prefab = MonoSingleton<ResourceManager>.instance.GetAsset<UnityEngine.Object>(dobbleCharacter.property.uniSklt);

            if (prefab != null)
            {
                GameObject bread = Instantiate(prefab) as GameObject;
                bread.transform.SetParent(rootNodeCharacter.transform);
                bread.transform.localPosition = Vector3.zero;
                // Resets x and y scale to 1 and keeps only the sign of z, e.g. a prefab z scale of
                // -3 becomes (1, 1, -1).
                bread.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(bread.transform.localScale.z));
                bread.GetComponentInChildren<Puppet2D_GlobalControl>().flip = BattleManager.Instance.battleData.battleUiData.isMyDobbleFlip;
                dobbleCharacterList.Add(bread);

                var animCtrl = bread.GetComponentInChildren<UIDobbleAnimatorCtrl>();
                // With several characters, the last puppet that has an animator is the one
                // uiDobbleCharacter drives.
                if (animCtrl != null)
                {
                    uiDobbleCharacter.animatorCtrl = animCtrl;
                }
            }

            //Skill
            int passiveCount = 0;
            foreach (DobbleSkill dobbleSkill in dobbleCharacter.equipedSkill)
            {
                if (dobbleSkill.CurrSkillType == DobbleSkill.ESkillType.ACTIVE)
                {
                    // Every active icon gets the same anchored position, so several active skills
                    // stack on one spot.
                    GameObject skillGO = Instantiate(dobbleSkillPrefab);
                    skillGO.transform.SetParent(dobbleSkillContainer.transform);
                    skillGO.GetComponent<RectTransform>().anchoredPosition = BattleManager.Instance.battleData.battleUiData.myActiveSkill_LocPos;
                    skillGO.transform.localScale = Vector3.one;
                    skillGO.name = dobbleSkill.SkillProperty.name;
                    UIDobbleSkillInBattle uiDobbleSkill = skillGO.GetComponent<UIDobbleSkillInBattle>();
                    uiDobbleSkill.InitData(dobbleSkill, this);
                    dobbleSkillCtrlList.Add(uiDobbleSkill);
                }

                // Passives are placed only while slots remain: with two positions and three
                // passives, the first two go to slots 0 and 1 and the third gets no icon.
                if (dobbleSkill.CurrSkillType == DobbleSkill.ESkillType.PASSIVE && passiveCount < passiveSkillPosList.Count)
                {
                    GameObject skillGO = Instantiate(dobbleSkillPrefab);
                    skillGO.transform.SetParent(dobbleSkillContainer.transform);
                    skillGO.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                    skillGO.GetComponent<RectTransform>().anchoredPosition = passiveSkillPosList[passiveCount];
                    skillGO.transform.localScale = Vector3.one;
                    skillGO.name = dobbleSkill.SkillProperty.name;
                    UIDobbleSkillInBattle uiDobbleSkill = skillGO.GetComponent<UIDobbleSkillInBattle>();
                    uiDobbleSkill.powerSpriteSet = _PowerSpriteSet;
                    uiDobbleSkill.InitData(dobbleSkill, this);
                    dobbleSkillCtrlList.Add(uiDobbleSkill);
                    passiveCount++;
                }
            }
        }
    }

    void GenerateOpponentDobbleAndSkill()
    {
        // The mode is read from currentGameModeEntity here, while StartDobbleInBattle reads
        // BattleManager's gameMode.
        if (BattleManager.Instance.currentGameModeEntity.currentGameMode != EGameMode.AI_PVP) return;

        // Opponent icons are parented to the boss container, so it has to be shown even without a
        // boss.
        bossSkillContainer.SetActive(true);

        //Character
        for (int i = 0; i < dobbleInBattle.oppoDobbleInBattleList.Count; i++)
        {
            UnityEngine.Object prefab = MonoSingleton<ResourceManager>.instance.GetAsset<UnityEngine.Object>(dobbleInBattle.oppoDobbleInBattleList[i].property.uniSklt);

            if (prefab != null)
            {
                GameObject bread = Instantiate(prefab) as GameObject;
                // Opponent puppets share the boss root node rather than the character root.
                bread.transform.SetParent(rootNodeBoss.transform);
                bread.transform.localPosition = Vector3.zero;
                bread.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(bread.transform.localScale.z));
                bread.GetComponentInChildren<Puppet2D_GlobalControl>().flip = BattleManager.Instance.battleData.battleUiData.isOppoDobbleFlip;
                dobbleCharacterOppoList.Add(bread);

                var animCtrl = bread.GetComponentInChildren<UIDobbleAnimatorCtrl>();
                if (animCtrl != null)
                {
                    uiAiDobbleCharacter.animatorCtrl = animCtrl;
                }
            }

            //Skill
            int passiveCount = 0;
            for (int j = 0; j < dobbleInBattle.oppoDobbleInBattleList[i].equipedSkill.Count; j++)
            {
                if (dobbleInBattle.oppoDobbleInBattleList[i].equipedSkill[j].CurrSkillType == DobbleSkill.ESkillType.ACTIVE)
                {
                    GameObject skillGO = Instantiate(aiDobbleSkill);
                    skillGO.transform.SetParent(bossSkillContainer.transform);
                    skillGO.GetComponent<RectTransform>().anchoredPosition = BattleManager.Instance.battleData.battleUiData.oppoActiveSkill_LocPos;
                    skillGO.transform.localScale = Vector3.one;
                    skillGO.name = dobbleInBattle.oppoDobbleInBattleList[i].equipedSkill[j].SkillProperty.name;

                    UIAiDobbleSkillInBattle uiDobbleSkill = skillGO.GetComponent<UIAiDobbleSkillInBattle>();
                    uiDobbleSkill.InitData(dobbleInBattle.oppoDobbleInBattleList[i].equipedSkill[j], this);

                    dobbleSkillOppoCtrlList.Add(uiDobbleSkill);
                }
                if (dobbleInBattle.oppoDobbleInBattleList[i].equipedSkill[j].CurrSkillType == DobbleSkill.ESkillType.PASSIVE && passiveCount < passiveSkillPosOpponentList.Count)
                {
                    GameObject skillGO = Instantiate(aiDobbleSkill);
                    skillGO.transform.SetParent(bossSkillContainer.transform);
                    skillGO.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                    skillGO.GetComponent<RectTransform>().anchoredPosition = passiveSkillPosOpponentList[passiveCount];
                    skillGO.transform.localScale = Vector3.one;
                    skillGO.name = dobbleInBattle.oppoDobbleInBattleList[i].equipedSkill[j].SkillProperty.name;
                    UIAiDobbleSkillInBattle uiDobbleSkill = skillGO.GetComponent<UIAiDobbleSkillInBattle>();
                    uiDobbleSkill.powerSpriteSet = _PowerSpriteSet;
                    uiDobbleSkill.InitData(dobbleInBattle.oppoDobbleInBattleList[i].equipedSkill[j], this);

                    dobbleSkillOppoCtrlList.Add(uiDobbleSkill);
                    passiveCount++;
                }
            }
        }

    }

    /// <summary>
    /// Refreshes each player icon once per call, so the caller sets how often the icons update.
    /// </summary>
    public void UpdateUIDobbleInBattle()
    {
        for (int i = 0; i < dobbleSkillCtrlList.Count; i++)
        {
            dobbleSkillCtrlList[i].UpdateState();
        }
    }

    public void UpdateUIOppoDobbleInBattle()
    {
        for (int i = 0; i < dobbleSkillOppoCtrlList.Count; i++)
        {
            dobbleSkillOppoCtrlList[i].UpdateState();
        }
    }

    /// <summary>
    /// Destroys every tracked object and empties each list, so the start methods can safely run
    /// again. The water flags are reset by InitWaterScreen at the next start, not here.
    /// </summary>
    public void ClearDobbleAndSkill()
    {
        int i = 0;

        for (i = 0; i < bossSkillGOList.Count; i++)
        {
            Destroy(bossSkillGOList[i]);
        }   
        bossSkillGOList.Clear();

        for (i = 0; i < dobbleCharacterList.Count; i++)
        {
            Destroy(dobbleCharacterList[i]);
        }
        dobbleCharacterList.Clear();

        for (i = 0; i < dobbleSkillCtrlList.Count; i++)
        {
            Destroy(dobbleSkillCtrlList[i].gameObject);
        }
        dobbleSkillCtrlList.Clear();

        for (i =0; i < dobbleCharacterOppoList.Count; i++)
        {
            Destroy(dobbleCharacterOppoList[i]);
        }
        dobbleCharacterOppoList.Clear();

        for (i = 0; i < dobbleSkillOppoCtrlList.Count; i++)
        {
            Destroy(dobbleSkillOppoCtrlList[i].gameObject);
        }
        dobbleSkillOppoCtrlList.Clear();

        MonoBehaviour.Destroy(furyProfessorBar);
        MonoBehaviour.Destroy(aiFuryProfessorBar);

        passiveSkillPosList.Clear();
        passiveSkillPosOpponentList.Clear();

        uiDobbleCharacter.ClearCharacter();
        uiAiDobbleCharacter.ClearCharacter();

        // Stops pending gamble and water coroutines on this component; tweens already handed to
        // LeanTween are not covered by this call.
        StopAllCoroutines();

        playerPot.SetActive(false);
        aiPot.SetActive(false);

        UIGamePlayControl.Instance.HideBubble();
        waterScreen.SetActive(false);
    }

    #region Control dobble skill
    /// <summary>
    /// Acts only on the first player skill controller.
    /// </summary>
    public void DisableActiveSkill()
    {
        if (dobbleSkillCtrlList.Count > 0)
        {
            dobbleSkillCtrlList[0].DisableButtonClick();
        }
    }

    public void ShowCooldownBar()
    {
        for (int i = 0; i < dobbleSkillCtrlList.Count; i++)
        {
            dobbleSkillCtrlList[i].ShowCooldownBar();
        }

        for (int j = 0; j < dobbleSkillOppoCtrlList.Count; j++)
        {
            dobbleSkillOppoCtrlList[j].ShowCooldownBar();
        }
    }

    public void AiUpdateChargeBar(float time)
    {
        for (int i = 0; i < dobbleSkillOppoCtrlList.Count; i++)
        {
            dobbleSkillOppoCtrlList[i].updateUiAiDobbleSkill(time);
        }
    }

    public void AiHideChargeBar()
    {
        for (int i = 0; i < dobbleSkillOppoCtrlList.Count; i++)
        {
            dobbleSkillOppoCtrlList[i].AiHideCooldownBar();
        }
    }

    public void AiResetChargeBar()
    {
        for (int i = 0; i < dobbleSkillOppoCtrlList.Count; i++)
        {
            dobbleSkillOppoCtrlList[i].AiResetChargeBar();
        }
    }

    /// <summary>
    /// True whenever at least one player skill icon exists, whether active or passive.
    /// </summary>
    public bool CanSilenceSkill()
    {
        if (dobbleSkillCtrlList.Count > 0)
        {
            return true;
        } else
        {
            return false;
        }
    }

    public void SilenceSkill()
    {
        if (dobbleSkillCtrlList.Count > 0)
        {
            dobbleSkillCtrlList[0].SilenceSkill();
        }
    }

    public void RelieveSilenceSkill()
    {
        if (dobbleSkillCtrlList.Count > 0)
        {
            dobbleSkillCtrlList[0].RelieveSilenceSkill();
        }
    }

    public void SilenceOppoSkill()
    {
        if (dobbleSkillOppoCtrlList.Count > 0)
        {
            dobbleSkillOppoCtrlList[0].SilenceSkill();
        }
    }

    public void RelieveOppoSilenceSkill()
    {
        if (dobbleSkillOppoCtrlList.Count > 0)
        {
            dobbleSkillOppoCtrlList[0].RelieveSilenceSkill();
        }
    }

    #endregion

    #region Control Gamble Content
    /// <summary>
    /// For example, factor "2" with isAdd true gives the text "X2!!", which fades in gambleWaitTime
    /// - 0.5 seconds later. With isAdd false, only the black mask plays and the text is cleared.
    /// </summary>
    public void SetGambleText(string factor, float time, bool isAdd)
    {
        gambleWaitTime = time;
        isAddition = isAdd;
        StartCoroutine(DelayShowGambleMask());

        if (isAddition)
        {
            gambleText.text = "X" + factor + "!!";
            StartCoroutine(DelayShowGambleText());
        }
        else
        {
            gambleText.text = null;
        }
    }

    /// <summary>
    /// Resetting alpha to 0 makes the next DelayShowGambleText fade in from transparent.
    /// </summary>
    public void DeleteGambleText()
    {
        gambleText.text = null;
        gambleText.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// With gambleWaitTime 2, the text appears at 1.5 s at double scale and shrinks to normal over
    /// 0.5 s, finishing at 2 s, just as the mask starts fading out.
    /// </summary>
    private IEnumerator DelayShowGambleText()
    {
        yield return new WaitForSeconds(gambleWaitTime - 0.5f);

        RectTransform tempRT = gambleText.GetComponent<RectTransform>();
        if (tempRT != null)
        {
            tempRT.localScale = new Vector3(2, 2, 2);
        }

        LeanTween.alphaCanvas(gambleText.GetComponent<CanvasGroup>(), 1, 0.3f);
        LeanTween.scale(gambleText.gameObject, Vector3.one, 0.5f);
    }

    /// <summary>
    /// Sequence: enable, wait one frame, fade in over 0.5 s, hold for gambleWaitTime, fade out over
    /// 0.5 s, then deactivate after 0.6 s so the fade has finished first. With a time of 2, that is
    /// about 2.6 s plus a frame.
    /// </summary>
    private IEnumerator DelayShowGambleMask()
    {
        gambleBlackMask.gameObject.SetActive(true);

        yield return null;

        LeanTween.alphaCanvas(gambleBlackMask.GetComponent<CanvasGroup>(), 1, 0.5f);

        yield return new WaitForSeconds(gambleWaitTime);
        LeanTween.alphaCanvas(gambleBlackMask.GetComponent<CanvasGroup>(), 0, 0.5f);

        yield return new WaitForSeconds(0.6f);
        gambleBlackMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// In addition mode the coin fades and grows at once; otherwise the same effect waits
    /// gambleWaitTime, the length of the mask's hold.
    /// </summary>
    public void DesappearCoin(Transform coin)
    {
        if (!isAddition)
        {
            StartCoroutine(DelayDisappearCoin(coin));
        }
        else
        {
            LeanTween.alpha(coin.gameObject, 0, 0.3f);
            LeanTween.scale(coin.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.4f);
        }
    }

    IEnumerator DelayDisappearCoin(Transform coin)
    {
        yield return new WaitForSeconds(gambleWaitTime);

        LeanTween.alpha(coin.gameObject, 0, 0.3f);
        LeanTween.scale(coin.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.4f);
    }

    /// <summary>
    /// The reverse of the show effect: fades to 0 and grows to double scale over 0.3 s.
    /// </summary>
    public void DisappearGambleText()
    {
        LeanTween.alphaCanvas(gambleText.GetComponent<CanvasGroup>(), 0, 0.3f);
        LeanTween.scale(gambleText.gameObject, new Vector3(2f, 2f, 2f), 0.3f);
    }
    #endregion

    /// <summary>
    /// Returns the same bar until ClearDobbleAndSkill destroys it, after which the destroyed
    /// reference tests as null and a new bar is built. It is placed at the world position of the
    /// first card and parented to this object's parent.
    /// </summary>
    public GameObject GenerateFuryProfessorBar()
    {
        if (furyProfessorBar == null)
        {
            furyProfessorBar = Instantiate(furyBarPrefab);
            furyProfessorBar.transform.parent = transform.parent;
            furyProfessorBar.transform.position = BattleManager.Instance.cardController.cardList[0].transform.position;
        }

        return furyProfessorBar;
    }

    /// <summary>
    /// Reads the opponent card position through the controller cast to CardControllerAiPVP_2.
    /// </summary>
    public GameObject AiGenerateFuryProfessorBar()
    {
        if (aiFuryProfessorBar == null)
        {
            aiFuryProfessorBar = Instantiate(furyBarPrefab);
            aiFuryProfessorBar.transform.parent = transform.parent;
            aiFuryProfessorBar.transform.position = (BattleManager.Instance.cardController as CardControllerAiPVP_2).cardOpponent.transform.position;
        }

        return aiFuryProfessorBar;
    }

    #region Water Screen Control
    /// <summary>
    /// Puts the water at its low position, hidden and not revealed, ready for RevealWaterScreen.
    /// </summary>
    void InitWaterScreen()
    {
        waterScreen.transform.localPosition = wtrPosLow;
        waterScreen.SetActive(false);
        isWaterRevealed = false;
    }

    /// <summary>
    /// True from the start of the rise until the rise tween completes.
    /// </summary>
    public bool isWaterRising = false;

    /// <summary>
    /// Ignored while the overlay is active, whether rising, shown or falling. Input is disabled
    /// before the 1 s rise starts.
    /// </summary>
    public void RevealWaterScreen(bool isAi)
    {
        if (waterScreen.activeSelf == true) return;

        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

        isWaterScreenAi = isAi;

        UIGamePlayControl.Instance.ShowBubble();
        waterScreen.SetActive(true);

        isWaterRising = true;

        LeanTween.moveLocal(waterScreen, wtrPosHigh, 1).setOnComplete(() =>
        {
            isWaterRevealed = true;
            isWaterRising = false;
        });
    }

    /// <summary>
    /// A request is ignored if it comes from the other side, or if the rise has not yet completed.
    /// </summary>
    public void HideWaterScreen(bool isAi)
    {
        if (isAi != isWaterScreenAi) return;

        if (isWaterRevealed)
        {
            StartCoroutine(MoveWaterScreen(isAi));
        }
    }

    /// <summary>
    /// Input is disabled for the whole drop and re-enabled only in the tween's completion callback.
    /// </summary>
    IEnumerator MoveWaterScreen(bool isAi)
    {
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

        // The delay before the water falls is 0.65 s after a player request and 0.83 s after an AI
        // request.
        float time = 0.65f;
        if (isAi == true) time = 0.83f;

        yield return new WaitForSeconds(time);
        
        if (OnWaterFall != null)
        {
            OnWaterFall();
        }

        LeanTween.moveLocal(waterScreen, wtrPosLow, 0.5f).setOnComplete(()=> {
            waterScreen.SetActive(false);
            UIGamePlayControl.Instance.HideBubble();
            isWaterRevealed = false;
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
        });
    }
    #endregion
}
