/*
 * Shows the chosen character in a slot, or a plus image when the slot is empty. Setting data
 * rebuilds the display and enables the button only when the slot is filled. A click plays a sound
 * and raises onSelectedCharacterClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIControlSelectedCharacterEquip : MonoBehaviour
{
	public delegate void OnSelectedCharacterClick(UIControlSelectedCharacterEquip character);

	[SerializeField]
	private Button _button;

	[SerializeField]
	private Image _icon;

	[SerializeField]
	private Text _name;

	[SerializeField]
	private Image _imgPlus;

	[HideInInspector]
	public SpriteSet characterSpriteSet;

	private bool _hasData;

	private DobbleCharacterSet _data;

	public event UIControlSelectedCharacterEquip.OnSelectedCharacterClick onSelectedCharacterClick;

	public DobbleCharacterSet data
	{
		get
		{
			return this._data;
		}
		set
		{
			// A non-null value is passed to the DobbleCharacterSet constructor, so the getter
			// returns that new object rather than the one passed in.
			this._data = ((value == null) ? null : new DobbleCharacterSet(value));
			this._hasData = (this._data != null);
			this._button.interactable = this._hasData;
			this._icon.sprite = ((!this._hasData) ? null : this.characterSpriteSet[this.data.icon]);
			// The icon and the plus image are shown one at a time, never both.
			this._icon.gameObject.SetActive(this._hasData);
			this._imgPlus.gameObject.SetActive(!this._hasData);
			this._name.text = ((!this._hasData) ? null : this.data.name);
		}
	}

	private void Awake()
	{
		this._button.onClick.AddListener(new UnityAction(this.OnClick));
	}

	public void OnClick()
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		if (this.onSelectedCharacterClick != null)
		{
			this.onSelectedCharacterClick(this);
		}
	}
}
