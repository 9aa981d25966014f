/*
 * Shows one power in the selection list, like the character entry, but also tracks which selection
 * slot the power fills. Setting its data fills the labels, the equipped state and the slot. The
 * equipped flag and the slot are written back into the data object, and a click plays a sound and
 * raises onPowerClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIControlPowerItemEquip : MonoBehaviour
{
	public delegate void OnPowerClick(UIControlPowerItemEquip power);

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
	public SpriteSet powerSpriteSet;

	private DobbleSkillSet _data;

	private bool _isEquiped;

	private int _equipedSlot;

	private bool _disable;

	private readonly Color _equipedColor = new Color(1f, 1f, 1f, 1f);

	private readonly Color _unequipedColor = new Color(1f, 1f, 1f, 0.5f);

	public event UIControlPowerItemEquip.OnPowerClick onPowerClick;

	public DobbleSkillSet data
	{
		get
		{
			return this._data;
		}
		set
		{
			this._data = value;
			bool hasData = this._data != null;
			this._icon.sprite = ((!hasData) ? null : this.powerSpriteSet[this._data.icon]);
			this._name.text = ((!hasData) ? null : this._data.name);
			this._description.text = ((!hasData) ? null : this._data.description);
			this.isEquiped = ((!hasData) ? false : this._data.isEquiped);
			// Empty entries get slot -1, the same value the selection screen writes when a power
			// leaves its slot.
			this.equipedSlot = ((!hasData) ? -1 : this._data.equipedSlot);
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
			if (this._data == null)
			{
				return;
			}
			this._data.isEquiped = this._isEquiped;
			// Equipped entries are drawn fully opaque, and others at half alpha.
			this._buttonImage.color = ((!this._isEquiped) ? this._unequipedColor : this._equipedColor);
		}
	}

	public int equipedSlot
	{
		get
		{
			return this._equipedSlot;
		}
		set
		{
			this._equipedSlot = value;
			if (this._data == null)
			{
				return;
			}
			// The slot is also stored on the data object, and GeneratePowerUIList reads it from
			// there to place equipped powers when the list is rebuilt.
			this._data.equipedSlot = this._equipedSlot;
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
			// The value is copied straight to interactable, so true keeps the entry clickable.
			this._button.interactable = this._disable;
		}
	}

	private void Awake()
	{
		this._button.onClick.AddListener(new UnityAction(this.OnClickItem));
	}

	private void OnDestroy()
	{
		this.onPowerClick = null;
	}

	public void OnClickItem()
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		if (this.onPowerClick != null)
		{
			this.onPowerClick(this);
		}
	}
}
