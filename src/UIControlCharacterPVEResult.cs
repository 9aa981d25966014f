using UnityEngine;

// The player's battle dobble shown on the PVE result dialogs, cheering on a win and sad on a loss.
public class UIControlCharacterPVEResult : MonoBehaviour
{
    [SerializeField] private GameObject _characterContainer;

    private GameObject _character;
    private UIDobbleAnimatorCtrl _animatorCtrl;

    public void InitPlay(bool win = true)
    {
        DestroyPlay();
        if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleList.Count == 0)
        {
            return;
        }
        DobbleCharacter dobble = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleList[0];
        GameObject prefab = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(dobble.property.uniSklt);
        if (prefab == null)
        {
            return;
        }
        _character = Instantiate(prefab);
        _character.transform.SetParent(_characterContainer.transform);
        _character.transform.localPosition = Vector3.zero;
        _character.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(_character.transform.localScale.z));
        _animatorCtrl = _character.GetComponentInChildren<UIDobbleAnimatorCtrl>();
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

    public void DestroyPlay()
    {
        if (_character != null)
        {
            Destroy(_character);
        }
        _character = null;
        _animatorCtrl = null;
    }
}
