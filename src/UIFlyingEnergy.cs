/*
 * Animates an energy icon from a start to an end position in three tween stages, each started when
 * the previous one finishes: Appear, Move, Disappear, then the object destroys itself. Meanwhile
 * the spent amount text rises and fades, and Flying reports the absolute amount spent to
 * analytics. Flying must be called first, because it sets the positions, moveTime, the canvas
 * group and the image transform that the stages use.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0414
public class UIFlyingEnergy : MonoBehaviour
{
    [SerializeField]
    private GameObject _imgEnergy;
    [SerializeField]
    private Text _spendNum;

    private CanvasGroup numCanvasGroup; 
	private RectTransform imgRT;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private int _energySpend;

	private const float appearTime = 0.3f; 
	private const float disappearTime = 0.3f;
	private float moveTime;

	private readonly Vector3 scale_big = new Vector3(1.5f, 1.5f, 1.5f);
	private readonly Vector3 scale_middle = new Vector3(1.2f, 1.2f, 1.2f);
	private readonly Vector3 scale_small = new Vector3(0.8f, 0.8f, 0.8f);

	private readonly Vector3 text_move = new Vector3(0f, 70f, 0f);
	private const float text_fade_time = 0.3f;

	private readonly Vector3 left_offset_point = new Vector3(-1, 0.5f, 0);
	private const float move_ease_control_offset = 1f;

    public void Flying(Vector3 startPosition, Vector3 endPosition, int energySpend, float flyTime)
    {
        _startPosition = startPosition;
        _endPosition = endPosition;
        _energySpend = energySpend;

        transform.localScale = Vector3.one;
        transform.position = _startPosition;
		// The flight time is split between the stages: a flyTime of 1.2 gives moveTime 1.2 - 0.3 -
		// 0.3 - 0.05 = 0.55.
		moveTime = flyTime - appearTime - disappearTime - 0.05f;
		_spendNum.text = energySpend.ToString();
		numCanvasGroup = _spendNum.GetComponent<CanvasGroup>();
		imgRT = _imgEnergy.GetComponent<RectTransform>();
        Appear();

        // Analytics here - Total energy spent per user
        AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.AddEnergySpent, Mathf.Abs(energySpend));
        AnalyticsLogger.instance.StartCoroutine(AnalyticsLogger.instance.StartSyncLtdHeader());
    }

	private void Appear()
    {
		Vector3 startPosition = _imgEnergy.transform.position;

        // The appear curve ends 1 unit left and 0.5 units up from the icon's current world
        // position.
        var endPos = startPosition + left_offset_point;

        // 两侧控制点
        var ctrlRight = new Vector3(startPosition.x, startPosition.y + 0.2f, 0); 

        var offset = new Vector3(endPos.x + 0.5f, endPos.y, 0);
		LTBezierPath path = new LTBezierPath (
							new Vector3[]{ _imgEnergy.transform.position, offset, ctrlRight, endPos });
		LeanTween.move( _imgEnergy, path, appearTime).setEase(LeanTweenType.easeInCirc);
		// This 0.3 scale-up matches appearTime, and its completion starts Move.
		LeanTween.scale(imgRT, scale_big, 0.3f).setOnComplete(Move);
		// The text rises 70 local units over moveTime + 0.6, fading in over 0.3 and starting to
		// fade out after moveTime.
		LeanTween.moveLocal (_spendNum.gameObject, _spendNum.transform.localPosition + text_move, moveTime + 0.6f);
		LeanTween.alphaCanvas(numCanvasGroup, 1f, text_fade_time);
		LeanTween.alphaCanvas (numCanvasGroup, 0f, text_fade_time).setDelay (moveTime);
    }

	private void Move()
    {
		Vector3 startPosition = _imgEnergy.transform.position;
        var endPosLeft = new Vector3(startPosition.x - 2.5f, startPosition.y - 0.2f, 0);

        // This control point lies 1 unit left of and 1 unit above the end, bending the flight
        // before it lands on _endPosition.
        var endPos = new Vector3(_endPosition.x - move_ease_control_offset, _endPosition.y + move_ease_control_offset, 0);

		LTBezierPath path = new LTBezierPath (
							new Vector3[]{ _imgEnergy.transform.position, endPos, endPosLeft , _endPosition });
		LeanTween.move(_imgEnergy, path, moveTime)
		         .setOnComplete(Disappear)
                 .setEase(LeanTweenType.easeOutCirc);
		LeanTween.scale( imgRT, scale_middle, moveTime);

    }

	private void Disappear()
    {
		// The bounce shrink to 0.8 ends by scheduling destruction one second later.
		LeanTween.scale(imgRT, scale_small, disappearTime).setOnComplete(DestroyFlying).setEase(LeanTweenType.easeOutBounce);
    }

    private void DestroyFlying()
    {
        Destroy(gameObject, 1f);
    }
}
