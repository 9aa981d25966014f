/*
 * Animates a lucky-symbol icon. Setting isLucky to true places the icon at SkillImgPos at min_size
 * and shows it. Through isScaling it then tweens toward its parent's transform while growing to
 * max_size, followed by a looping ping-pong scale. Setting isLucky to false cancels those tweens
 * and, if the icon is active, shrinks it to zero before Init hides it. Eliminate instead grows and
 * spins the icon while FixedUpdate fades its alpha, and Init resets it at the end.
 */
using UnityEngine;

public class DobbleSkillLuckSymbolIconCtrl : MonoBehaviour
{
    private const float eliminate_duration = 0.5f;

    [SerializeField]
    private SpriteRenderer _icon;

    /// <summary>
    /// 呼吸动画幅度最小值
    /// </summary>
    [SerializeField]
    public Vector3 min_size;

    /// <summary>
    /// 呼吸动画幅度最大值
    /// </summary>
    [SerializeField]
    public Vector3 max_size;

    /// <summary>
    /// 常态颜色
    /// </summary>
    [SerializeField]
    public Color default_color;

    /// <summary>
    /// 激活颜色
    /// </summary>
    [SerializeField]
    public Color big_color;

    [SerializeField]
    [Range(0, 5)]
    private float scale_duration = 0.5f;
    /// <summary>
    /// 触发时图案到达外圈的持续时间
    /// </summary>
    [SerializeField]
    [Range(0, 5)]
    private float move_from_icon_to_symbol_duration = 0.5f;

    /// <summary>
    /// Target scale and local rotation for the 0.5 s elimination tweens.
    /// </summary>
    public readonly Vector3 eliminate_size = new Vector3(4, 4, 4);
    public readonly Vector3 eliminate_rotate = new Vector3(0, 0, 179);

    private Vector3 skillImgPos;
    public Vector3 SkillImgPos
    {
        get
        {
            return skillImgPos;
        }
        set
        {
            skillImgPos = value;
        }
    }

    private float _timer;
    private bool _theta;
    private bool _isLucky;
    /// <summary>
    /// LeanTween ids for the looping scale, the move and the grow tweens, kept so that isScaling
    /// can cancel them.
    /// </summary>
    private int animationID_1;
    private int animationID_2;
    private int animationID_3;
    private bool _isScaling;
    private bool _isEliminating;
    private Color _eliminateStartColor;

    public bool isLucky
    {
        get
        {
            return _isLucky;
        }
        set
        {
            _isLucky = value;
            // Setting isLucky also switches isScaling to the same value, which starts or cancels
            // the tweens.
            isScaling = _isLucky;

            if (_isLucky)
            {
                transform.localScale = min_size;
                transform.position = skillImgPos;
                gameObject.SetActive(true);
            }
            else
            {
                if (gameObject.activeInHierarchy)
                {
                    // Init runs when the shrink completes, restoring scale, rotation and colour
                    // and deactivating the object.
                    LeanTween.scale(gameObject, Vector3.zero, scale_duration).setEase(LeanTweenType.easeOutExpo).setOnComplete(Init);
                }
            }
        }
    }

    public bool isScaling
    {
        get
        {
            return _isScaling;
        }

        set
        {
            _isScaling = value;
            if (_isScaling)
            {
                //跳动
                animationID_2 = LeanTween.move(gameObject, transform.parent.transform, move_from_icon_to_symbol_duration).uniqueId;
                animationID_3 = LeanTween.scale(gameObject, max_size, move_from_icon_to_symbol_duration).uniqueId;
                // Delayed by the move duration, so the loop begins once the move and grow tweens
                // end.
                animationID_1 = LeanTween.scale(gameObject, min_size, scale_duration).setLoopPingPong().setDelay(move_from_icon_to_symbol_duration).uniqueId;
            }
            else
            {
                LeanTween.cancel(animationID_1);
                LeanTween.cancel(animationID_2);
                LeanTween.cancel(animationID_3);
            }
        }
    }

    public void Init()
    {
        _timer = 0;
        _theta = true;
        _isEliminating = false;
        IconInitSetting();
    }

    private void IconInitSetting()
    {
        transform.localScale = min_size;
        transform.localRotation = Quaternion.Euler(Vector2.zero);
        _icon.color = default_color;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Turning isScaling off cancels the breathing tweens. The colour at this moment becomes the
    /// fade's start, and the rotation tween calls Init when it completes.
    /// </summary>
    public void Eliminate()
    {
        LeanTween.scale(gameObject, eliminate_size, 0.5f);
        LeanTween.rotateLocal(gameObject, eliminate_rotate, 0.5f).setOnComplete(Init);
        _timer = 0;
        _isEliminating = true;
        isScaling = false;
        _eliminateStartColor = _icon.color;
    }

    private void FixedUpdate()
    {
        if (_isEliminating)
        {
            // Fade progress over 0.5 s, which Color.Lerp clamps at 1. For example, at _timer 0.25
            // the alpha is halfway between its start value and 0. Inside FixedUpdate,
            // Time.deltaTime gives the fixed timestep.
            float timerDivideTime = _timer / 0.5f;

            _icon.color = Color.Lerp(_eliminateStartColor, new Color(_icon.color.r, _icon.color.g, _icon.color.b, 0), timerDivideTime);

            _timer += Time.deltaTime;
        }
    }
}
