/*
 * Builds and manages one card of symbols for a battle. InitCard must run first: it takes
 * BattleData, chooses a layout, computes symbol positions and creates the fire, blackhole and
 * punch effects. Symbol objects come from GetASymbolGameObject, which reuses this card's backup
 * list, then the controller's shared pool, and only then instantiates a prefab. cardRandomPool
 * holds candidate symbol IDs, and symbolMatchedList records symbols whose IDs also sit on the
 * controller's symbolListA. Punch, Shake and the frame-driven Update jitter the card and silence
 * one side's skill for five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Card : MonoBehaviour
{
    [SerializeField]
    protected SpriteRenderer bg;
    [SerializeField]
    protected GameObject shadow;
    public int cardIndex;
    [HideInInspector]
    public int symbolMaxNum;
    protected PosType cardPosType;
    [HideInInspector]
    public BattleData battleData;
    /// <summary>
    /// Live symbol objects on this card; ResetCard and InitCard move them into symbolBackupList for
    /// reuse.
    /// </summary>
    public List<GameObject> symbolList = new List<GameObject>(8);
    /// <summary>
    /// Slots filled by GenerateCardPosType from the chosen layout, the radius and the symbol count.
    /// </summary>
    public List<Vector2> symbolLocalPositions = new List<Vector2>(8);
    /// <summary>
    /// Candidate symbol IDs, filled by InitRandomPool with the first randomMax entries of
    /// BattleConfigs.symbolIDList.
    /// </summary>
    public List<int> cardRandomPool = new List<int>(60);
    /// <summary>
    /// Symbols on this card whose IDs also appear in cardController.symbolListA, rebuilt by
    /// UpdateMatchedSymbol.
    /// </summary>
    public List<Symbol> symbolMatchedList = new List<Symbol>(8);
    public Dictionary<int, SymbolValue> SymbolValueDicBySymbolId = new Dictionary<int, SymbolValue>(8);
    /// <summary>
    /// Default only; InitCard overwrites it with battleData.poolSize.
    /// </summary>
    [HideInInspector]
    public int randomMax = 51;
    /// <summary>
    /// Radius passed to SymbolPosCalculator when laying out the symbol slots.
    /// </summary>
    [HideInInspector]
    public float cardRadius = 2.4f;
    /// <summary>
    /// Detached symbol objects waiting to be reused; GetASymbolGameObject takes from the front of
    /// this list before trying any other source.
    /// </summary>
    protected List<GameObject> symbolBackupList = new List<GameObject>();
    protected List<Vector2> innerVList = new List<Vector2>();
    private string sortingLayer;
    private string vfxSortingLayer;
    /// <summary>
    /// The four diagonal nudges of 0.1 units that Shake picks from.
    /// </summary>
    private List<Vector3> basicVList = new List<Vector3>(4);
    /// <summary>
    /// Jitter targets appended by Shake and read in order by Update.
    /// </summary>
    private List<Vector3> randomVList = new List<Vector3>();
    protected GameObject symbolPrefab;
    public GameObject FireVFX;
    public GameObject BlackholeVFX;
    public GameObject PunchVFX;
    /// <summary>
    /// Turns on the per-frame jitter in Update; Shake sets it, and it is cleared after four outward
    /// steps.
    /// </summary>
    public bool UpdateSwitch;
    private Vector3 oriPos;
    private Vector3 destPos;
    private int curIndex;
    private float updateTimer = 0.05f;
    private bool isMoveOutward = true;

    /// <summary>
    /// While switched on, each frame alternates between one of randomVList's offset positions and
    /// oriPos, so the card visibly shakes; curIndex counts the outward steps.
    /// </summary>
    private void Update()
    {
        if (!UpdateSwitch) return;
        // Four outward steps end the shake: the counter and switch are cleared, so later frames
        // return at the first check.
        if (curIndex == 4)
        {
            curIndex = 0;
            UpdateSwitch = false;
            transform.localPosition = oriPos;
        }
        if (isMoveOutward)
        {
            isMoveOutward = false;
            this.transform.localPosition = randomVList[curIndex];
            curIndex++;
        }
        else
        {
            isMoveOutward = true;
            this.transform.localPosition = oriPos;
        }
    }

    /// <summary>
    /// Must run before any other method that reads battleData or the effect objects. It finds the
    /// bg and shadow children when they are not wired in the Inspector, copies the pool size and
    /// symbol count from battleData, and moves existing symbols into symbolBackupList so the next
    /// generation reuses them instead of instantiating new ones.
    /// </summary>
    public virtual void InitCard(BattleData _battleData, int _cardIndex)
    {
        if (bg == null)
        {
            bg = transform.FindChild("bg").GetComponent<SpriteRenderer>();
        }
        if (shadow == null)
        {
            shadow = transform.FindChild("shadow").gameObject;
        }
        // Symbols are placed at z -1, so this keeps the shadow at a larger z than both the card
        // face and its symbols.
        shadow.transform.localPosition = new Vector3(0, 0, 0.5f);
        this.cardIndex = _cardIndex;
        this.battleData = _battleData;
        this.randomMax = this.battleData.poolSize;
        this.symbolMaxNum = this.battleData.upCardSymbolNum;

        if (symbolList.Count > 0)
        {
            for (int i = 0; i < symbolList.Count; i++)
            {
                this.symbolBackupList.Add(this.symbolList[i]);
            }
        }
        this.symbolList.Clear();
        this.symbolMatchedList.Clear();
        this.cardRandomPool.Clear();
        destPos = transform.localPosition;
        // The four nudges (±0.1, ±0.1) that Shake picks its offsets from.
        Vector3 ve1 = new Vector3(0.1f, 0.1f, 0);
        basicVList.Add(ve1);
        ve1 = new Vector3(-0.1f, 0.1f, 0);
        basicVList.Add(ve1);
        ve1 = new Vector3(-0.1f, -0.1f, 0);
        basicVList.Add(ve1);
        ve1 = new Vector3(0.1f, -0.1f, 0);
        basicVList.Add(ve1);
        // The layout must be chosen after battleData and symbolMaxNum are set, because both feed
        // the position calculation.
        GenerateCardPosType();
        if (symbolPrefab == null)
        {
            this.symbolPrefab = Resources.Load("Prefabs/symbol") as GameObject;
        }
        // Each effect is created once per card and parented to it, so it moves and scales with the
        // card.
        if (FireVFX == null)
        {
            var fireVFX = Resources.Load("Prefabs/fire_ring_2") as GameObject;
            FireVFX = Instantiate(fireVFX);
            FireVFX.transform.SetParent(transform);
            FireVFX.transform.localScale = Vector3.one;
            FireVFX.transform.localPosition = Vector3.zero;
            FireVFX.SetActive(false);
            // The fire ring's scale follows the card relative to 0.9: a card scaled 0.9 gives 1,
            // and a card scaled 0.72 gives 0.8.
            float scale = this.transform.localScale.x / 0.9f;
            FireVFX.transform.localScale = scale * Vector3.one;
            FireVFX.transform.FindChild("shandian").localScale = scale * Vector3.one;
            FireVFX.transform.FindChild("glow").localScale = scale * Vector3.one;
        }
        if (BlackholeVFX == null)
        {
            var blackholeVFX = Resources.Load("Prefabs/blackhole_big") as GameObject;
            BlackholeVFX = Instantiate(blackholeVFX);
            BlackholeVFX.transform.SetParent(transform);
            BlackholeVFX.transform.localScale = Vector3.one;
            BlackholeVFX.transform.localPosition = Vector3.zero;
            BlackholeVFX.SetActive(false);
            float scale = this.transform.localScale.x;
            BlackholeVFX.transform.localScale = Vector3.one * scale;
            BlackholeVFX.transform.GetChild(0).transform.localScale = Vector3.one * scale;
        }
        if (PunchVFX == null)
        {
            var punch = Resources.Load("Prefabs/quantou 1") as GameObject;
            PunchVFX = Instantiate(punch);
            PunchVFX.transform.SetParent(transform);
            PunchVFX.transform.localPosition = Vector3.zero;
            PunchVFX.SetActive(false);
            float scale = this.transform.localScale.x;
            // The punch effect is 0.6 of the card scale, so a card at scale 1 gives 0.6, while its
            // glow child keeps the full card scale.
            PunchVFX.transform.localScale = Vector3.one * scale * 0.6f;
            PunchVFX.transform.FindChild("glow").localScale = Vector3.one * scale;
        }
    }
    public void SwitchFire(bool b)
    {
        FireVFX.SetActive(b);
    }
    /// <summary>
    /// Saves the current spot as the rest position and appends five jitter targets, each one oriPos
    /// plus a basicVList nudge. Random.Range with ints excludes its upper bound, so at i = 4 the
    /// index is 0–3, and at i = 1 or 0 it is 0.
    /// </summary>
    public void Shake()
    {
        oriPos = this.transform.localPosition;
        for (int i = 4; i >= 0; i--)
        {
            int j = Random.Range(0, i);
            randomVList.Add(oriPos + basicVList[j]);
        }
        UpdateSwitch = true;
    }
    public void SwitchBlackhole(bool b)
    {
        BlackholeVFX.SetActive(b);
    }
    /// <summary>
    /// With isAi true, the uiDobbleCharacter side is stunned and SilenceSkill is called; otherwise
    /// the uiAiDobbleCharacter side is stunned and SilenceOppoSkill is called. DelayResumeCooling,
    /// given the same flag, lifts that silence after five seconds, and the card shakes.
    /// </summary>
    public void Punch(Symbol symbol, bool isAi)
    {
        if (isAi)
        {
            MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.uiDobbleCharacter.GetStunned();
            MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.SilenceSkill();
        }
        else
        {
            MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.uiAiDobbleCharacter.GetStunned();
            MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.SilenceOppoSkill();
        }
        this.StartCoroutine(DelayResumeCooling(isAi));
        Shake();
        // Symbols are children of this card, as PunchVFX is, so copying the symbol's local
        // position places the effect over that symbol.
        PunchVFX.transform.localPosition = symbol.transform.localPosition;
        PunchVFX.SetActive(true);
        this.StartCoroutine(DelayHidePunch());
    }
    IEnumerator DelayHidePunch()
    {
        yield return new WaitForSeconds(1);
        PunchVFX.SetActive(false);
    }
    /// <summary>
    /// Gets the same flag as Punch, so the silence it lifts is the one Punch applied.
    /// </summary>
    IEnumerator DelayResumeCooling(bool isAi)
    {
        yield return new WaitForSeconds(5);
        if (isAi)
        {
            MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.RelieveSilenceSkill();
        }
        else
        {
            MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.RelieveOppoSilenceSkill();
        }
    }

    /// <summary>
    /// Picks a layout from battleData.layoutOptions, whose entries are 1-based, and computes
    /// symbolLocalPositions for it. With no options, Random.Range(0, 3) picks 0, 1 or 2. With
    /// options {2, 3}, posNum is 1 or 2, which gives TWO_IN_MIDDLE or THR_IN_MIDDLE.
    /// </summary>
    protected void GenerateCardPosType()
    {
        int posNum;
        if (this.battleData.layoutOptions == null)
        {
            posNum = Random.Range(0, 3);
        }
        else
        {
            if (this.battleData.layoutOptions.Length == 1)
            {
                posNum = this.battleData.layoutOptions[0] - 1;
            }
            else
            {
                int index = Random.Range(0, this.battleData.layoutOptions.Length);
                posNum = this.battleData.layoutOptions[index] - 1;
            }
        }
        switch (posNum)
        {
            case 0:
                this.cardPosType = PosType.ONE_IN_MIDDLE;
                break;
            case 1:
                this.cardPosType = PosType.TWO_IN_MIDDLE;
                break;
            case 2:
                this.cardPosType = PosType.THR_IN_MIDDLE;
                break;
            // Any option outside 1–3 falls back to a single symbol in the middle.
            default:
                this.cardPosType = PosType.ONE_IN_MIDDLE;
                break;
        }
        this.symbolLocalPositions = SymbolPosCalculator.GeneratePosByType(this.cardPosType, this.cardRadius, this.symbolMaxNum, this.innerVList);
	}

	/// <summary>
	/// These three generate methods are empty in Card; they are virtual so that a derived card can
	/// supply the generation.
	/// </summary>
	public virtual void GenerateSymbolsFromPool(List<int> referCardRandomPool, bool shouldRemoveFromPool = true, List<SymbolDuplicateAvator> duplicateAvatorList = null, bool isRecordMathced = false)
	{
	}
	public virtual void GenerateDuplicateSymbols(int matchPairNum, List<SymbolDuplicateAvator> duplicateAvatorList, List<int> referCardRandomPool, bool shouldRemoveFromPool = true,List<Symbol> matchedList = null, bool isRecordMatched = false)
	{
	}
	public virtual void GenerateDuplicateSymbolsByWeights(int matchPairNum, float weightPower, List<SymbolDuplicateAvator> duplicateAvatorList, List<int> referCardRandomPool, bool shouldRemoveFromPool = true,List<Symbol> matchedList = null, bool isRecordMatched = false)
	{
	}

    /// <summary>
    /// Applies random difficulty: a rotation within [difficultAngleMin, difficultAngleMax], a size
    /// within the size range, and a horizontal mirror with probability difficultFlip. For example,
    /// a difficultFlip of 0.25 mirrors about one symbol in four by negating the x scale.
    /// </summary>
    protected void initSymbolState(GameObject symbolGO, int posIndex)
    {
        float difficultAngle = Random.Range(this.battleData.difficultAngleMin, this.battleData.difficultAngleMax);
        float difficultSize = Random.Range(this.battleData.difficultSizeMin, this.battleData.difficultSizeMax);
        symbolGO.transform.Rotate(new Vector3(0, 0, 1), difficultAngle);
        bool isFlip = (Random.Range(0f, 1f) < this.battleData.difficultFlip) ? true : false;
        int flipVal = (isFlip) ? -1 : 1;
        symbolGO.transform.localScale = new Vector3(flipVal * difficultSize, difficultSize, 1f);
    }

    /// <summary>
    /// Uses the symbol and effect layer names last stored by SetupSortingOrder; symbolLocalPos is
    /// local to the card.
    /// </summary>
    public GameObject GenerateSymbolGOByID(int symbolID, Vector2 symbolLocalPos)
    {
        bool isReused = false;
        GameObject symbolGO = GetASymbolGameObject(ref isReused);
        symbolGO.name = "Symbol" + symbolID.ToString();
        Symbol symbol = symbolGO.GetComponent<Symbol>();
        symbol.transform.parent = gameObject.transform;
        // Parenting first lets the local position put the symbol in this card's own space, in
        // front of it at z -1.
        symbol.transform.localPosition = new Vector3(symbolLocalPos.x, symbolLocalPos.y, -1);
        symbol.transform.localScale = Vector3.one;
        symbol.InitSymbol(symbolID, this.battleData.symbolTheme, this.cardIndex, isReused, BattleManager.Instance.symbolSpriteSet);
        symbol.SetupSortingLayer(sortingLayer, vfxSortingLayer);
        return symbolGO;
    }
    /// <summary>
    /// Moves an existing symbol onto this card. Unlike GenerateSymbolGOByID, it sets a world
    /// position and passes isReused as false to InitSymbol.
    /// </summary>
    public void ChangeCard(Symbol symbol, Vector2 symbolLocalPos)
    {
        symbol.transform.parent = gameObject.transform;
        symbol.transform.position = new Vector3(symbolLocalPos.x, symbolLocalPos.y, -1);
        symbol.transform.localScale = Vector3.one;
        symbol.InitSymbol(symbol.symbolID, this.battleData.symbolTheme, this.cardIndex, false, BattleManager.Instance.symbolSpriteSet);
        symbol.SetupSortingLayer(sortingLayer, vfxSortingLayer);
    }
    /// <summary>
    /// Works the same way as GenerateSymbolGOByID, except that pos is a world position rather than
    /// a local one.
    /// </summary>
    public GameObject GenerateSymbolGoByPos(int symbolID, Vector2 pos)
    {
        bool isReused = false;
        GameObject symbolGO = GetASymbolGameObject(ref isReused);
        symbolGO.name = "Symbol" + symbolID.ToString();
        Symbol symbol = symbolGO.GetComponent<Symbol>();
        symbol.transform.parent = gameObject.transform;
        symbol.transform.position = new Vector3(pos.x, pos.y, -1);
        symbol.transform.localScale = Vector3.one;
        symbol.InitSymbol(symbolID, this.battleData.symbolTheme, this.cardIndex, isReused, BattleManager.Instance.symbolSpriteSet);
        symbol.SetupSortingLayer(sortingLayer, vfxSortingLayer);
        return symbolGO;
    }

    /// <summary>
    /// Overload for placing a symbol with a different card index and explicit layers, instead of
    /// this card's stored ones.
    /// </summary>
    public GameObject GenerateSymbolGOByID(int symbolID, Vector2 symbolLocalPos, int cardIndex, string sortingLayer, string vfxSortingLayer)
    {
        bool isReused = false;
        GameObject symbolGO = GetASymbolGameObject(ref isReused);
        symbolGO.name = "Symbol" + symbolID.ToString();
        Symbol symbol = symbolGO.GetComponent<Symbol>();
        symbol.transform.parent = gameObject.transform;
        symbol.transform.localPosition = new Vector3(symbolLocalPos.x, symbolLocalPos.y, -1);
        symbol.transform.localScale = Vector3.one;
        symbol.InitSymbol(symbolID, this.battleData.symbolTheme, cardIndex, isReused, BattleManager.Instance.symbolSpriteSet);
        symbol.SetupSortingLayer(sortingLayer, vfxSortingLayer);
        return symbolGO;
    }

    /// <summary>
    /// Tries sources in order: this card's backup list, then the first child of the controller's
    /// shared symbolPool, then a new prefab instance. A pooled object stays in symbolPool until the
    /// caller re-parents it to the card, which removes it from the pool's children, so the next
    /// call gets a different object.
    /// </summary>
    protected virtual GameObject GetASymbolGameObject(ref bool isReused)
    {
        GameObject go = null;
        if (symbolBackupList.Count > 0)
        {
            go = symbolBackupList[0];
            symbolBackupList.RemoveAt(0);
            isReused = true;
        }
        else
        {
            if ((BattleManager.Instance.cardController != null) && (BattleManager.Instance.cardController.symbolPool.transform.childCount > 0))
            {
                go = BattleManager.Instance.cardController.symbolPool.transform.GetChild(0).gameObject;
                isReused = true;
            }
            else
            {
                go = Instantiate(this.symbolPrefab);
                isReused = false;
            }
        }
        return go;
    }
    /// <summary>
    /// Same randomisation as the other overload, except that size and flip go through
    /// Symbol.SetScale, and objects without a Symbol get only the rotation.
    /// </summary>
    protected void initSymbolState(GameObject symbolGO)
    {
        float difficultAngle = Random.Range(this.battleData.difficultAngleMin, this.battleData.difficultAngleMax);
        symbolGO.transform.Rotate(Vector3.forward, difficultAngle);
        float difficultSize = Random.Range(this.battleData.difficultSizeMin, this.battleData.difficultSizeMax);
        bool isFlip = (Random.Range(0f, 1f) < this.battleData.difficultFlip) ? true : false;
        int flipVal = (isFlip) ? -1 : 1;
        Symbol symbol = symbolGO.GetComponent<Symbol>();
        if (symbol != null)
        {
            symbol.SetScale(flipVal, difficultSize);
        }
    }
    /// <summary>
    /// symbolList must not be empty: Random.Range(0, 0) returns 0, and indexing an empty list
    /// throws.
    /// </summary>
    public GameObject GetRandomSymbolFromList()
    {
        int index = Random.Range(0, this.symbolList.Count);
        GameObject symbolGO = this.symbolList[index];
        return symbolGO;
    }
    /// <summary>
    /// Fills the pool with the first randomMax IDs, so BattleConfigs.symbolIDList must hold at
    /// least that many.
    /// </summary>
    public virtual void InitRandomPool()
    {
        this.cardRandomPool.Clear();
        for (int i = 0; i < this.randomMax; i++)
        {
            this.cardRandomPool.Add(BattleConfigs.symbolIDList[i]);
        }
    }
    /// <summary>
    /// Does the same fill, then removes every ID already shown on anotherList. For example, 51 pool
    /// IDs with 4 and 9 on anotherList leaves 49, as long as both IDs are among the 51.
    /// </summary>
    public virtual void InitRandomPool(List<GameObject> anotherList)
    {
        this.cardRandomPool.Clear();
        for (int i = 0; i < this.randomMax; i++)
        {
            this.cardRandomPool.Add(BattleConfigs.symbolIDList[i]);
        }
        for (int i = 0; i < anotherList.Count; i++)
        {
            int symbolID = anotherList[i].GetComponent<Symbol>().symbolID;
            if (this.cardRandomPool.Contains(symbolID))
            {
                this.cardRandomPool.Remove(symbolID);
            }
        }
    }

    public virtual void CleanMatchedSymbolForCard0()
    {
        this.symbolMatchedList.Clear();
    }

    /// <summary>
    /// Rebuilds symbolMatchedList from scratch by comparing every symbol ID here with every ID on
    /// the controller's symbolListA. If this card holds 3, 8 and 12 and symbolListA holds 8, 12 and
    /// 20, the result is the Symbols for 8 and 12. The Contains check keeps a symbol from being
    /// added twice when symbolListA repeats an ID.
    /// </summary>
    public virtual void UpdateMatchedSymbol()
    {
        this.symbolMatchedList.Clear();
        CardController cardController = BattleManager.Instance.cardController;
        List<Symbol> symbolList = new List<Symbol>(8);
        for (int i = 0; i < this.symbolList.Count; i++)
        {
            symbolList.Add(this.symbolList[i].GetComponent<Symbol>());
        }
        for (int j = 0; j < cardController.symbolListA.Count; j++)
        {
            for (int i = 0; i < symbolList.Count; i++)
            {
                if (symbolList[i].symbolID == cardController.symbolListA[j].GetComponent<Symbol>().symbolID)
                {
                    if (!symbolMatchedList.Contains(symbolList[i]))
                    {
                        this.symbolMatchedList.Add(symbolList[i]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Drops the first copy of each of this card's IDs from cardRandomPool; List.Remove ignores IDs
    /// that are already absent.
    /// </summary>
    public void RemoveExistSymbolFromCardRandomPool()
    {
        for (int i = 0; i < this.symbolList.Count; i++)
        {
            int symbolID = this.symbolList[i].GetComponent<Symbol>().symbolID;
            this.cardRandomPool.Remove(symbolID);
        }
    }
    /// <summary>
    /// Clears hints and hands every symbol to symbolBackupList, so the next GetASymbolGameObject
    /// call reuses it.
    /// </summary>
    public void ResetCard()
    {
        foreach (var symbol in symbolList)
        {
            symbol.GetComponent<Symbol>().DestroyHint();
            this.symbolBackupList.Add(symbol);
        }
        symbolList.Clear();
    }
    public GameObject GetShadow()
    {
        return this.shadow;
    }
    /// <summary>
    /// Stores the symbol and effect layer names for symbols created later, then sets layers in an
    /// order where later loops override earlier ones. Every child sprite, symbols included, first
    /// gets the card layer; symbols then get their own layer; the fire ring is set to Default, the
    /// blackhole to the card layer and the punch to the effect layer. FireVFX, BlackholeVFX and
    /// PunchVFX must already exist, so InitCard has to run first.
    /// </summary>
    public void SetupSortingOrder(string cardSortingLayer, string symbolSortingLayer, string vfxSortingLayer)
    {
        this.sortingLayer = symbolSortingLayer;
        this.vfxSortingLayer = vfxSortingLayer;
        foreach (SpriteRenderer spriteRenderer in this.GetComponentsInChildren<SpriteRenderer>())
        {
            spriteRenderer.sortingLayerID = SortingLayer.NameToID(cardSortingLayer);
            spriteRenderer.sortingLayerName = cardSortingLayer;
        }
        foreach (ParticleSystem particleSystem in this.GetComponentsInChildren<ParticleSystem>())
        {
            particleSystem.GetComponent<Renderer>().sortingLayerID = SortingLayer.NameToID(vfxSortingLayer);
            particleSystem.GetComponent<Renderer>().sortingLayerName = vfxSortingLayer;
        }
        foreach (GameObject symbolGO in symbolList)
        {
            symbolGO.GetComponent<Symbol>().SetupSortingLayer(symbolSortingLayer, vfxSortingLayer);
        }
        foreach (ParticleSystem particleSystem in FireVFX.GetComponentsInChildren<ParticleSystem>())
        {
            particleSystem.GetComponent<Renderer>().sortingLayerID = SortingLayer.NameToID("Default");
            particleSystem.GetComponent<Renderer>().sortingLayerName = "Default";
        }
        foreach (ParticleSystem particleSystem in BlackholeVFX.GetComponentsInChildren<ParticleSystem>())
        {
            particleSystem.GetComponent<Renderer>().sortingLayerID = SortingLayer.NameToID(cardSortingLayer);
            particleSystem.GetComponent<Renderer>().sortingLayerName = cardSortingLayer;
        }
        foreach (ParticleSystem particleSystem in PunchVFX.GetComponentsInChildren<ParticleSystem>())
        {
            particleSystem.GetComponent<Renderer>().sortingLayerID = SortingLayer.NameToID(vfxSortingLayer);
            particleSystem.GetComponent<Renderer>().sortingLayerName = vfxSortingLayer;
        }
    }
    /// <summary>
    /// Output looks like "Card0, contain: {3, 17}, matched: {17}."; the Remove calls strip the
    /// trailing ", " after the last ID.
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(80);
        stringBuilder.Append(this.gameObject.name);
        if (this.symbolList.Count > 0)
        {
            stringBuilder.Append(", contain: {");
            for (int i = 0; i < this.symbolList.Count; ++i)
            {
                stringBuilder.Append(this.symbolList[i].GetComponent<Symbol>().symbolID.ToString());
                stringBuilder.Append(", ");
            }
            stringBuilder.Remove(stringBuilder.Length - 2, 2);
            stringBuilder.Append("}");
        }
        if (this.symbolMatchedList.Count > 0)
        {
            stringBuilder.Append(", matched: {");
            for (int i = 0; i < this.symbolMatchedList.Count; ++i)
            {
                stringBuilder.Append(this.symbolMatchedList[i].GetComponent<Symbol>().symbolID.ToString());
                stringBuilder.Append(", ");
            }
            stringBuilder.Remove(stringBuilder.Length - 2, 2);
            stringBuilder.Append("}");
        }
        stringBuilder.Append(".");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Tints the background to 79% grey and sets isWaitingTimeBonus on every symbol;
    /// SetCardNormalColor undoes both.
    /// </summary>
    public void SetCardGrey()
    {
        this.bg.color = new Color(0.79f, 0.79f, 0.79f);
        Symbol symbol = null;
        
        for (int i = 0; i < this.symbolList.Count; ++i)
        {
            symbol = this.symbolList[i].GetComponent<Symbol>();
            if (!symbol.isWaitingTimeBonus)
            {
                symbol.isWaitingTimeBonus = true;
            }
        }
    }

    public void SetCardNormalColor()
    {
        this.bg.color = new Color(1f, 1f, 1f);

        Symbol symbol = null;
        for (int i = 0; i < this.symbolList.Count; ++i)
        {
            symbol = this.symbolList[i].GetComponent<Symbol>();
            
            if (symbol.isWaitingTimeBonus)
            {
                symbol.isWaitingTimeBonus = false;
            }
        }
    }
    /// <summary>
    /// Counts the symbols with this ID: 0 when the ID is absent, and more than 1 if the card holds
    /// duplicates.
    /// </summary>
    public int HasThisSymbolCount(int id)
    {
        var result = 0;
        foreach (var symbol in symbolList)
        {
            if(symbol.GetComponent<Symbol>().symbolID == id)
            {
                result++;
            }
        }
        return result;
    }
}
