/*
 * Animates a UI button on touch. Pressing shrinks it and tints every child Image and Text, and
 * releasing restores the recorded colors and plays a short bounce. A click flashes an overlay and
 * blocks further clicks while the flash runs. Press and release share widgetColors, which holds
 * each widget's color from before the tint, and the isEnableClick flag gates all three pointer
 * handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CuteButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
{
	private Button button;

	[SerializeField]
	private CanvasGroup onClickOverlayCanvasGroup;
	[SerializeField]
	private float shakeAmplitudeFactor = 1f;
	[SerializeField]
	private float shakeSpeed = 1f;

	[SerializeField]
	private Color onClickTintColor = Color.white;

	private bool isEnableClick = true;

	/// <summary>
	/// Keyed by RectTransform. It is filled on pointer down and emptied on pointer up, so only
	/// widgets tinted by the latest press get their colors restored.
	/// </summary>
	private Dictionary<RectTransform, Color> widgetColors = new Dictionary<RectTransform, Color>();

	private void Start()
	{
		this.button = base.GetComponent<Button>();
	}

	private void Update()
	{
	}
	/// <summary>
	/// Needs an Image on this GameObject, whose color is reset to white each time the object is
	/// enabled.
	/// </summary>
	private void OnEnable()
	{
		base.GetComponent<Image>().color = Color.white;
	}

	public void Shake()
	{
		// Four chained scale tweens overshoot and settle. With both factors at 1, the scale goes
		// to 1.03 over 0.1s, 0.98 over 0.08s, 1.01 over 0.06s, then 1 over 0.04s, and a shakeSpeed
		// of 2 halves every duration.
		LeanTween.scale(base.gameObject, Vector3.one * (1 + shakeAmplitudeFactor * 0.03f), 0.1f / shakeSpeed).setOnComplete(() =>
		{
			LeanTween.scale(base.gameObject, Vector3.one * (1 - shakeAmplitudeFactor * 0.02f), 0.08f / shakeSpeed).setOnComplete(() =>
			{
				LeanTween.scale(base.gameObject, Vector3.one * (1 + shakeAmplitudeFactor * 0.01f), 0.06f / shakeSpeed).setOnComplete(() =>
				{
					LeanTween.scale(base.gameObject, Vector3.one * 1, 0.04f / shakeSpeed);
				});
			});
		});
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (this.button != null && this.button.interactable && this.isEnableClick && MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
		{
			LeanTween.scale(base.gameObject, Vector3.one * 0.95f, 0.25f);
			foreach (Image image in base.GetComponentsInChildren<Image>())
			{
				widgetColors[image.rectTransform] = image.color;
				// Color multiplication is per channel, so the default white tint leaves colors
				// unchanged, while a tint of (0.8, 0.8, 0.8, 1) turns (1, 0.5, 0.5, 1) into (0.8,
				// 0.4, 0.4, 1).
				LeanTween.color(image.rectTransform, image.color * onClickTintColor, 0.25f);
			}
			foreach (Text text in base.GetComponentsInChildren<Text>())
			{
				widgetColors[text.rectTransform] = text.color;
				LeanTween.colorText(text.rectTransform, text.color * onClickTintColor, 0.25f);
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (this.button != null && this.button.interactable && this.isEnableClick)
		{
			Shake();
		}
		
		if(isEnableClick && MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
		{
			foreach (Image image in base.GetComponentsInChildren<Image>())
			{
				if (widgetColors.ContainsKey(image.rectTransform))
				{
					LeanTween.color(image.rectTransform, widgetColors[image.rectTransform], 0.25f);
				}
			}
			foreach (Text text in base.GetComponentsInChildren<Text>())
			{
				if (widgetColors.ContainsKey(text.rectTransform))
				{
					LeanTween.colorText(text.rectTransform, widgetColors[text.rectTransform], 0.25f);
				}
			}
			widgetColors.Clear();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (this.button != null && this.button.interactable && this.isEnableClick && MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
		{
			// Unity raises pointer-up before click, so the bounce and the color restore run before
			// clicks are locked. Clicks stay locked for about 0.45s of overlay fade, or until
			// SetClick(true) is called when no overlay is assigned.
			isEnableClick = false;
			if (onClickOverlayCanvasGroup != null)
			{
				LeanTween.alphaCanvas(onClickOverlayCanvasGroup, 1f, 0.1f).setOnComplete(() =>
				{
					LeanTween.alphaCanvas(onClickOverlayCanvasGroup, 0f, 0.25f).setDelay(0.1f).setOnComplete(() =>
					{
						isEnableClick = true;
					});
				});
			}
		}
	}

	public void SimulateClick()
	{
		isEnableClick = false;
		if (onClickOverlayCanvasGroup != null)
		{
			LeanTween.alphaCanvas(onClickOverlayCanvasGroup, 1f, 0.1f).setOnComplete(() =>
			{
				LeanTween.alphaCanvas(onClickOverlayCanvasGroup, 0f, 0.25f).setDelay(0.1f).setOnComplete(() =>
				{
					isEnableClick = true;
				});
			});
		}
	}

    IEnumerator CoroutineSimulateClick()
	{
		OnPointerClick(null);
		yield return new WaitForSeconds(0.1f);
		OnPointerDown(null);
		yield return new WaitForSeconds(0.1f);
		OnPointerUp(null);
	}

    public void SetClick(bool click)
    {
        isEnableClick = click;
    }
}
