/*
 * Limits a tip to one showing per run and two showings in total across runs. It keeps a per-run
 * count in memory and a lifetime count in PlayerPrefs. Callers check shouldShowTips, then call
 * Record after each showing.
 */
using UnityEngine;

public static class ArenaBoxSlotFullTipsShowRecords
{
    const string ARENA_BOX_SLOT_FULL_TIP_SHOW_COUNT = "ARENA_BOX_SLOT_FULL_TIP_SHOW_COUNT";

    static int _showCount;
    static int _totalShowCount;

    /// <summary>
    /// The per-run count restarts at zero whenever the class initializes, while the lifetime total
    /// is reloaded from PlayerPrefs.
    /// </summary>
    static ArenaBoxSlotFullTipsShowRecords()
    {
        _showCount = 0;

        if (PlayerPrefs.HasKey(ARENA_BOX_SLOT_FULL_TIP_SHOW_COUNT))
        {
            _totalShowCount = PlayerPrefs.GetInt(ARENA_BOX_SLOT_FULL_TIP_SHOW_COUNT);
        }
        else
        {
            _totalShowCount = 0;
        }
    }
    
    public static bool shouldShowTips
    {
        get
        {
            return
                _showCount < 1 &&
                _totalShowCount < 2;
        }
    }

    public static void Record()
    {
        _showCount++;
        _totalShowCount++;
        PlayerPrefs.SetInt(ARENA_BOX_SLOT_FULL_TIP_SHOW_COUNT, _totalShowCount);
        PlayerPrefs.Save();
    }
}
