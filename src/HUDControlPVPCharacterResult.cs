using UnityEngine;

// A dobble shown on the arena result dialog, the player's or the rival's (turned to face the player's).
public class HUDControlPVPCharacterResult : MonoBehaviour
{
    public static Vector3 _characterPos = Vector3.zero;

    [SerializeField] private GameObject _characterContainer;

    private GameObject _character;
    private UIDobbleAnimatorCtrl _animatorCtrl;

    public void InitPlay(DobbleCharacterProperty property, bool isWinner, bool isRival)
    {
        if (_character != null)
        {
            Destroy(_character);
        }
        _character = null;
        _animatorCtrl = null;
        GameObject prefab = property == null ? null : MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(property.uniSklt);
        if (prefab == null)
        {
            return;
        }
        _character = Instantiate(prefab);
        _character.transform.SetParent(_characterContainer.transform);
        _character.transform.localPosition = _characterPos;
        _character.transform.localScale = new Vector3(isRival ? -1f : 1f, 1f, 1f);
        _animatorCtrl = _character.GetComponentInChildren<UIDobbleAnimatorCtrl>();
        if (isWinner)
        {
            PlayWin();
        }
    }

    public void PlayWin()
    {
        if (_animatorCtrl != null)
        {
            _animatorCtrl.Win();
        }
    }

    public void PlayLose()
    {
        if (_animatorCtrl != null)
        {
            _animatorCtrl.Play("Lose");
        }
    }

    public void PlayIdle2()
    {
        if (_animatorCtrl != null)
        {
            _animatorCtrl.Play("Idle2");
        }
    }
}
