/*
 * Animates a loading caption by adding zero to three dots every 0.3 seconds to the localized text
 * of the caption's initial contents, which Start keeps as the key.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlLoading : MonoBehaviour
{
	[SerializeField]
	private Text _txtCaption;

	private string content;

	void Start ()
	{
		content = _txtCaption.text;
	}

	private float time;

	private int index;

	private string[] loading = {"{0}", "{0}.", "{0}..", "{0}..."};

	void Update ()
	{
		if ((time += Time.deltaTime) > 0.3f) {
			_txtCaption.text = string.Format (loading [index++ % loading.Length], LocalizationManager.Get (content));
			time = 0;
		}
	}

}
