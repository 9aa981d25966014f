/*
 * A dialog whose panel grows from zero to full scale over half a second when it starts. The close
 * button and the escape key both run OnClickClose, and analytics logs the screen on enable and
 * disable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDialogReload : UIBase
{
	public Button CloseBtn;
	public GameObject Panel;

	public event Callback OnCloseClick;

	private void Start()
	{
		CloseBtn.onClick.AddListener(OnClickClose);
		Panel.transform.localScale = Vector3.zero;
		LeanTween.scale(Panel, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutExpo);
	}

	protected override void OnEnable()
	{
		AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.NA);
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.NA);
	}

	protected override void OnEscape()
	{
		OnClickClose();
	}

	public override void Open(object userData)
	{
		base.Open(userData);
		UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_REFRESH_LOADING;
	}

	public override void Close()
	{
		base.Close();
	}

	/// <summary>
	/// Subscribers are notified before the click sound plays and the dialog is closed through
	/// UIManager.
	/// </summary>
	private void OnClickClose()
	{
		if (OnCloseClick != null)
		{
			OnCloseClick();
		}
		AudioManager.Instance.PlaySFX("SFX_Button", 1);
		UIManager.instance.Close(this);
	}
}
