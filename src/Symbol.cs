using UnityEngine;
using UnityEngine.EventSystems;

// One symbol on a card (prefab "Prefabs/symbol"): its id, its card, its state; a tap on it is judged by the card controller.
public class Symbol : MonoBehaviour, IPointerDownHandler
{
    public enum ESymbolState
    {
        IDLE,
        WRONGCLICKED,
        TIMESUP,
        ELIMINATING,
    }

    public delegate void OnSymbolEliminate(Symbol symbol, bool inChain, int sequence, bool isLastSymbol);
    public static event OnSymbolEliminate onSymbolEliminate;
    public delegate void OnSymbolAction(Symbol symbol);
    public static event OnSymbolAction onSymbolFlyCompleted;
    public static event OnSymbolAction onSymbolSpawn;

    // The symbol sets draw each symbol in one of six colours, in id order.
    private const int ICON_COLOR_NUM = 6;

    [SerializeField]
    protected SpriteRenderer icon;
    [SerializeField]
    protected GameObject hintVFX;
    [SerializeField]
    protected GameObject classicMatchVFX;

    public int symbolID;
    public int cardIndex;

    public bool isWaitingTimeBonus;
    public bool isLucky;
    public Vector3 LuckySkillImgPos { get; set; }
    public bool isLinked;
    public bool IsBornBySkill { get; set; }
    public bool IsPlayerClicked { get; set; }
    public bool IsColorTrick { get; private set; }

    public ESymbolState SymbolState { get; set; }
    public string SymbolSortingLayer { get; private set; }
    public string VFXSortingLayer { get; private set; }

    public int SymbolIconColor
    {
        get { return ((symbolID % ICON_COLOR_NUM) + ICON_COLOR_NUM) % ICON_COLOR_NUM; }
    }

    protected const float eliminateTime = 0.2f;
    protected float moveTime = 0.5f;
    private Material normalMaterial;

    public void InitSymbol(int id, string theme, int cardIndex, bool isReused, SpriteSet spriteSet)
    {
        symbolID = id;
        this.cardIndex = cardIndex;
        gameObject.tag = "symbol";
        gameObject.SetActive(true);
        SymbolState = ESymbolState.IDLE;
        isWaitingTimeBonus = false;
        isLucky = false;
        isLinked = false;
        IsBornBySkill = false;
        IsPlayerClicked = false;
        IsColorTrick = false;
        transform.localRotation = Quaternion.identity;
        icon.color = Color.white;
        icon.sprite = spriteSet != null ? spriteSet[theme + "_" + id] : null;
        DestroyHint();
        classicMatchVFX.SetActive(false);
        SetBattleConfigs();
        if (onSymbolSpawn != null)
        {
            onSymbolSpawn(this);
        }
    }

    public void SetBattleConfigs()
    {
        BattleConfigs.TryGetValue<float>("SymbolMoveTime", ref moveTime);
    }

    public void SetupSortingLayer(string symbolSortingLayer, string vfxSortingLayer)
    {
        SymbolSortingLayer = symbolSortingLayer;
        VFXSortingLayer = vfxSortingLayer;
        if (symbolSortingLayer != null)
        {
            icon.sortingLayerName = symbolSortingLayer;
        }
    }

    public void SetScale(int flip, float size)
    {
        transform.localScale = new Vector3(flip * size, size, 1f);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (MonoSingleton<GlobleStateController>.instance.currentState != GlobleStateController.GameStates.ENABLE_INPUT
            || BattleManager.Instance.gameState != BattleManager.EGameState.INGAME)
        {
            return;
        }
        if (BattleManager.Instance.cardControllerClassic != null)
        {
            BattleManager.Instance.cardControllerClassic.TryToMatchSymbol(this);
        }
        else if (BattleManager.Instance.cardController != null)
        {
            IsPlayerClicked = true;
            BattleManager.Instance.cardController.TryToEliminateSymbol(this);
        }
    }

    public void ShowHint()
    {
        hintVFX.SetActive(true);
    }

    public void DestroyHint()
    {
        hintVFX.SetActive(false);
    }

    public void ShowClassicMatchVFX()
    {
        classicMatchVFX.SetActive(true);
    }

    public void AiShowClassicMatchVFX()
    {
        classicMatchVFX.SetActive(true);
    }

    public void DestroyClassicMatchVFX()
    {
        classicMatchVFX.SetActive(false);
    }

    public void AiDestroyClassicMatchVFX()
    {
        classicMatchVFX.SetActive(false);
    }

    public void MoveBetweenCards(Vector3 targetPos)
    {
        MoveTo(targetPos);
    }

    public void AiMoveBetweenCards(Vector3 targetPos)
    {
        MoveTo(targetPos);
    }

    private void MoveTo(Vector3 targetPos)
    {
        LeanTween.cancel(gameObject);
        LeanTween.move(gameObject, targetPos, moveTime).setEase(LeanTweenType.easeOutCirc).setOnComplete(() =>
        {
            if (onSymbolFlyCompleted != null)
            {
                onSymbolFlyCompleted(this);
            }
        });
    }

    // Played on each symbol of a combo in turn; the last one tells the card controller that the elimination is over.
    public void EliminateSymbol(int eliminateNum, bool inChain, int sequence, bool isLastSymbol, ComboVFXLevel vfxLevel, bool isExtra = false)
    {
        PlayElimination(inChain, sequence, isLastSymbol, false);
    }

    public void AiEliminateSymbol(int eliminateNum, bool inChain, int sequence, bool isLastSymbol)
    {
        PlayElimination(inChain, sequence, isLastSymbol, true);
    }

    private void PlayElimination(bool inChain, int sequence, bool isLastSymbol, bool isAi)
    {
        SymbolState = ESymbolState.ELIMINATING;
        DestroyHint();
        if (onSymbolEliminate != null)
        {
            onSymbolEliminate(this, inChain, sequence, isLastSymbol);
        }
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.zero, eliminateTime).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            DestroySymbol(true);
            if (!isLastSymbol || !BattleManager.IsActive)
            {
                return;
            }
            CardController cardController = BattleManager.Instance.cardController;
            if (cardController == null)
            {
                return;
            }
            if (isAi)
            {
                cardController.AiOnEliminateLastSymbolComplete();
            }
            else
            {
                cardController.OnEliminateLastSymbolComplete();
            }
        });
    }

    public void CastColorTrick(Color color)
    {
        IsColorTrick = true;
        icon.color = color;
    }

    public void ResetSymbolColor()
    {
        IsColorTrick = false;
        icon.color = Color.white;
    }

    public void ChangeSpiralMaterial()
    {
        normalMaterial = icon.sharedMaterial;
        icon.material = new Material(Shader.Find("Sprites/Spiral"));
    }

    public void UpdateSpiralMaterial(float spiralStrength)
    {
        icon.material.mainTextureOffset = new Vector2(spiralStrength, 0f);
    }

    public void ResetMaterial()
    {
        icon.material = normalMaterial;
    }

    // The recover power's spiral (its material set by the power): the symbol shrinks away; the power pools it after.
    public void DestroyWithSpiral()
    {
        LeanTween.scale(gameObject, Vector3.zero, eliminateTime);
    }

    // Back to the battle's symbol pool for reuse, or gone.
    public void DestroySymbol(bool toPool)
    {
        LeanTween.cancel(gameObject);
        if (toPool && BattleManager.IsActive && BattleManager.Instance.symbolPool != null)
        {
            gameObject.SetActive(false);
            gameObject.tag = "Untagged";
            transform.SetParent(BattleManager.Instance.symbolPool.transform, false);
            transform.localScale = Vector3.one;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
