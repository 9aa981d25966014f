/*
 * Shows one newly unlocked dobble character or power per dialog instance, taken from the front of
 * static queues that other dialogs fill. Start takes the next dobble, or the next power when no
 * dobble is queued. SetupUI clears the display container, and DelaySetupUI then fills the titles
 * and description and adds either an animated character model or a power icon. The OK button only
 * responds one second after Start; for a dobble it first opens UIDialogPreview and waits for its
 * got-it button. GreatBtnFuntion then opens a fresh instance while either queue has entries,
 * handing onAllUnlockedShown forward, or else invokes it, and closes this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogNewUnlocked : UIBase
{
	[SerializeField]
	private GameObject prefab;
	[SerializeField]
	private Text dialogTitle;
	[SerializeField]
	private RectTransform unlockedContainer;
	[SerializeField]
	private Text unlockedTitle;
	[SerializeField]
	private RectTransform tfDobbleSkillInfo;
	[SerializeField]
	private Text unlockedDobbleSkillTitle;
	[SerializeField]
	private Text unlockedDobbleSkillDesc;
	[SerializeField]
	private RectTransform tfPowerSkillInfo;
	[SerializeField]
	private Text unlockedPowerSkillDesc;

	private SpriteSet powerIconSet;
	private string powerIconPath = "PowerIcon";
	/// <summary>
	/// Each dialog instance removes one entry from these queues, so they hold the unlocks still to
	/// be shown.
	/// </summary>
	public static List<string> newDobbles = new List<string>();
	public static List<string> newPowers = new List<string>();

	/// <summary>
	/// Handed to the next instance in the chain and cleared here, so it is invoked once, by the
	/// instance that finds both queues empty.
	/// </summary>
	public System.Action onAllUnlockedShown;

	/// <summary>
	/// Stays false until DelayEnableOKBtn has waited a second, and GreatBtnFuntion clears it again.
	/// </summary>
	private bool isAvailableClick = false;
    private bool isDobble = false;

    DobbleCharacterProperty _currentDobbleProperty;

	[SerializeField] private Button btnOk;

	/// <summary>
	/// Empty override, so the back key does nothing while this dialog is shown.
	/// </summary>
	protected override void OnEscape()
	{

	}

	protected override void OnEnable()
	{
		AudioManager.Instance.PlaySFX("SFX_POPUP", 1f, false);
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	public override void Open (object userData)
	{
		base.Open (userData);
		UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_NEW_POWER;
	}

	public override void Close()
	{
		base.Close();
	}

	private void SetupUI(string itemName)
	{
		// Destroy is deferred, so counting down over an unchanging childCount removes every child;
		// waiting to the end of the frame in DelaySetupUI lets those removals finish before new
		// content goes in.
		for (int i = unlockedContainer.childCount - 1; i >= 0; i--)
		{
			Destroy(unlockedContainer.GetChild(i).gameObject);
		}
		StartCoroutine(DelaySetupUI(itemName));
	}

	IEnumerator DelaySetupUI(string itemName)
	{
		yield return new WaitForEndOfFrame();
        if (UIManager.instance.IsOpen("UISceneCollection")
             && UIManager.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.isActiveAndEnabled)
        {
            // Tells listeners the dialog is visible only while the collection scene's dobble panel
            // is active; GreatBtnFuntion sends false under the same check.
            EventDispatcher.Instance.DispatchEvent("UnlockDialogVisible", true);
        }

        DobbleSkillProperty dsp = null;
		// The name is tried first as a character, using its first own skill, then as a power; both
		// cases look up the level 1 entry of that skill. If neither matches, dsp stays null,
		// nothing is shown and isDobble keeps its prior value.
		if (DobbleDataManager.instance.dobbleCharacterDictionary.ContainsKey(itemName))
		{
            _currentDobbleProperty = DobbleDataManager.instance.dobbleCharacterDictionary[itemName];
			int skillId = _currentDobbleProperty.ownSkillID[0];
			Skill_ID_Level sil = new Skill_ID_Level(skillId, 1);
			dsp = DobbleDataManager.instance.dobblePowerUpDictionary[sil];
            isDobble = true;
        }
        else if (DobbleDataManager.instance.dobblePowerDictionary.ContainsKey(itemName))
        {
            int skillId = DobbleDataManager.instance.dobblePowerDictionary[itemName];
            Skill_ID_Level sil = new Skill_ID_Level(skillId, 1);
            dsp = DobbleDataManager.instance.dobblePowerUpDictionary[sil];
            isDobble = false;
        }

        Debugger.Log("itemName = " + itemName);
        if (dsp != null)
        {
            Debugger.Log("dsp != null");
            if (DobbleDataManager.instance.dobbleCharacterDictionary.ContainsKey(itemName))
            {
                tfDobbleSkillInfo.gameObject.SetActive(true);
                tfPowerSkillInfo.gameObject.SetActive(false);

                dialogTitle.text = LocalizationManager.Get("LOC_NEWDOBBLE");
                unlockedTitle.text = LocalizationManager.Get(DobbleDataManager.instance.dobbleCharacterDictionary[itemName].name);

                unlockedDobbleSkillTitle.text = LocalizationManager.Get(dsp.name);
                unlockedDobbleSkillDesc.text = LocalizationManager.Get(dsp.description);

                GameObject dobbleAsset = ResourceManager.instance.GetAsset<GameObject>(
                    DobbleDataManager.instance.dobbleCharacterDictionary[itemName].artAsset);
                GameObject instance = Instantiate(dobbleAsset);
                instance.transform.parent = unlockedContainer;
                instance.transform.localPosition = Vector3.zero;
                // x and y become 150 while z keeps only the sign of the model's z scale, so a z of
                // -2 becomes -1.
                instance.transform.localScale = new Vector3(150, 150, Mathf.Sign(instance.transform.localScale.z));
                Debugger.Log("Dobble unlock name = " + unlockedTitle.text);
                UIDobbleAnimatorCtrl anim = instance.GetComponentInChildren<UIDobbleAnimatorCtrl>();
                anim.Win();
            }
            else
            {
                tfDobbleSkillInfo.gameObject.SetActive(false);
                tfPowerSkillInfo.gameObject.SetActive(true);

                dialogTitle.text = LocalizationManager.Get("LOC_NEWPOWER");
                unlockedTitle.text = LocalizationManager.Get(dsp.name);
                unlockedPowerSkillDesc.text = LocalizationManager.Get(dsp.description);

                // The power icon is built at runtime as a 400 by 400 Image under the container,
                // with its sprite looked up by the skill's icon key in the set that Start loads.
                GameObject powerIcon = new GameObject(powerIconPath);
                RectTransform rtf = powerIcon.AddComponent<RectTransform>();
                rtf.SetParent(unlockedContainer, false);
                rtf.localPosition = Vector3.zero;
                rtf.localScale = Vector3.one;
                rtf.sizeDelta = new Vector2(400, 400);
                Image img = powerIcon.AddComponent<Image>();
                powerIcon.AddComponent<CanvasRenderer>();

                img.sprite = powerIconSet[dsp.icon];
            }
        }
    }

    private void OnClickButtonOK()
    {
        // Clicks are ignored until DelayEnableOKBtn sets the flag, and again after GreatBtnFuntion
        // has cleared it.
        if (!isAvailableClick)
        {
            return;
        }
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        if (isDobble)
        {
            //  To Show Dobble Info, Has To Parse Dobble ID To Get the Real First Skill ID
            string[] strTemp = _currentDobbleProperty.id.Split('_');
            string skillID = strTemp[1];

            //  Open Dobble And Show Info
            UIDialogPreview dialogPreview = (UIDialogPreview)UIManager.instance.Open("UIDialogPreview");
            dialogPreview.PlayPreviewAnimation(_currentDobbleProperty, null, UIDialogPreview.PreviewOpenBy.Unlock);
            dialogPreview.DisplayGotItBtn();
            dialogPreview.HideQuitBtn();
            // The preview's got-it button finishes this dialog, so GreatBtnFuntion runs only after
            // the player dismisses the preview.
            dialogPreview.OnClickGotIT = GreatBtnFuntion;
        }
        else
        {
            GreatBtnFuntion();
        }
    }

	void GreatBtnFuntion()
	{
		EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 1);

        if (UIManager.instance.IsOpen("UISceneCollection")
		     && UIManager.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.isActiveAndEnabled)
		{
			EventDispatcher.Instance.DispatchEvent("UnlockDialogVisible", false);
		}

        isAvailableClick = false;
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

		// While unlocks remain, a fresh instance takes over the callback; otherwise the callback
		// runs here, after the last unlock has been acknowledged.
		if (newDobbles.Count > 0 || newPowers.Count > 0) {
			UIDialogNewUnlocked dialog = (UIDialogNewUnlocked)UIManager.instance.Open ("UIDialogNewUnlocked");
			dialog.onAllUnlockedShown = onAllUnlockedShown;
			onAllUnlockedShown = null;
		} else if (onAllUnlockedShown != null) {
			onAllUnlockedShown ();
			onAllUnlockedShown = null;
		}

        if (TutorialManager.instance.IsInTutorial)
        {
            // Start blocks tutorial progress, and it is released here only when a tutorial is
            // running.
            TutorialConditions.IsReadyToNextTutorial = true;
        }

		// The top screen type is read before Close, so the log records the move from this dialog's
		// screen to whatever is on top afterwards.
		AnalyticsLogger.EScreenType screenType = UIManager.instance.TopScreenType;
		UIManager.instance.Close (this);
		AnalyticsLogger.instance.LogScreen (screenType, UIManager.instance.TopScreenType, AnalyticsLogger.ENavActionType.CLICK_CLOSE, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
	}

	// Use this for initialization
	void Start ()
	{
        TutorialConditions.IsReadyToNextTutorial = false;

        StartCoroutine(DelayEnableOKBtn());

        powerIconSet = ResourceManager.instance.GetAsset<SpriteSet>(powerIconPath);

		// Dobbles are shown before powers: with newDobbles [A] and newPowers [P], this instance
		// shows A and the one it opens shows P. If both queues are empty, SetupUI is not called.
		if (newDobbles.Count > 0) {
			string item = newDobbles [0];
			newDobbles.RemoveAt (0);
			SetupUI (item);
			UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_NEW_DOBBLE;
			AnalyticsLogger.instance.LogScreen (UIManager.instance.TopScreenType, AnalyticsLogger.EScreenType.DIALOG_NEW_DOBBLE, AnalyticsLogger.ENavActionType.NA, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
		} else if (newPowers.Count > 0) {
			string item = newPowers [0];
			newPowers.RemoveAt (0);
			SetupUI (item);
			UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_NEW_POWER;
			AnalyticsLogger.instance.LogScreen (UIManager.instance.TopScreenType, AnalyticsLogger.EScreenType.DIALOG_NEW_POWER, AnalyticsLogger.ENavActionType.NA, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
		} else {
			Debug.LogWarning("Cannot get any unlocked from the lists!");
		}
	}

	IEnumerator DelayEnableOKBtn()
	{
		// Listeners are removed first, so OnClickButtonOK is attached only after the one-second
		// wait, which runs in scaled time.
		btnOk.onClick.RemoveAllListeners();
		yield return new WaitForSeconds(1);
		isAvailableClick = true;
        btnOk.onClick.AddListener(OnClickButtonOK);

    }
}
