/*
 * Shows one character in the selection list. Setting its data fills the icon, name, description
 * and equipped state, and the equipped flag is written back into the data object and shown by
 * fading the button. A click plays a sound and raises onCharacterClick with this entry.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIControlCharacterItemEquip : MonoBehaviour
{
	public delegate void OnCharacterClick(UIControlCharacterItemEquip character);

	[SerializeField]
	private Button _button;

	[SerializeField]
	private Image _buttonImage;

	[SerializeField]
	private Image _iconBackground;

	[SerializeField]
	private Image _icon;

	[SerializeField]
	private Text _name;

	[SerializeField]
	private Text _description;

	[HideInInspector]
	public SpriteSet characterSpriteSet;

	private DobbleCharacterSet _data;

	private bool _isEquiped;

	private bool _disable;

	private readonly Color _equipedColor = new Color(1f, 1f, 1f, 1f);

	private readonly Color _unequipedColor = new Color(1f, 1f, 1f, 0.5f);

	public event UIControlCharacterItemEquip.OnCharacterClick onCharacterClick;

	public DobbleCharacterSet data
	{
		get
		{
			return this._data;
		}
		set
		{
			this._data = value;
			bool hasData = this._data != null;
			// Null data clears all three fields and leaves the entry unequipped. Otherwise the
			// icon is looked up in characterSpriteSet by the data's icon key, so the sprite set
			// must be assigned before data.
			this._icon.sprite = ((!hasData) ? null : this.characterSpriteSet[this._data.icon]);
			this._name.text = ((!hasData) ? null : this._data.name);
			this._description.text = ((!hasData) ? null : this._data.description);
			this.isEquiped = ((!hasData) ? false : this._data.isEquiped);
		}
	}

	public bool isEquiped
	{
		get
		{
			return this._isEquiped;
		}
		set
		{
			this._isEquiped = value;
			// Without data only the field changes; the button tint stays as it was.
			if (this._data == null)
			{
				return;
			}
			this._data.isEquiped = this._isEquiped;
			this._buttonImage.color = ((!this._isEquiped) ? this._unequipedColor : this._equipedColor);
		}
	}

	public bool disable
	{
		get
		{
			return this._disable;
		}
		set
		{
			this._disable = value;
			// The value goes straight to the button's interactable flag, so true leaves the entry
			// clickable.
			this._button.interactable = this._disable;
		}
	}

	private void Awake()
	{
		this._button.onClick.AddListener(new UnityAction(this.OnClickItem));
	}

	private void OnDestroy()
	{
		this.onCharacterClick = null;
	}

	public void OnClickItem()
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		if (this.onCharacterClick != null)
		{
			this.onCharacterClick(this);
		}
	}
}
