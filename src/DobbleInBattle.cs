/*
 * Holds the battle-side dobble characters and skills for the player and an opponent, and moves
 * them through a small state machine. InitDobbleInBattle asks dobbleDataManager for fresh data. A
 * coroutine then waits until that data is ready, copies the activated characters, skills and
 * equipped sets into lists, and sets IsDataReady. SetDobbleInBattleWithChoice turns the equipped
 * sets into DobbleCharacter objects with concrete skills and buffs, then empties the lookup lists
 * again. One of the opponent setup methods builds the opponent side, and every buff created on
 * either side is recorded so ClearAllList can destroy it. While the state is RUNING,
 * UpdateDobbleInBattle ticks player skills and UI, then opponent skills and UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DobbleInBattle : MonoSingleton<DobbleInBattle> {
    /// <summary>
    /// Gates UpdateDobbleInBattle, which only ticks skills in RUNING. Init and retry set INITING,
    /// start and restart set RUNING, pause and stop set PAUSING, and destroy sets DESTROYED.
    /// </summary>
    public EDobbleInBattleState dobbleInBattleState { get; set; }

    /// <summary>
    /// Becomes true once the player's activated and skill lists are loaded from dobbleDataManager.
    /// ParseDobbleData skips reloading while it is true, and SetDobbleInBattleWithChoice and
    /// ClearAllList reset it to false.
    /// </summary>
    private bool isDataReady = false;
    /// <summary>
    /// Gets at most one entry, added by SetBossInBattle; the capacities given to these lists only
    /// preallocate and do not limit their size.
    /// </summary>
    [HideInInspector]
    public List<string> bossActivatedList = new List<string>(3);
    /// <summary>
    /// RefreshDobblePowerList replaces these three list objects outright with what the data manager
    /// returns. Every builder empties the first two again after use, so the Find methods only
    /// return results between loading and building.
    /// </summary>
    public List<DobbleCharacterSet> dobbleActivatedList = new List<DobbleCharacterSet>(12);
    public List<DobbleSkillSet> dobbleSkillList = new List<DobbleSkillSet>(22);
    public List<DobbleInBattleSet> dobbleInBattleEquiped = new List<DobbleInBattleSet>(3);

    /// <summary>
    /// Player-side characters, built by SetDobbleInBattleWithChoice or GenerateBlankDobble; several
    /// methods only look at index 0 and its first equipped skill.
    /// </summary>
    public List<DobbleCharacter> dobbleInBattleList = new List<DobbleCharacter>(2);
    /// <summary>
    /// Rival name lists, filled only by SetDuelDobbleInBattle and cleared by the three opponent
    /// builders and by ClearAllList.
    /// </summary>
    public List<string> rivalDobblesInBattle = new List<string>(2);
    public List<string> rivalPowersInBattle = new List<string>(5);

    /// <summary>
    /// Every buff created for either side is added here so ClearAllList can pass each one to
    /// Unity's Destroy.
    /// </summary>
    private List<DobbleSkillBuff> dobbleSkillBuffList = new List<DobbleSkillBuff>(6);

    /// <summary>
    /// Exposed read-only through MaxDobbleChose and MaxSkillChose; this class never changes them.
    /// </summary>
    private int maxDobbleChose = 1;
    private int maxSkillChose = 2;
    public int MaxDobbleChose { get { return maxDobbleChose; } }
    public int MaxSkillChose { get { return maxSkillChose; } }

    /// <summary>
    /// FinalCastSkill calls OnBlockConditionReached on each skill here, and ClearAllList empties
    /// it.
    /// </summary>
    public List<DobbleSkill> finalCastSkill = new List<DobbleSkill>(2);
    public List<DobbleCharacter> oppoDobbleInBattleList = new List<DobbleCharacter>(1);

    public bool IsDataReady { get { return isDataReady; } }

    //edge case in-battle
    private bool _isNoActivated = false;
    private bool _isNoEquiped = false;
    /// <summary>
    /// isNoActivated is true when the player has no activated character or no activated skill;
    /// isNoEquiped is true when no equipped set was loaded. Each builder recomputes both before
    /// emptying the lookup lists.
    /// </summary>
    public bool isNoActivated { get { return _isNoActivated; } }
    public bool isNoEquiped { get { return _isNoEquiped; } }

    public static float DisableClicklimina = 0.04f;
    protected bool _playerSingleCast = false;
    /// <summary>
    /// Writes are ignored while either side has no dobble. Writing true only takes effect when the
    /// player's first dobble has skill id 1002 as its first equipped skill; writing false always
    /// clears the flag. For example, a first skill id of 1005 leaves the flag unchanged on a true
    /// write.
    /// </summary>
    public bool PlayerSingleCast { get { return _playerSingleCast; }
        set
        {
            if (oppoDobbleInBattleList.Count <= 0 || dobbleInBattleList.Count <= 0)
                return;

            if (value == true)
            {
                if (dobbleInBattleList[0].equipedSkill[0].SkillProperty.id == 1002)
                    _playerSingleCast = value;
            }
            else
            {
                _playerSingleCast = value;
            }
        }
    }

    protected bool _aiSingleCast = false;
    /// <summary>
    /// Mirrors PlayerSingleCast but checks the opponent's first dobble. The same both-sides guard
    /// applies, so an AI write is also dropped while the player list is empty.
    /// </summary>
    public bool AiSingleCast { get { return _aiSingleCast; }
        set
        {
            if (oppoDobbleInBattleList.Count <= 0 || dobbleInBattleList.Count <= 0)
                return;

            if (value == true)
            {
                if (oppoDobbleInBattleList[0].equipedSkill[0].SkillProperty.id == 1002)
                    _aiSingleCast = value;
            }
            else
            {
                _aiSingleCast = value;
            }
            
        }
    }
    /// <summary>
    /// True while either side has single cast on. ClearAllList resets both backing fields directly,
    /// bypassing the setter guards.
    /// </summary>
    public bool SingleCast { get { return _playerSingleCast || _aiSingleCast; } }

    public DobbleDataManager dobbleDataManager;
    public UIDobbleInBattle uidobbleInBattle;

    [Header("Skill's VFX")]
    public DobbleSkillTimeSlowerIceCtrl player_dobbleSkillTimeSlowerIceCtrl;
    public DobbleSkillTimeSlowerIceCtrl oppo_dobbleSkillTimeSlowerIceCtrl;
    public DobbleSkillFrozenTimeCardIceCtrl playerFrozenTimeCardIce;
    public DobbleSkillFrozenTimeCardIceCtrl oppoFrozenTimeCardIce;
    public DobbleSkillTimeSlowerBigIceCtrl player_dobbleSkillTimeSlowerBigIceCtrl;
    public DobbleSkillTimeSlowerBigIceCtrl oppo_dobbleSkillTimeSlowerBigIceCtrl;
    public DobbleSkillFreezeTrickIceCtrl dobbleSkillFreezeTrickIceCtrl;

    public ParticleSystem addComboVFX1;
    public ParticleSystem addComboVFX2;
    public GameObject ringVFX;
    public GameObject lineVFX;
    public GameObject blackHole;
    public GameObject blackHole1;
    public GameObject mirrorBubble;
    public GameObject colorPaint;
    public GameObject trickIce;
    public DobbleSkillGambleLightCtrl gambleLightCtrl;
    public GameObject gambleCoin;

    public Sprite goImage;

    /// <summary>
    /// ParseDobbleData sets IsDataReady only on a later frame, so callers must wait for IsDataReady
    /// before calling SetDobbleInBattleWithChoice. Called earlier, that method finds the equipped
    /// list emptied by the coroutine and builds no player dobble.
    /// </summary>
    public void InitDobbleInBattle()
    {
        dobbleInBattleState = EDobbleInBattleState.INITING;
        dobbleDataManager.UpdateDobbleData();
        StartCoroutine(ParseDobbleData());
    }
    /// <summary>
    /// Also re-arms the one-shot ShowTimeUp, ShowTimeBonus and ShowGo hints, so each can appear
    /// once per started battle.
    /// </summary>
    public void StartDobbleInBattle()
    {
        uidobbleInBattle.StartDobbleInBattle();
        dobbleInBattleState = EDobbleInBattleState.RUNING;
        isShowedTimeUp = false;
        isShowedTimeBonus = false;
        isShowedGo = false;
    }

    public void StartOpponentDobbleInBattle()
    {
        uidobbleInBattle.StartOpponentDobbleInBattle();
    }

    private EDobbleInBattleState lastState;

    /// <summary>
    /// A second pause returns early, so lastState keeps the state from before the first pause.
    /// Without this guard, lastState would become PAUSING and a later resume would change nothing.
    /// </summary>
    public void PauseDobbleInBattle()
    {
        if (dobbleInBattleState == EDobbleInBattleState.PAUSING)
        {
            return;
        }

        lastState = dobbleInBattleState;
        dobbleInBattleState = EDobbleInBattleState.PAUSING;
    }

    /// <summary>
    /// Does nothing while IsWaitingTimeBonus is true; otherwise restores lastState. If no pause has
    /// happened yet, the field still holds its default, INITING. StopDobbleInBattle does not record
    /// lastState, so resuming after a stop returns to the state saved by the last pause.
    /// </summary>
    public void ResumeDobbleInBattle()
    {
        if(isWaitingTimeBonus)
        {
            return;
        }

        dobbleInBattleState = lastState;
    }

    /// <summary>
    /// Goes straight to RUNING without touching lastState or the one-shot hint flags.
    /// </summary>
    public void RestartDobbleInBattle()
    {
        dobbleInBattleState = EDobbleInBattleState.RUNING;
    }

    /// <summary>
    /// Pauses without recording lastState, then destroys every equipped skill of the first dobble
    /// on each side except final-power skills. Later dobbles in either list are left alone, and the
    /// active-skill UI is disabled last.
    /// </summary>
    public void StopDobbleInBattle()
    {
        dobbleInBattleState = EDobbleInBattleState.PAUSING;

        if (dobbleInBattleList.Count > 0 && dobbleInBattleList[0].equipedSkill.Count > 0)
        {
            foreach (DobbleSkill skill in dobbleInBattleList[0].equipedSkill)
            {
                if (!skill.IsFinalPower)
                {
                    skill.DestroySkill();
                }
            }
        }

        if (oppoDobbleInBattleList.Count > 0 && oppoDobbleInBattleList[0].equipedSkill.Count > 0)
        {
            foreach (DobbleSkill skill in oppoDobbleInBattleList[0].equipedSkill)
            {
                if (!skill.IsFinalPower)
                {
                    skill.DestroySkill();
                }
            }
        }
        uidobbleInBattle.DisableActiveSkill();
    }

    /// <summary>
    /// ClearAllList destroys skills and buffs and empties every list before the UI is told to clear
    /// its dobbles and skills.
    /// </summary>
    public void DestroyDobbleInBattle()
    {
        dobbleInBattleState = EDobbleInBattleState.DESTROYED;
        ClearAllList();
        uidobbleInBattle.ClearDobbleAndSkill();
    }

    /// <summary>
    /// Only stops; unlike DestroyDobbleInBattle it keeps all lists, so the built dobbles and their
    /// final-power skills remain.
    /// </summary>
    public void ForceQuitGame()
    {
        StopDobbleInBattle();
    }

    /// <summary>
    /// Rebuilds the player side synchronously. After clearing, it reads the data manager's current
    /// lists without waiting for READY_TO_SHOW, marks the data ready and builds from it.
    /// ClearAllList also empties the opponent side, which is not rebuilt here.
    /// </summary>
    public void ReTryDobbleInBattle()
    {
        dobbleInBattleState = EDobbleInBattleState.INITING;
        ClearAllList();
        RefreshDobblePowerList();
        // RefreshDobblePowerList assigns whatever the data manager returns, so these are the lists
        // the null checks look at.
        if (dobbleSkillList != null && dobbleActivatedList != null)
        {
            isDataReady = true;
        }

        SetDobbleInBattleWithChoice();
    }

    /// <summary>
    /// Destroys the skills of every dobble on both sides, final-power skills included, and every
    /// tracked buff. It then empties all lists and resets isDataReady and both single-cast flags,
    /// so the next ParseDobbleData reloads from scratch.
    /// </summary>
    private void ClearAllList()
    {
        bossActivatedList.Clear();

        foreach (DobbleCharacter dobble in dobbleInBattleList)
        {
            if (dobble.equipedSkill.Count > 0)
            {
                foreach (DobbleSkill skill in dobble.equipedSkill)
                {
                    skill.DestroySkill();
                }
            }
        }
        dobbleInBattleList.Clear();

        foreach (DobbleCharacter dobble in oppoDobbleInBattleList)
        {
            if (dobble.equipedSkill.Count > 0)
            {
                foreach (DobbleSkill skill in dobble.equipedSkill)
                {
                    skill.DestroySkill();
                }
            }
        }
        oppoDobbleInBattleList.Clear();

        dobbleActivatedList.Clear();
        dobbleSkillList.Clear();

        dobbleInBattleEquiped.Clear();

        foreach (DobbleSkillBuff buff in dobbleSkillBuffList)
        {
            Destroy(buff);
        }
        dobbleSkillBuffList.Clear();

        finalCastSkill.Clear();

        isDataReady = false;

        _playerSingleCast = false;
        _aiSingleCast = false;

        rivalDobblesInBattle.Clear();
        rivalPowersInBattle.Clear();
    }

    /// <summary>
    /// Swaps in the data manager's lists and recomputes only the equipped flag; callers update
    /// isNoActivated themselves.
    /// </summary>
    public void RefreshDobblePowerList()
    {
        dobbleActivatedList = dobbleDataManager.GetActivatedCharacter();
        dobbleSkillList = dobbleDataManager.GetActivatedSkillProperty();
        dobbleInBattleEquiped = dobbleDataManager.GetEquiped();

        _isNoEquiped = dobbleInBattleEquiped.Count < 1 ? true : false;
    }

    /// <summary>
    /// Started by InitDobbleInBattle. It empties the player lists and polls the data manager each
    /// frame until it reports READY_TO_SHOW. It then loads the lists, sets both edge flags and
    /// marks the data ready.
    /// </summary>
    IEnumerator ParseDobbleData()
    {
        if (isDataReady)
        {
            // StopAllCoroutines halts every coroutine running on this component, not only this
            // one.
            StopAllCoroutines();
            yield break;
        }

        dobbleActivatedList.Clear();
        dobbleSkillList.Clear();
        dobbleInBattleEquiped.Clear();

        // yield return 0 resumes on the next frame, so the wait never blocks. If READY_TO_SHOW is
        // never reached, the coroutine keeps polling and isDataReady stays false.
        while (dobbleDataManager.DataState != DobbleDataManager.EDobbleDataState.READY_TO_SHOW)
        {
            yield return 0;
        }

        RefreshDobblePowerList();
        // Example: three activated characters with zero activated skills gives isNoActivated true.
        _isNoActivated = dobbleActivatedList.Count == 0 || dobbleSkillList.Count == 0 ? true : false;
        _isNoEquiped = dobbleInBattleEquiped.Count == 0 ? true : false;

        if (dobbleSkillList != null && dobbleActivatedList != null)
        {
            isDataReady = true;
        }
    }

    /// <summary>
    /// Runs player skills and UI before opponent skills and UI, once per call; in every other state
    /// the call does nothing.
    /// </summary>
    public void UpdateDobbleInBattle()
    {
        if (dobbleInBattleState == EDobbleInBattleState.RUNING)
        {
            UpdateSkill();
            uidobbleInBattle.UpdateUIDobbleInBattle();

            UpdateOpponentSkill();
            uidobbleInBattle.UpdateUIOppoDobbleInBattle();
        }
    }

    void UpdateSkill()
    {
        for (int i = 0; i < dobbleInBattleList.Count; i++)
        {
            dobbleInBattleList[i].UpdateSkills();
        }
    }

    void UpdateOpponentSkill()
    {
        for (int i = 0; i < oppoDobbleInBattleList.Count; i++)
        {
            oppoDobbleInBattleList[i].UpdateSkills();
        }
    }

    public void SaveEquip()
    {
        dobbleDataManager.SaveEquip(dobbleInBattleEquiped);
    }

    /// <summary>
    /// Returns true at the first player dobble with a skill effect in progress, and false for an
    /// empty list.
    /// </summary>
    public bool IsSkillEffectProcess()
    {
        for (int i = 0; i < dobbleInBattleList.Count; i++)
        {
            if (dobbleInBattleList[i].IsSkillEffectProcess())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same check over the opponent's dobbles.
    /// </summary>
    public bool IsAiSkillEffectProcess()
    {
        for (int i = 0; i < oppoDobbleInBattleList.Count; i++)
        {
            if (oppoDobbleInBattleList[i].IsSkillEffectProcess())
            {
                return true;
            }
        }

        return false;
    }

    public void FinalCastSkill()
    {
        foreach (DobbleSkill skill in finalCastSkill)
        {
            skill.OnBlockConditionReached();
        }
    }

    /// <summary>
    /// Each equipped set's dobbleID gives a character, and each skill-slot entry gives a skill. The
    /// skill's level comes from dobbleSkillList through FindSkillProperty, which is why the lists
    /// must be loaded first and are emptied only at the end.
    /// </summary>
    public void SetDobbleInBattleWithChoice()
    {
        string dobbleID = string.Empty;
        int skillID = 0;

        //clear equip when classic mode, player doesn't have opportunity to customized their setting
        if (BattleManager.Instance.battleData != null && BattleManager.Instance.battleData.isClassic)
            dobbleInBattleEquiped.Clear();

        // In classic mode the equipped list has just been emptied, so the loop runs zero times and
        // isNoEquiped ends true. Index i into dobbleInBattleList matches the loop index because
        // exactly one dobble is added per iteration.
        dobbleInBattleList.Clear();
        for (int i = 0; i < dobbleInBattleEquiped.Count; i++)
        {
            dobbleID = dobbleInBattleEquiped[i].dobbleID;

            DobbleCharacter dobble = new DobbleCharacter();
            dobble.SetPropertyData(dobbleDataManager.GetCharacterProperty(dobbleID));
            dobbleInBattleList.Add(dobble);

            foreach (KeyValuePair<int,int> kvp in dobbleInBattleEquiped[i].skillIdSlotDic)
            {
                // The key is the skill id; entries whose slot value is 1 are skipped.
                if (kvp.Value == 1)
                    continue;

                    skillID = kvp.Key;
                DobbleSkill skill = DobbleSkillFactory.instance.ConcreteSkill(skillID);
                if (skill != null)
                {
                    skill.IsAI = false;
                    skill.SetPropertyData(FindSkillProperty(skillID));
                    DobbleSkillBuff skillBuff = DobbleSkillFactory.instance.ConcreteSkillBuff(skillID, gameObject);
                    // A skill is attached only when its buff also exists; otherwise it is dropped
                    // with an error log and the dobble ends with one skill fewer.
                    if(skillBuff != null)
                    {
                        skill.SetDobbleSkillBuff(skillBuff);
                        dobbleInBattleList[i].AddSkill(skill);
                        dobbleSkillBuffList.Add(skillBuff);
                    }
                    else
                    {
                        Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill buff wrong!");
                    }
                }
                else
                {
                    Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill wrong!");
                }
            }

            // Runs once per dobble after all its skills are added, even when none were attached.
            dobbleInBattleList[i].InitSkill(this);
        }

        //edge condition
        _isNoActivated = dobbleActivatedList.Count == 0 || dobbleSkillList.Count == 0 ? true : false;
        // The flags are computed before the lists below are emptied; computed afterwards,
        // isNoActivated would always be true.
        _isNoEquiped = dobbleInBattleEquiped.Count == 0 ? true : false;

        //release memory
        //For modify new dobble slot system, need refresh all time when dobble data changed
        dobbleActivatedList.Clear();
        // From here on FindSkillProperty, FindSkillSet and FindCharacterSet return null until the
        // lists are reloaded. Setting isDataReady to false lets ParseDobbleData reload them.
        dobbleSkillList.Clear();
        isDataReady = false;
    }

    /// <summary>
    /// Adds the single boss entry when the battle data has a non-empty trickType. The Count check
    /// stops repeated calls from adding duplicates, and null data or an empty trickType leaves the
    /// list unchanged.
    /// </summary>
    public void SetBossInBattle(BattleData data)
    {
        if (data != null)
        {
            if (data.trickType != null && data.trickType.Length > 0 && bossActivatedList.Count == 0)
            {
                bossActivatedList.Add("common_character_icon_boss");
            }
        }
    }

    /// <summary>
    /// Replaces the rival lists with the given entries; AddRange throws on a null list.
    /// </summary>
    public void SetDuelDobbleInBattle(List<string> rivalDobbles,List<string> rivalPowers)
    {
        rivalDobblesInBattle.Clear();
        rivalPowersInBattle.Clear();

        rivalDobblesInBattle.AddRange(rivalDobbles);
        rivalPowersInBattle.AddRange(rivalPowers);
    }

    /// <summary>
    /// For each opponent dobble it builds a character at the given level, then that character's own
    /// power-up skill at the same level, then power skills. The rival name lists end empty. In
    /// classic mode the method returns before touching oppoDobbleInBattleList.
    /// </summary>
    public void SetOpponentDobbleChoise(AiPVPPlayerInfo opponent)
    {
        rivalDobblesInBattle.Clear();
        rivalPowersInBattle.Clear();

        //in classic mode we don't setup opponent
        if (BattleManager.Instance.battleData != null && BattleManager.Instance.battleData.isClassic)
            return;

        string dobbleID = string.Empty;
        string dobblePowerID = string.Empty;
        int skillID = 0;

        oppoDobbleInBattleList.Clear();
        for (int i = 0; i < opponent.dobbles.Count; i++)
        {
            dobbleID = opponent.dobbles[i].id;

            DobbleCharacter dobble = new DobbleCharacter();
            dobble.SetPropertyData(dobbleDataManager.GetCharacterProperty(dobbleID), opponent.dobbles[i].level);
            oppoDobbleInBattleList.Add(dobble);

            //add dobble's own skill to oppo list
            skillID = dobble.property.powerUpID;
            // The character's powerUpID names its own skill, which is levelled with the dobble's
            // level rather than a power's level.
            DobbleSkill dobbleOwnSkill = DobbleSkillFactory.instance.ConcreteSkill(skillID);
            if (dobbleOwnSkill != null)
            {                
                dobbleOwnSkill.IsAI = true;
                dobbleOwnSkill.SetPropertyData(dobbleDataManager.GetSkillProperty(skillID, opponent.dobbles[i].level));
                DobbleSkillBuff skillBuff = DobbleSkillFactory.instance.ConcreteSkillBuff(skillID, gameObject);
                if (skillBuff != null)
                {
                    dobbleOwnSkill.SetDobbleSkillBuff(skillBuff);
                    oppoDobbleInBattleList[i].AddSkill(dobbleOwnSkill);
                    dobbleSkillBuffList.Add(skillBuff);
                }
                else
                {
                    Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill buff wrong!");
                }
            }
            else
            {
                Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill wrong!");
            }

            for (int j = 0; j < opponent.powers.Count; j++)
            {
                dobblePowerID = opponent.powers[j].id;
                // When the power id is missing from the dictionary, TryGetValue sets skillID to 0
                // and the factory is asked for skill 0.
                dobbleDataManager.dobblePowerDictionary.TryGetValue(dobblePowerID, out skillID);

                DobbleSkill skill = DobbleSkillFactory.instance.ConcreteSkill(skillID);
                if (skill != null)
                {
                    skill.IsAI = true;
                    skill.SetPropertyData(dobbleDataManager.GetSkillProperty(skillID, opponent.powers[j].level));
                    DobbleSkillBuff skillBuff = DobbleSkillFactory.instance.ConcreteSkillBuff(skillID, gameObject);
                    if (skillBuff != null)
                    {
                        skill.SetDobbleSkillBuff(skillBuff);
                        oppoDobbleInBattleList[i].AddSkill(skill);
                        dobbleSkillBuffList.Add(skillBuff);
                    }
                    else
                    {
                        Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill buff wrong!");
                    }
                }
                else
                {
                    Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill wrong!");
                }
                // Because of this break only opponent.powers[0] is built, and each opponent dobble
                // gets its own copy of it.
                break;  //opponent might has duplicate power, keep it in battle
            }

            oppoDobbleInBattleList[i].InitSkill(this);
        }

        //edge condition
        _isNoActivated = dobbleActivatedList.Count == 0 || dobbleSkillList.Count == 0 ? true : false;
        _isNoEquiped = dobbleInBattleEquiped.Count == 0 ? true : false;

        //release memory
        //For modify new dobble slot system, need refresh all time when dobble data changed
        dobbleActivatedList.Clear();
        dobbleSkillList.Clear();
    }

    /// <summary>
    /// Takes explicit lists: null dobbles leaves the opponent empty, and null powers gives each
    /// dobble only its own skill. Every power in the list is built and attached to each dobble, so
    /// two dobbles and three powers create up to eight skills.
    /// </summary>
    public void SetOpponentChoise(List<DobbleInfo> dobbles = null , List<PowerInfo> powers = null)
    {
        rivalDobblesInBattle.Clear();
        rivalPowersInBattle.Clear();

        //in classic mode we don't setup opponent
        if (BattleManager.Instance.battleData != null && BattleManager.Instance.battleData.isClassic)
            return;

        string dobbleID = string.Empty;
        string dobblePowerID = string.Empty;
        int skillID = 0;

        oppoDobbleInBattleList.Clear();

        if (dobbles != null)
        {
            for (int i = 0; i < dobbles.Count; i++)
            {
                dobbleID = dobbles[i].id;
                // Null or empty ids are skipped, so list positions can differ from the dobbles
                // indices. The code below therefore works on the local dobble reference instead of
                // oppoDobbleInBattleList[i].
                if (string.IsNullOrEmpty(dobbleID))
                    continue;

                DobbleCharacter dobble = new DobbleCharacter();
                dobble.SetPropertyData(dobbleDataManager.GetCharacterProperty(dobbleID), dobbles[i].level);
                // The level is also written straight onto the property after SetPropertyData has
                // received it.
                dobble.property.level = dobbles[i].level;
                oppoDobbleInBattleList.Add(dobble);

                //add dobble's own skill to oppo list
                skillID = dobble.property.powerUpID;
                
                DobbleSkill dobbleOwnSkill = DobbleSkillFactory.instance.ConcreteSkill(skillID);
                if (dobbleOwnSkill != null)
                {
                    dobbleOwnSkill.IsAI = true;
                    dobbleOwnSkill.SetPropertyData(dobbleDataManager.GetSkillProperty(skillID, dobbles[i].level));
                    DobbleSkillBuff skillBuff = DobbleSkillFactory.instance.ConcreteSkillBuff(skillID, gameObject);
                    if (skillBuff != null)
                    {
                        dobbleOwnSkill.SetDobbleSkillBuff(skillBuff);
                        dobble.AddSkill(dobbleOwnSkill);
                        dobbleSkillBuffList.Add(skillBuff);
                    }
                    else
                    {
                        Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill buff wrong!");
                    }
                }

                if (powers != null)
                {
                    for (int j = 0; j < powers.Count; j++)
                    {
                        dobblePowerID = powers[j].id;
                        // A missing power id again leaves skillID at 0.
                        dobbleDataManager.dobblePowerDictionary.TryGetValue(dobblePowerID, out skillID);

                        DobbleSkill skill = DobbleSkillFactory.instance.ConcreteSkill(skillID);
                        if (skill != null)
                        {
                            skill.IsAI = true;
                            skill.SetPropertyData(dobbleDataManager.GetSkillProperty(skillID, powers[j].level));
                            DobbleSkillBuff skillBuff = DobbleSkillFactory.instance.ConcreteSkillBuff(skillID, gameObject);
                            if (skillBuff != null)
                            {
                                skill.SetDobbleSkillBuff(skillBuff);
                                dobble.AddSkill(skill);
                                dobbleSkillBuffList.Add(skillBuff);
                            }
                            else
                            {
                                Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill buff wrong!");
                            }
                        }
                    }
                }

                dobble.InitSkill(this);
            }
        }
        
        //edge condition
        _isNoActivated = dobbleActivatedList.Count == 0 || dobbleSkillList.Count == 0 ? true : false;
        _isNoEquiped = dobbleInBattleEquiped.Count == 0 ? true : false;

        //release memory
        //For modify new dobble slot system, need refresh all time when dobble data changed
        dobbleActivatedList.Clear();
        dobbleSkillList.Clear();
    }

    /// <summary>
    /// Same as SetOpponentDobbleChoise except that every power is built for each dobble, not only
    /// the first, and nothing is built while the player side is empty.
    /// </summary>
    public void SetOpponentDobbleChoise_PVE(AiPVPPlayerInfo opponent)
    {
        rivalDobblesInBattle.Clear();
        rivalPowersInBattle.Clear();

        //in classic mode we don't setup opponent
        if (BattleManager.Instance.battleData != null && BattleManager.Instance.battleData.isClassic)
            return;

        string dobbleID = string.Empty;
        string dobblePowerID = string.Empty;
        int skillID = 0;

        // The opponent list is cleared before the empty-player check, so the early return leaves
        // the opponent empty.
        oppoDobbleInBattleList.Clear();

        //cus this func was setting in pve and is always at the end of battle setup, need break if player not setting anything yet
        if (dobbleInBattleList.Count <= 0)
            return;

        for (int i = 0; i < opponent.dobbles.Count; i++)
        {
            dobbleID = opponent.dobbles[i].id;

            DobbleCharacter dobble = new DobbleCharacter();
            dobble.SetPropertyData(dobbleDataManager.GetCharacterProperty(dobbleID), opponent.dobbles[i].level);
            oppoDobbleInBattleList.Add(dobble);

            //add dobble's own skill to oppo list
            skillID = dobble.property.powerUpID;
            DobbleSkill dobbleOwnSkill = DobbleSkillFactory.instance.ConcreteSkill(skillID);
            if (dobbleOwnSkill != null)
            {
                dobbleOwnSkill.SetPropertyData(dobbleDataManager.GetSkillProperty(skillID, opponent.dobbles[i].level));
                DobbleSkillBuff skillBuff = DobbleSkillFactory.instance.ConcreteSkillBuff(skillID, gameObject);
                if (skillBuff != null)
                {
                    dobbleOwnSkill.IsAI = true;
                    dobbleOwnSkill.SetDobbleSkillBuff(skillBuff);
                    oppoDobbleInBattleList[i].AddSkill(dobbleOwnSkill);
                    dobbleSkillBuffList.Add(skillBuff);
                }
                else
                {
                    Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill buff wrong!");
                }
            }
            else
            {
                Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill wrong!");
            }

            // There is no break here: with two powers, each opponent dobble gets its own skill
            // plus both powers.
            for (int j = 0; j < opponent.powers.Count; j++)
            {
                dobblePowerID = opponent.powers[j].id;
                dobbleDataManager.dobblePowerDictionary.TryGetValue(dobblePowerID, out skillID);

                DobbleSkill skill = DobbleSkillFactory.instance.ConcreteSkill(skillID);
                if (skill != null)
                {
                    skill.IsAI = true;
                    skill.SetPropertyData(dobbleDataManager.GetSkillProperty(skillID, opponent.powers[j].level));
                    DobbleSkillBuff skillBuff = DobbleSkillFactory.instance.ConcreteSkillBuff(skillID, gameObject);
                    if (skillBuff != null)
                    {
                        skill.SetDobbleSkillBuff(skillBuff);
                        oppoDobbleInBattleList[i].AddSkill(skill);
                        dobbleSkillBuffList.Add(skillBuff);
                    }
                    else
                    {
                        Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill buff wrong!");
                    }
                }
                else
                {
                    Debug.LogError("DobbleInBattle.cs-->SetDobbleInBattleWithChoice():Concrete dobble skill wrong!");
                }
            }

            oppoDobbleInBattleList[i].InitSkill(this);
        }

        //edge condition
        _isNoActivated = dobbleActivatedList.Count == 0 || dobbleSkillList.Count == 0 ? true : false;
        _isNoEquiped = dobbleInBattleEquiped.Count == 0 ? true : false;

        //release memory
        //For modify new dobble slot system, need refresh all time when dobble data changed
        dobbleActivatedList.Clear();
        dobbleSkillList.Clear();
    }    

    /// <summary>
    /// Linear search of dobbleSkillList by id; the first match's level picks the property from the
    /// data manager. Returns null when the id is absent or a builder has already emptied the list.
    /// </summary>
    public DobbleSkillProperty FindSkillProperty(int skillID)
    {
        for (int i = 0; i < dobbleSkillList.Count; i++)
        {
            if (dobbleSkillList[i].id == skillID)
            {
                DobbleSkillProperty skillProperty = dobbleDataManager.GetSkillProperty(skillID, dobbleSkillList[i].level);
                return skillProperty;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Same search, returning the set itself.
    /// </summary>
    public DobbleSkillSet FindSkillSet(int skillID)
    {
        for (int i = 0; i < dobbleSkillList.Count; i++)
        {
            if (dobbleSkillList[i].id == skillID)
            {
                return dobbleSkillList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the activated characters by id; returns null when the id is absent or the list has
    /// been emptied.
    /// </summary>
    public DobbleCharacterSet FindCharacterSet(string dobbleID)
    {
        for (int i = 0; i < dobbleActivatedList.Count; i++)
        {
            if (dobbleActivatedList[i].id == dobbleID)
            {
                return dobbleActivatedList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// get player dobbles ID  in battle, used to collect achievement
    /// </summary>
    /// <returns></returns>
    public List<string> GetDobbleInBattleID()
    {
        // Player dobble ids in list order; the list is empty when no dobble has been built.
        List<string> dobbleIDList = new List<string>();
        for(int i = 0; i < dobbleInBattleList.Count; i++)
        {
            dobbleIDList.Add(dobbleInBattleList[i].property.id);
        }

        return dobbleIDList;
    }

    /// <summary>
    /// get player skills ID in battle, used to collect achievement
    /// </summary>
    /// <returns></returns>
    public List<int> GetDobbleInBattleSkillID()
    {
        // Flattens the equipped skill ids across all player dobbles; a skill id held by two
        // dobbles appears twice.
        List<int> skillIDList = new List<int>();
        for (int i = 0; i < dobbleInBattleList.Count; i++)
        {
            for (int j = 0; j < dobbleInBattleList[i].equipedSkill.Count; j++)
            {
                skillIDList.Add(dobbleInBattleList[i].equipedSkill[j].SkillProperty.id);
            }
        }

        return skillIDList;
    }

    /// <summary>
    /// will set skill in battle life line start with mana still increasing
    /// </summary>
    public void SetSkillStartWithFullyCharged()
    {
        SetSkillStartWithState(ESkillState.WAITING);
    }

    /// <summary>
    /// will set skill in battle life line start with mana showing empty
    /// </summary>
    public void SetSkillStartWithCooling()
    {
        SetSkillStartWithState(ESkillState.COOLING);
    }

    /// <summary>
    /// Only player skills of type ACTIVE get the state; opponent skills and other skill types keep
    /// theirs.
    /// </summary>
    private void SetSkillStartWithState(ESkillState state)
    {
        if (dobbleInBattleList.Count > 0)
        {
            foreach (DobbleCharacter dobble in dobbleInBattleList)
            {
                if (dobble.equipedSkill.Count > 0)
                {
                    foreach (DobbleSkill skill in dobble.equipedSkill)
                    {
                        if (skill.CurrSkillType == DobbleSkill.ESkillType.ACTIVE)
                            skill.CurrSkillState = state;
                    }
                }
            }
        }
    }

    public void DisableActiveClick()
    {
        uidobbleInBattle.DisableActiveSkill();
    }

    /// <summary>
    /// INITING is the first value and therefore the default of lastState.
    /// </summary>
    public enum EDobbleInBattleState
    {
        INITING,
        PAUSING,
        RUNING,
        DESTROYED
    }

    private bool isWaitingTimeBonus = false;
    /// <summary>
    /// While true, ResumeDobbleInBattle leaves the current state unchanged.
    /// </summary>
    public bool IsWaitingTimeBonus
    {
        get { return isWaitingTimeBonus; }
        set { isWaitingTimeBonus = value; }
    }

    private bool isShowedTimeUp = false;
    /// <summary>
    /// One-shot per started battle: the flag blocks repeats until StartDobbleInBattle clears it.
    /// </summary>
    public void ShowTimeUp(float duration,float fadeIn,float fadeOut)
    {
        if (!isShowedTimeUp)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_TIMEUP"), Color.red, duration, 1, GlobalUIHint.EHintTextPos.CENTER, fadeIn, fadeOut, true, true, 72);
            isShowedTimeUp = true;
        }
    }

    private bool isShowedTimeBonus = false;
    /// <summary>
    /// Same one-shot rule as ShowTimeUp, with caller-supplied text.
    /// </summary>
    public void ShowTimeBonus(string s,float duration, float fadIn, float fadeOut)
    {
        if (!isShowedTimeBonus)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(s, duration, 1, GlobalUIHint.EHintTextPos.CENTER, fadIn, fadeOut,true);
            isShowedTimeBonus = true;
        }
    }

    private bool isShowedGo = false;
    /// <summary>
    /// Same one-shot rule; shows goImage at a fixed position.
    /// </summary>
    public void ShowGo(float duration, float fadeIn, float fadeOut)
    {
        if(!isShowedGo)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowImageHint(
            goImage,
            new Vector2(1086,400),
            duration, fadeIn, fadeOut,
            false);
            isShowedGo = true;
        }
    }

    /// <summary>
    /// The player freeze and recover calls forward to the UI silence calls; the AI pair below does
    /// the same for the opponent.
    /// </summary>
    public void FreezePlayerDobbleCharger()
    {
        uidobbleInBattle.SilenceSkill();
    }

    public void RecoverPlayerDobbleCharger()
    {
        uidobbleInBattle.RelieveSilenceSkill();
    }

    public void FreezeAIDobbleCharger()
    {
        uidobbleInBattle.SilenceOppoSkill();
    }

    public void RecoverAIDobbleCharger()
    {
        uidobbleInBattle.RelieveOppoSilenceSkill();
    }

    /// <summary>
    /// Creates a player dobble with no skills. It does so only when the player list is empty and
    /// the id is not the literal "NULL"; a later call keeps the existing dobble.
    /// </summary>
    public void GenerateBlankDobble( string dobbleID )
    {
        if (dobbleID == "NULL")
            return;

        if (dobbleInBattleList.Count > 0)
            return;

        DobbleCharacter dobble = new DobbleCharacter();
        dobble.SetPropertyData(dobbleDataManager.GetCharacterProperty(dobbleID));
        dobbleInBattleList.Add(dobble);
    }

    /// <summary>
    /// Touches only the first skill of the first player dobble, so that dobble needs at least one
    /// equipped skill or the [0] index throws.
    /// </summary>
    public void SetSkillChargeSpeed(float speed)
    {
        if (dobbleInBattleList.Count > 0)
        {
            dobbleInBattleList[0].equipedSkill[0].ChargeSpeed = speed;
        }
    }

    /// <summary>
    /// Calls the UI click handler of that same first skill.
    /// </summary>
    public void ForceCastDobbleSkill()
    {
        if (dobbleInBattleList.Count > 0)
        {
            dobbleInBattleList[0].equipedSkill[0].UIDobbleSkill.OnClickSkill();
        }
    }

    /// <summary>
    /// Sets the UI character's InLead, FellBehind or IsEqual flag, or calls ReleasePower. Names
    /// other than the four listed set IsEqual, as "Idle" does, and nothing happens without a player
    /// dobble.
    /// </summary>
    public void PlayDobbleAnimation(string animation)
    {
        if (dobbleInBattleList.Count>0)
        {
            switch(animation)
            {
                case "Happy":
                    uidobbleInBattle.uiDobbleCharacter.InLead = true;
                    break;
                case "Sad":
                    uidobbleInBattle.uiDobbleCharacter.FellBehind = true;
                    break;
                case "Idle":
                    uidobbleInBattle.uiDobbleCharacter.IsEqual = true;
                    break;
                case "ReleasePower":
                    uidobbleInBattle.uiDobbleCharacter.ReleasePower();
                    break;
                default:
                    uidobbleInBattle.uiDobbleCharacter.IsEqual = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Looks for the model with GetComponentInChildren on the first UI character and its children;
    /// a missing model is ignored.
    /// </summary>
    public void ChangeDobbleModelSort(string sortLayer)
    {
        if (dobbleInBattleList.Count > 0 && uidobbleInBattle.dobbleCharacterList.Count > 0)
        {
            DobbleModelControl model = uidobbleInBattle.dobbleCharacterList[0].GetComponentInChildren<DobbleModelControl>();

            if(model != null)
            {
                model.ChangeSortingLayer(sortLayer);
            }
        }
    }
}

/// <summary>
/// One equipped setup: a character id plus a map from skill id to slot value.
/// SetDobbleInBattleWithChoice reads it and skips entries with value 1.
/// </summary>
public class DobbleInBattleSet
{
    public string dobbleID;
    public Dictionary<int, int> skillIdSlotDic;

    public DobbleInBattleSet()
    {
        // Capacity 3 only preallocates.
        skillIdSlotDic = new Dictionary<int, int>(3);
    }
}
