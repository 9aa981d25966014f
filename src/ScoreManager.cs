using System.Collections.Generic;
using UnityEngine;

// The battle's scores. A combo of n symbols scores the sum of scoreParaBase + i * scoreParaIncrease (i = 0..n-1),
// times the fury, score master, luck and gamble factors, plus the golden finger bonus for each symbol after the first.
public class ScoreManager : MonoBehaviour
{
    [SerializeField]
    private UISymbolComboScoreGroup symbolComboScoreGroup;

    private int totalScore;
    private int aiTotalScore;
    private readonly List<int> aiSymbolScores = new List<int>();
    private float gambleFactor = 1f;
    private float aiGambleFactor = 1f;

    public float ScoreMasterBonusFactor { get; set; }
    public float AiScoreMasterBonusFactor { get; set; }
    public float LuckFactor { get; set; }
    public float AiLuckFactor { get; set; }
    public int GoldenFingerBonusScore { get; set; }
    public int AiGoldenFingerBonusScore { get; set; }
    public int dobbleActivationCount;

    // combo size -> times the player made it
    public Dictionary<int, int> gameplayComboStorage = new Dictionary<int, int>();

    private void Awake()
    {
        EventDispatcher.Instance.RegistEventListener("AddClassicScoreEvent", OnAddClassicScore);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveEventListener("AddClassicScoreEvent", OnAddClassicScore);
    }

    public void InitScoreManager()
    {
        totalScore = 0;
        aiTotalScore = 0;
        aiSymbolScores.Clear();
        gambleFactor = 1f;
        aiGambleFactor = 1f;
        ScoreMasterBonusFactor = 1f;
        AiScoreMasterBonusFactor = 1f;
        LuckFactor = 1f;
        AiLuckFactor = 1f;
        GoldenFingerBonusScore = 0;
        AiGoldenFingerBonusScore = 0;
        dobbleActivationCount = 0;
        gameplayComboStorage.Clear();
        symbolComboScoreGroup.ResetAllUISymbolComboScores();
    }

    public int GetTotalScore()
    {
        return totalScore;
    }

    public int GetAiTotalScore()
    {
        return aiTotalScore;
    }

    public UISymbolComboScoreGroup GetSymbolComboScoreGroup()
    {
        return symbolComboScoreGroup;
    }

    private List<int> SymbolScores(int symbolNum, float factor, int goldenFingerBonus)
    {
        BattleData battleData = BattleManager.Instance.battleData;
        List<int> scores = new List<int>(symbolNum);
        for (int i = 0; i < symbolNum; i++)
        {
            float score = (battleData.scoreParaBase + i * battleData.scoreParaIncrease) * factor;
            scores.Add(Mathf.RoundToInt(score) + (i > 0 ? goldenFingerBonus : 0));
        }
        return scores;
    }

    // The player's combo: scored at once.
    public void CalculateScore(List<GameObject> eliminateSymbolList, bool isFurying, int extraScore, bool isGoldenFinger, float furyFactor,
        bool isFrozenTime)
    {
        int symbolNum = eliminateSymbolList.Count;
        if (symbolNum == 0)
        {
            return;
        }
        float factor = (isFurying ? furyFactor : 1f) * ScoreMasterBonusFactor * LuckFactor * gambleFactor;
        int comboScore = extraScore;
        foreach (int score in SymbolScores(symbolNum, factor, isGoldenFinger ? GoldenFingerBonusScore : 0))
        {
            comboScore += score;
        }
        totalScore += comboScore;
        int count;
        gameplayComboStorage.TryGetValue(symbolNum, out count);
        gameplayComboStorage[symbolNum] = count + 1;
        symbolComboScoreGroup.ShowComboScore(symbolNum, comboScore);
    }

    // The AI's combo: each symbol's score is added as AiScoreUpdate reaches it.
    public void AiCalculateScore(List<Symbol> aiEliminateSymbolList, bool isAiFurying, int extraScore, bool isAiGoldenFinger, float aiFuryFactor,
        bool isAiFrozenTime, bool isScoreLose)
    {
        aiSymbolScores.Clear();
        if (isScoreLose)
        {
            return;
        }
        float factor = (isAiFurying ? aiFuryFactor : 1f) * AiScoreMasterBonusFactor * AiLuckFactor * aiGambleFactor;
        aiSymbolScores.AddRange(SymbolScores(aiEliminateSymbolList.Count, factor, isAiGoldenFinger ? AiGoldenFingerBonusScore : 0));
        if (aiSymbolScores.Count > 0)
        {
            aiSymbolScores[0] += extraScore;
        }
    }

    public void AiScoreUpdate(int index)
    {
        if (index >= 0 && index < aiSymbolScores.Count)
        {
            aiTotalScore += aiSymbolScores[index];
        }
    }

    private void OnAddClassicScore(EventBase eb)
    {
        totalScore += Mathf.RoundToInt((int)eb.eventValue * ScoreMasterBonusFactor * LuckFactor * gambleFactor);
        int count;
        gameplayComboStorage.TryGetValue(1, out count);
        gameplayComboStorage[1] = count + 1;
    }

    public void AiClassicCalculateScore()
    {
        aiTotalScore += Mathf.RoundToInt(BattleManager.Instance.battleData.classicScore * AiScoreMasterBonusFactor * AiLuckFactor * aiGambleFactor);
    }

    // The scores, stars, combos and goals reached of the battle now.
    public void FillGameResult(GameResult result, StarRank starRank)
    {
        result.gameScoreResult = new GameScoreResult();
        result.gameScoreResult.totalScore = totalScore;
        result.gameScoreResult.aiTotalScore = aiTotalScore;
        result.rankLevel = starRank.GetRankLevel(totalScore);
        result.starCount = BattleManager.Instance.battleData.GetStar(totalScore);
        result.gameplayComboStorage = new Dictionary<int, int>(gameplayComboStorage);
        UnityEngine.Object goal;
        if (BattleManager.Instance.battleData.extraGoalDic.TryGetValue(EExtraGoal.ITEM, out goal))
        {
            result.itemCount = ((GoalData)goal).currentCount;
        }
        if (BattleManager.Instance.battleData.extraGoalDic.TryGetValue(EExtraGoal.COMBO, out goal))
        {
            result.combCount = ((GoalData)goal).currentCount;
        }
    }

    public void EnableSkillGamble(float factor, DobbleSkillBuffParas buffParas)
    {
        if (buffParas != null && buffParas.isAi)
        {
            aiGambleFactor = factor;
        }
        else
        {
            gambleFactor = factor;
        }
    }

    public void DisableSkillGamble(DobbleSkillBuffParas buffParas)
    {
        if (buffParas != null && buffParas.isAi)
        {
            aiGambleFactor = 1f;
        }
        else
        {
            gambleFactor = 1f;
        }
    }
}
