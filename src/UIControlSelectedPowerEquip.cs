/*
 * The power counterpart of the selected-character slot. It shows one chosen power's icon and name,
 * or a plus image when empty, and raises onSelectedPowerClick when its button is clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIControlSelectedPowerEquip : MonoBehaviour
{
	public delegate void OnSelectedPowerClick(UIControlSelectedPowerEquip power);

	[SerializeField]
	private Button _button;

	[SerializeField]
	private Image _icon;

	[SerializeField]
	private Text _name;

	[SerializeField]
	private Image _imgPlus;

	[HideInInspector]
	public SpriteSet powerSpriteSet;

	private bool _hasData;

	private DobbleSkillSet _data;

	public event UIControlSelectedPowerEquip.OnSelectedPowerClick onSelectedPowerClick;

	public DobbleSkillSet data
	{
		get
		{
			return this._data;
		}
		set
		{
			// A non-null value goes through the DobbleSkillSet constructor, so this data is a
			// separate object from the list entry's. The button is clickable only while the slot
			// holds data.
			this._data = ((value == null) ? null : new DobbleSkillSet(value));
			this._hasData = (this._data != null);
			this._button.interactable = this._hasData;
			this._icon.sprite = ((!this._hasData) ? null : this.powerSpriteSet[this.data.icon]);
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
		if (this.onSelectedPowerClick != null)
		{
			this.onSelectedPowerClick(this);
		}
	}
}
