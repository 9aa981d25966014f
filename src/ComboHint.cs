/*
 * Turns combo sizes and goal progress into a combo hint type. It keeps that type until
 * ResetComboType or Init clears it, and asks GlobalUIHint to pop up the matching image using three
 * timings read from BattleConfigs. Callers judge first with either JudgeImageHintType overload and
 * then call ShowComboHint.
 */
using UnityEngine;

public class ComboHint {

    protected EComboHintType currentImageHintType;
    public EComboHintType CurrHintType { get { return currentImageHintType; } }

    /* combo left */
    protected int comboLeftCount;

    private float PopupImageTextTimeStart = 0.3f;
    private float PopupImageTextTimeStay = 1f;
    private float PopupImageTextTimeLeave = 0.5f;

    public ComboHint()
    {
        Init();
    }

    public void Init()
    {
        currentImageHintType = EComboHintType.NONE;

        // Distance from the goal that triggers COMBO_LEFT; it is also the count passed to the
        // popup.
        comboLeftCount = 5;

        // Each timing field's initializer is handed in by ref as its value before the config
        // lookup.
        BattleConfigs.TryGetValue("PopupImageTextTimeStart", ref PopupImageTextTimeStart);
        BattleConfigs.TryGetValue("PopupImageTextTimeStay", ref PopupImageTextTimeStay);
        BattleConfigs.TryGetValue("PopupImageTextTimeLeave", ref PopupImageTextTimeLeave);
    }

    /// <summary>
    /// Reset image type and effect after round over.
    /// </summary>
    public void ResetComboType()
    {
        currentImageHintType = EComboHintType.NONE;
    }

    /// <summary>
    /// Judge if the type hint as combo.
    /// </summary>
    /// <param name="eliSymbolNum">currently combo count</param>
    public void JudgeImageHintType(int eliSymbolNum)
    {
        // Sizes below 5 leave the previous type untouched. A size of 4 still raises the count
        // bubble below.
        if (eliSymbolNum == 5)
        {
            currentImageHintType = EComboHintType.GOOD;
        }
        else if (eliSymbolNum == 6)
        {
            currentImageHintType = EComboHintType.NICE;
        }
        else if (eliSymbolNum == 7)
        {
            currentImageHintType = EComboHintType.GREAT;
        }
        else if (eliSymbolNum >= 8)
        {
            currentImageHintType = EComboHintType.AMAZING;
        }
        
        if (eliSymbolNum >= 4)
            MonoSingleton<BubbleManager>.instance.ComboCountBubble(eliSymbolNum);
    }

    /// <summary>
    /// Judge combo condition
    /// </summary>
    /// <param name="eliSymbolNum"></param>
    /// <param name="gd"></param>
    public void JudgeImageHintType(int eliSymbolNum, GoalData gd)
    {
        // Counts the current step as already done. With goal 10 and 4 counted, preCount is 5 and
        // left is 5, so COMBO_LEFT is set. With 9 counted, preCount is 10 and COMBO_ALL is set.
        int preCount = gd.currentCount + 1;
        // hint: FINISH will occur first then will occur combo
        if (preCount == gd.goalCount)
        {
            currentImageHintType = EComboHintType.COMBO_ALL;
        }

        int left = gd.goalCount - preCount;
        if (left == comboLeftCount)
        {
            currentImageHintType = EComboHintType.COMBO_LEFT;
        }
    }

    public void ShowComboHint(Sprite comboSprite)
    {
        // NONE means nothing was judged since the last reset, so no popup is shown.
        if (currentImageHintType != EComboHintType.NONE)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowComboHint(currentImageHintType, comboSprite, GlobalUIHint.EHintTextPos.CENTER,
            PopupImageTextTimeStart, PopupImageTextTimeStay, PopupImageTextTimeLeave, comboLeftCount, true);
        } 
    }
}
