/*
 * Recolours battle symbols for the length of one trick. On cast it shows the background cover and
 * applies the manager's filter colour to a random share of the symbols in both symbol lists. It
 * then hooks the symbol spawn event, so symbols spawned later can be filtered too, at half the
 * chance. InitTrick must run first, since it copies the cover, probability and colour from the
 * TrickManager. DestroyTrick, also reached through InterruptTrick, hides the cover, resets every
 * symbol still in both lists and unhooks the spawn handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrickColorFilter : Trick
{
    /// <summary>
    /// Fallback probability for out-of-range input, and the multiplier applied to the chance for
    /// symbols spawned while the trick runs.
    /// </summary>
    protected const float probabilityFactor = 0.5f;
    protected float symbolFilteredProbability;
    protected Color symbolFilteredColor;
    private GameObject backgroundCover;
    protected Material symbolGreyMaterial;

    public float SymbolFilteredProbability
    {
        get { return symbolFilteredProbability; }
        set
        {
            // Accepts 0 to 1 inclusive; any other value, such as 1.2 or -0.1, is replaced by 0.5
            // and logged.
            if (value >= 0.0f && value <= 1.0f)
            {
                symbolFilteredProbability = value;
            }
            else
            {
                symbolFilteredProbability = probabilityFactor;
                Debug.LogError("TrickColorFilter.cs:DestroyTrick()-->Wrong SymbolFiltedNum: " + value.ToString());
            }
        }
    }

    void Awake()
    {
        this.symbolGreyMaterial = Resources.Load("Material/SpriteGreyMaterial") as Material;
    }

    #region overriders
    #region public
    public override void InitTrick(TrickManager manager)
    {
        base.InitTrick(manager);

        backgroundCover = manager.backgroundCover;

        SymbolFilteredProbability = manager.SymbolFilteredProbability;
        symbolFilteredColor = manager.SymbolFilteredColor;
    }

    public override void DestroyTrick()
    {
        base.DestroyTrick();

        backgroundCover.SetActive(false);

        // Destroyed Unity objects compare as false, so the checks skip them.
        foreach (GameObject sO in BattleManager.Instance.cardController.symbolListA)
        {
            if (sO)
            {
                sO.GetComponent<Symbol>().ResetSymbolColor();
            }
        }
        foreach (GameObject sO in BattleManager.Instance.cardController.symbolListB)
        {
            if (sO)
            {
                sO.GetComponent<Symbol>().ResetSymbolColor();
            }
        }

        // Matches the subscription made at the end of CastTrick; without it, later spawns would
        // keep being recoloured after the trick ends.
        Symbol.onSymbolSpawn -= OnSymbolSpawnColorFilterTrick;
    }

    public override void InterruptTrick()
    {
        base.InterruptTrick();

        DestroyTrick();
    }
    #endregion
    #region protected

    protected override void CastTrick()
    {
        AudioManager.Instance.PlaySFX("SFX_SHADOW");
        base.CastTrick();

        backgroundCover.SetActive(true);
        // Both lists are merged so one loop rolls once per symbol across the two sides.
        List<GameObject> tmp = new List<GameObject>();
        tmp.AddRange(BattleManager.Instance.cardController.symbolListA);
        tmp.AddRange(BattleManager.Instance.cardController.symbolListB);
        Symbol symbol = null;
        foreach (GameObject s in tmp)
        {
            if (!s)
                continue;
            symbol = s.GetComponent<Symbol>();
            bool isActived = !symbol.IsColorTrick;
            // Symbols that already carry a colour trick are left alone; any other symbol is
            // filtered when its roll is at or below the probability, so 0.6 filters about 60%.
            if (s && isActived && Random.Range(0.0f, 1.0f) <= symbolFilteredProbability)
            {
                symbol.CastColorTrick(symbolFilteredColor);
            }
        }

        Symbol.onSymbolSpawn += OnSymbolSpawnColorFilterTrick;
    }
    /// <summary>
    /// Runs for each symbol spawned while the trick is active. A spawned symbol without a colour
    /// trick is filtered with half the cast chance (0.6 becomes 0.3); one that already has a colour
    /// trick is reset instead.
    /// </summary>
    protected virtual void OnSymbolSpawnColorFilterTrick(Symbol symbol)
    {
        bool isActived = !symbol.IsColorTrick;
        if (symbol && isActived)
        {
            if (Random.Range(0.0f, 1.0f) <= symbolFilteredProbability * probabilityFactor)
            {
                symbol.CastColorTrick(symbolFilteredColor);
            }
        }
        else
        {
            symbol.ResetSymbolColor();
        }
    }
    #endregion
    #endregion
}
