/*
 * Asks the player to link a Facebook or PlayReal account and shows the gem reward for each network
 * not yet linked. On every enable it registers OnGetSocialRewardFinish with LinkAccountManager. It
 * then sets both reward badges from LinkedSocialRewardInfo and GameConfig, and the callback
 * refreshes them again. Picking a network destroys the dialog, marks the connect source as
 * LOGIN_PROMPT, and starts linking through LinkAccountManager.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class UIDialogLoginPrompt : MonoBehaviour 
{
	[SerializeField]
	private Button _btnLater;

	[SerializeField]
	private Button _btnFaceBook;
	[SerializeField]
	private Button _btnPlayReal;
	
	[SerializeField]
	private Image _imgPlayRealLinkRewardBg;
	[SerializeField]
	private Image _imgPlayRealLinkRewardIcon;
	[SerializeField]
	private Text _txtPlayRealLinkRewardAmount;

	[SerializeField]
	private Image _imgFacebookLinkRewardBg;
	[SerializeField]
	private Image _imgFacebookLinkRewardIcon;
	[SerializeField]
	private Text _txtFacebookLinkRewardAmount;


	/// <summary>
	/// Write-only property. Zero or a negative value hides the badge's background, icon and text; a
	/// positive value shows them, so 50 displays as "+50".
	/// </summary>
	private int playrealLinkRewardAmount
	{
		set
		{
			if(value <= 0)
			{
				_imgPlayRealLinkRewardBg.gameObject.SetActive(false);
				_imgPlayRealLinkRewardIcon.gameObject.SetActive(false);
				_txtPlayRealLinkRewardAmount.gameObject.SetActive(false);
			}
			else
			{
				_imgPlayRealLinkRewardBg.gameObject.SetActive(true);
				_imgPlayRealLinkRewardIcon.gameObject.SetActive(true);
				_txtPlayRealLinkRewardAmount.gameObject.SetActive(true);
				_txtPlayRealLinkRewardAmount.text = string.Format("+{0}", value);
			}
		}
	}

	private int facebookLinkRewardAmount
	{
		set
		{
			if(value <= 0)
			{
				_imgFacebookLinkRewardBg.gameObject.SetActive(false);
				_imgFacebookLinkRewardIcon.gameObject.SetActive(false);
				_txtFacebookLinkRewardAmount.gameObject.SetActive(false);
			}
			else
			{
				_imgFacebookLinkRewardBg.gameObject.SetActive(true);
				_imgFacebookLinkRewardIcon.gameObject.SetActive(true);
				_txtFacebookLinkRewardAmount.gameObject.SetActive(true);
				_txtFacebookLinkRewardAmount.text = string.Format("+{0}", value);
			}
		}
	}

	void Start()
	{
		_btnLater.onClick.AddListener(OnClickLater);
		_btnFaceBook.onClick.AddListener(OnClickFaceBook);
		_btnPlayReal.onClick.AddListener(OnClickPlayReal);
	} 

	void Update () 
	{
	}

	void OnEnable()
	{
		// This is a plain assignment, so it replaces any handler another object had stored there.
		MonoSingleton<LinkAccountManager>.instance.onGetSocialRewardFinish = OnGetSocialRewardFinish;
		RefreshSocialRewardInfo();
	}

	void OnDisable()
	{
		// The handler is cleared only while it is still this one, so a handler set later by
		// another object survives.
		if(MonoSingleton<LinkAccountManager>.instance.onGetSocialRewardFinish == OnGetSocialRewardFinish)
			MonoSingleton<LinkAccountManager>.instance.onGetSocialRewardFinish = null;
	}

	void OnClickLater()
	{
		AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);

		Destroy (gameObject);
	}

	void OnClickFaceBook()
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        // Destroy takes effect at the end of the frame, so the linking calls below still run;
        // OnDisable then removes the reward callback.
        Close();

		MonoSingleton<LinkAccountManager>.instance.from	= AnalyticsLogger.ESocialNetworkConnectFrom.LOGIN_PROMPT;
		MonoSingleton<LinkAccountManager>.instance.LinkFacebookAccount();
	}

	void OnClickPlayReal()
	{
		Debug.Log("OnClickPlayReal" );
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

		Close();

		MonoSingleton<LinkAccountManager>.instance.from	= AnalyticsLogger.ESocialNetworkConnectFrom.LOGIN_PROMPT;
		MonoSingleton<LinkAccountManager>.instance.LinkPlayRealAccount();
	}

	void RefreshSocialRewardInfo()
	{
		// A network that is already linked passes 0, which hides its badge; otherwise the amount
		// is read from its config key.
		if(LinkedSocialRewardInfo.playreal)
			playrealLinkRewardAmount = 0;
		else
			playrealLinkRewardAmount = GameConfig.GetValue<int>("connect_playreal_reward_gem");

		if(LinkedSocialRewardInfo.facebook)
			facebookLinkRewardAmount = 0;
		else
			facebookLinkRewardAmount = GameConfig.GetValue<int>("connect_facebook_reward_gem");
	}


	void Close()
	{
		Destroy(gameObject);
	}

	void OnLinkProcessEnd()
	{
	}
	
	void OnGetSocialRewardFinish(string message)
	{
		// The handler unregisters itself before refreshing, so it handles at most one reward per
		// registration.
		MonoSingleton<LinkAccountManager>.instance.onGetSocialRewardFinish = null;
		Debug.Log("OnGetSocialRewardFinish");
		RefreshSocialRewardInfo();
	}
}
