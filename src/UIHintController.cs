/*
 * Holds one shared table of on/off hint flags grouped by feature. Each EHint key maps to a list
 * sized by its sub-enum's Count member, indexed by casting the sub-enum value. Setters write one
 * flag, and getters either read one flag or report whether any flag in a group is on. Setting a
 * daily-mission flag also recomputes the arena group's DailyMisson flag from the whole
 * daily-mission group.
 */
using System.Collections.Generic;
public class UIHintController {
    /// <summary>
    /// EHint has no Count member; the constructor fills all four keys.
    /// </summary>
    public enum EHint
    {
        Arena,
        Event,
        Friend,
        DailyMission,
    }

    public enum EArenaHint
    {
        ArenaStarBox,
        Defense,
        DailyMisson,
        /// <summary>
        /// Count is not a hint. It sizes the list, so new hints must be declared before it.
        /// </summary>
        Count,
    }

    public enum EEventHint
    {
        DailySoloReward,
        GoldRushBox,
        GoldRushTask,
        Count,
    }

    public enum EFriendHint
    {
        AddFriendRequest,
        FriendGift,
        Count,
    }

    public enum EDailyMissionHint
    {
        MissionReward,
        GlobalReward,
        Count,
    }

    /// <summary>
    /// Created once when the class initializes; the private constructor prevents other instances.
    /// </summary>
    private static readonly UIHintController _instance = new UIHintController();//instance

    /// <summary>
    /// Each list holds one entry per sub-enum member before Count, so indexing past it throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Dictionary<EHint, List<bool> > hintState;
    private UIHintController()
    {
        hintState = new Dictionary<EHint, List<bool> >(); 

        List<bool> _hintStateArena = new List<bool>();
        for (int i = 0; i < (int)EArenaHint.Count; ++i)
        {
            _hintStateArena.Add(false);
        }
        hintState[EHint.Arena] = _hintStateArena;

        List<bool> _hintStateEvent = new List<bool>();
        for (int i = 0; i < (int)EEventHint.Count; ++i)
        {
            _hintStateEvent.Add(false);
        }
        hintState[EHint.Event] = _hintStateEvent;

        List<bool> _hintStateFriend = new List<bool>();
        for (int i = 0; i < (int)EFriendHint.Count; ++i)
        {
            _hintStateFriend.Add(false);
        }
        hintState[EHint.Friend] = _hintStateFriend;
         
        List<bool> _hintStateDailyMission = new List<bool>();
        for (int i = 0; i < (int)EDailyMissionHint.Count; ++i)
        {
            _hintStateDailyMission.Add(false);
        }
        hintState[EHint.DailyMission] = _hintStateDailyMission;
    }

    public static UIHintController instance
    {
        get
        {
            return _instance;
        }
    }

    public void SetHint(EArenaHint hint, bool set)
    {
        hintState[EHint.Arena][(int)hint] = set;
    }
    public void SetHint(EEventHint hint, bool set)
    {
        hintState[EHint.Event][(int)hint] = set;
    }
    public void SetHint(EFriendHint hint, bool set)
    {
        hintState[EHint.Friend][(int)hint] = set;
    }
    public void SetHint(EDailyMissionHint hint, bool set)
    {
        hintState[EHint.DailyMission][(int)hint] = set;
        // The arena DailyMisson flag mirrors whether any daily-mission flag is on. For example,
        // MissionReward true and GlobalReward false sets it to true, which also makes
        // getHintState(Arena) true.
        SetHint(EArenaHint.DailyMisson, getHintState(EHint.DailyMission));
    }

    /// <summary>
    /// Only list entries are changed, not the dictionary itself, so writing during the enumeration
    /// is allowed; the lists keep their sizes.
    /// </summary>
    public void Reset()
    {
        foreach (KeyValuePair<EHint, List<bool>> item in hintState) 
        {
            for(int i =0; i < item.Value.Count; ++i)
            {
                item.Value[i] = false;
            }
        }
    }

    /// <summary>
    /// Returns true on the first flag found on, and false when every flag in the group is off.
    /// </summary>
    public bool getHintState(EHint hint)
    {
        bool state = false;
        for(int i =0; i < hintState[hint].Count; ++i)
        {
            if(hintState[hint][i])
            {
                state = true;
                break;
            }
        }
        return state;
    }

    public bool getHintEventState(EEventHint hint)
    {
        bool state = hintState[EHint.Event][(int)hint];
        return state;
    }

    public bool getHintArenaState(EArenaHint hint)
    {
        bool state = hintState[EHint.Arena][(int)hint];
        return state;
    }
}
