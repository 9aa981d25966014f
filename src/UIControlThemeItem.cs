/*
 * Shows a theme toggle as locked or unlocked. Locking greys the background with a material loaded
 * from Resources, shows the lock icon and disables the Toggle on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlThemeItem : MonoBehaviour
{
	[SerializeField]
	private Image _imgBg;

	[SerializeField]
	private RectTransform _rftLock;

	private Material grayMaterial;

	private void Awake ()
	{
		grayMaterial = Resources.Load<Material> ("Material/SpriteGreyMaterial");
	}

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void SetIslock (bool islock)
	{
		if (islock) {
			_imgBg.material = grayMaterial;
			_rftLock.gameObject.SetActive (true);
			gameObject.GetComponent<Toggle> ().interactable = false;
		} else {
			// A null material sends the image back to the default UI material.
			_imgBg.material = null;
			_rftLock.gameObject.SetActive (false);
			gameObject.GetComponent<Toggle> ().interactable = true;
		}
	}
}
