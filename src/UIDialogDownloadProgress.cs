using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Downloads the art files with the tags a screen needs, showing the progress; OK closes it once they are in.
public class UIDialogDownloadProgress : UIBase
{
    [SerializeField] private Slider _sliderProgress;
    [SerializeField] private Button _btnOK;

    void Awake()
    {
        _btnOK.onClick.AddListener(OnClickButtonOK);
    }

    public void GetResourceFilesWithTags(List<string> tags)
    {
        StartCoroutine(Download(tags));
    }

    private IEnumerator Download(List<string> tags)
    {
        _btnOK.interactable = false;
        _sliderProgress.value = 0f;
        IGetResourceFileResult result = MonoSingleton<ResourceManager>.instance.BeginGetResourceFilesWithTags(tags);
        while (!result.finished)
        {
            yield return null;
        }
        MonoSingleton<ResourceManager>.instance.EndGetResourceFiles(result);
        _sliderProgress.value = 1f;
        _btnOK.interactable = true;
    }

    public void HideOKButton()
    {
        _btnOK.gameObject.SetActive(false);
    }

    public void OnClickButtonOK()
    {
        MonoSingleton<UIManager>.instance.Close(this, null);
    }
}
