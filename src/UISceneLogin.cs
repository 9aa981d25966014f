using System;
using UnityEngine;
using UnityEngine.UI;

// The login screen: the loading bar while connecting and loading, and the guest / Facebook / WelviNor choice.
public class UISceneLogin : UIBase
{
    [SerializeField] private GameObject _goLoginOptions;
    [SerializeField] private GameObject _goLoading;
    [SerializeField] private Button _btnGuest;
    [SerializeField] private Button _btnFacebook;
    [SerializeField] private Button _btnPlayReal;
    [SerializeField] private UIControlLoadingProgress _progressBar;
    [SerializeField] private Text _downloadNotification;

    private bool _interactable;

    public event Action onClickLoginDeviceId;
    public event Action onClickLoginFacebook;
    public event Action onClickLoginPlayReal;

    public UIControlLoadingProgress progressBar
    {
        get { return _progressBar; }
    }

    public Text downloadNotification
    {
        get { return _downloadNotification; }
    }

    public bool interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;
            _btnGuest.interactable = value;
            _btnFacebook.interactable = value;
            _btnPlayReal.interactable = value;
        }
    }

    void Awake()
    {
        _btnGuest.onClick.AddListener(OnClickGuest);
        _btnFacebook.onClick.AddListener(OnClickFacebook);
        _btnPlayReal.onClick.AddListener(OnClickPlayReal);
        _downloadNotification.gameObject.SetActive(false);
        interactable = false;
        ShowLoadingLayout();
    }

    void Start()
    {
        MonoSingleton<LoginManager>.instance.Login();
    }

    public void ShowLoginOptionsLayout()
    {
        _goLoading.SetActive(false);
        _goLoginOptions.SetActive(true);
    }

    public void ShowLoadingLayout()
    {
        _goLoginOptions.SetActive(false);
        _goLoading.SetActive(true);
    }

    private void OnClickGuest()
    {
        Debug.Log("UISceneLogin: guest");
        if (onClickLoginDeviceId != null)
        {
            onClickLoginDeviceId();
        }
    }

    private void OnClickFacebook()
    {
        Debug.Log("UISceneLogin: Facebook");
        if (onClickLoginFacebook != null)
        {
            onClickLoginFacebook();
        }
    }

    private void OnClickPlayReal()
    {
        Debug.Log("UISceneLogin: WelviNor");
        if (onClickLoginPlayReal != null)
        {
            onClickLoginPlayReal();
        }
    }
}
