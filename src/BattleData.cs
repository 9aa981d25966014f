/*
 * Plain data holders for one battle and its parts. BattleData carries a level's layout, scoring
 * thresholds, mode rules, fury, survival, trick, PVP and AI settings, plus a BattleUiData for
 * placing widgets. Its GetStar method turns a final score into a star count. GoalData tracks
 * progress toward one goal, and PVPThemeData names the art for a PVP theme.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleData
{
    public int id;
    public int gameId;
    public int chapter;
    public int level;
    public string SelectPage;
    public string theme;
    public string ruleDescription;
    public string symbolTheme;
    public string cardBG;
    public string furyBarBG;
    public string bgMusic;
    public string chapterName;
    public string intro;
    public string outro;

    // a number to identify the common cardLayout
    public int[] layoutOptions;
    public int poolSize;
    public int upCardSymbolNum;
    public int downCardSymbolNum;
    public int scoreParaBase;
    public int scoreParaIncrease;
    public int difficultAngleMin;
    public int difficultAngleMax;
    public float difficultSizeMin;
    public float difficultSizeMax;
    public float difficultFlip;
    public float percentRefillForDuplication;
    public float percentAiRefillForDuplication;
    public float percentHave2Matchable;
    public float percentDuplicateWhenSwitch;

    public int TwoPairWeight;
    public int ThreePairWeight;
    public int FourPairWeight;

    /*dynamically changed*/
    public string ruleName;
    public string ruleIcon;
    public int refreshNumber;

    // FOR GAME MODE & RULES
    public int limitationTime;
    public int limitationStep;
    public bool isClassic;
    public int classicScore;
    public bool hasLastHurrah;

    public int missionId = -1;
    public int needPlayerLever;
    public int oneStarScore;
    public int twoStarScore;
    public int threeStarScore;
    public int combo3Num;
    public int combo4Num;

    /// <summary>
    /// Starts as an empty dictionary, so it is not null unless reassigned. Its value type,
    /// UnityEngine.Object, also fits GoalData instances.
    /// </summary>
    public Dictionary<EExtraGoal, UnityEngine.Object> extraGoalDic = new Dictionary<EExtraGoal, UnityEngine.Object>();

    //for Fury mode
    public string furyType;
    public float furyChargePerSymbol;   //per symbol, not combo
    public float furySuperChargePerSymbol;
    public float furyChargeTarget;
    public float furyNormalSpeed;
    public float furyFurySpeed;
    public float furySoreFactor;
    public float furyEliminateNumber;   //percent
    public int furyExtremeCombo;

    //for Survival mode
    public float survivalIncreaseTimePerSymbol;
    public float survivalIncreaseStepPerSymbol;

    // FOR TIME LIMIT GAME MODE
    public int[] trickType;
    public float trickStart;
    public float[] trickChance;
    public float noTrickChange;
    public float trickLength;
    public float symbolStart;
    public float symbolDuration;

    // FOR PVP
    public string opponentDobbleID;
    public int opponentLevel = 1;

    // FOR SHOP USE
    public int cost = 1;

    /// <summary>
    /// Unlike extraGoalDic, this has no initializer and stays null until assigned.
    /// </summary>
    public Dictionary<int, int> rewards;

    //for PVP AI
    //AI eliminate symbol difficulty
    public float aiPveSimDuelpoint = -1;
    //for PVP AI prefer dobbles
    public string[] preferDobbleIDs;
    public int[] preferDobbleLevels;
    //for PVP AI power up dobbles
    public string[] preferPowerIDs;
    public int[] preferPowerLevels;

    /// <summary>
    /// DobbleGameMode.SurvivalAddTimeCalculator overwrites this from game config before using it as
    /// an exponent, so this default only lasts until the first survival time bonus.
    /// </summary>
    public float powFactor = 2.0f;
    //for Rules mode
    public float PKChance = -1;

    public string[] otherHints;
    public BattleUiData battleUiData = new BattleUiData();
    public EChallengeType challengeType;

    /// <summary>
    /// Checks the highest threshold first, and the first match wins. With thresholds 100, 200 and
    /// 300, a score of 250 fails the three-star check and returns 2, while a score of 50 returns 0.
    /// If the thresholds are not ascending, the higher tier still takes precedence.
    /// </summary>
    public int GetStar(int score)
    {
        if (score >= threeStarScore)
            return 3;
        else if (score >= twoStarScore)
            return 2;
        else if (score >= oneStarScore)
            return 1;
        else
            return 0;
    }

    public override string ToString()
    {
        // Only chapter and level go into the text, so two battles in the same slot print the same.
        return string.Format("chapter: {0} level: {1}", chapter, level);
    }

}

/// <summary>
/// In this file Object resolves to UnityEngine.Object, which lets a GoalData be stored as a value
/// in BattleData.extraGoalDic.
/// </summary>
public class GoalData : Object
{
    public int goalCount;
    public int currentCount;
    public Vector3 pos;
    public string name;
    public float generatePercent;
    public int combType;

    public string icon { get; set; }
    /// <summary>
    /// Becomes true once currentCount reaches goalCount. For example, goalCount 5 with currentCount
    /// 5 gives true, and a goalCount of 0 counts as achieved from the start.
    /// </summary>
    public bool isAchieved
    {
        get
        {
            return currentCount >= goalCount ? true : false;
        }
    }
}

public class PVPThemeData
{
    public int id;
    public string symbolName;
    public string chapterName;
    public string inGameBG;
    public string PVPItemBG;
}
