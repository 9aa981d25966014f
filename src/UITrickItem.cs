/*
 * Switches one image between its uncollected and collected sprites: Init resets it and LightItem
 * marks it collected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITrickItem : MonoBehaviour {

	[SerializeField]
	private Image _image;
	[SerializeField]
	private Sprite _unCollected;
	[SerializeField]
	private Sprite _collected;

	public void Init()
	{
		_image.sprite = _unCollected;
	}
	
	public void LightItem ()
	{
		_image.sprite = _collected;
	}
}
