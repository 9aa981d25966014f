/*
 * Queues gold rush event messages and daily mission messages, then slides each one in and out, the
 * event list first and the daily mission list second, each with its own title. OnShow starts this
 * unless a tutorial is running or a run is already going, and the object hides itself once both
 * lists are done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

public class UIControlEventTaskMessage : UIBase
{
	[SerializeField]
	private RectTransform _rtfRoot;

	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private Text _txtMessage;

	[SerializeField]
	private Image _imgMessage;

	private bool isRunning;
	private bool isFinish;

	void OnEnable ()
	{

	}

	/// <summary>
	/// Deactivating the object stops its coroutines, so clearing isRunning lets the next OnShow
	/// start again.
	/// </summary>
	void OnDisable ()
	{
		isRunning = false;
	}

	List<string> _messages = new List<string> ();
	List<string> _dailyMissionMsg = new List<string> ();

	public void SetMessage (List<string> message)
	{
		if (message != null) {
			_messages.AddRange (message);
		}
	}

	public void SetDailyMission (List<string> messages)
	{
		if (messages != null) {
			_dailyMissionMsg.AddRange (messages);
		}

	}

	public void OnShow ()
	{
		if (TutorialManager.instance.IsInTutorial) {return;}
		if (!isRunning) {
			gameObject.SetActive (true);
			StartCoroutine (Show ());
		}

	}

	/// <summary>
	/// Waits on isFinish between the two lists. RunShowMessages clears the flag before its first
	/// yield, or sets it at once for an empty list, so each wait sees the right value.
	/// </summary>
	public IEnumerator Show ()
	{
		isRunning = true;
		StartCoroutine (RunShowMessages (_messages, LocalizationManager.Get ("LOC_EVENT_GOLDRUSH")));
		while (!isFinish) {
			yield return null;
		}
		StartCoroutine (RunShowMessages (_dailyMissionMsg, LocalizationManager.Get ("LOC_DM_TITLE")));
		while (!isFinish) {
			yield return null;
		}
		isRunning = false;
		gameObject.SetActive (false);
	}

	private IEnumerator RunShowMessages (List<string> messages, string title)
	{
		isFinish = false;
		if (messages != null && messages.Count > 0) {
			_txtTitle.text = title;
			gameObject.SetActive (true);
			CanvasGroup cvgroup = _rtfRoot.GetComponent<CanvasGroup> ();
			// Each message starts one panel height up, slides to 0 in 0.5 s and stays until 3 s
			// have passed. It then leaves in 0.3 s, followed by a 0.4 s wait: about 3.4 s per
			// message.
			for (int i = 0; i < messages.Count; i++) {
				_rtfRoot.anchoredPosition = new Vector2 (0, _rtfRoot.sizeDelta.y);
				_txtMessage.text = messages [i];
				LeanTween.moveLocalY (_rtfRoot.gameObject, 0, 0.5f).setEase (LeanTweenType.easeInSine);


				yield return new WaitForSeconds (3f);
				LeanTween.moveLocalY (_rtfRoot.gameObject, _rtfRoot.sizeDelta.y, 0.3f).setEase (LeanTweenType.easeOutQuad);
				yield return new WaitForSeconds (0.4f);
			}
			messages.Clear ();
		}
		isFinish = true;
		yield break;
	}
}
