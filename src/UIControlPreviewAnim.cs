/*
 * Sets a public flag once an animation reports it finished.
 */
using UnityEngine;

public class UIControlPreviewAnim : MonoBehaviour {

	public bool isAnimationFihished;

	void Start () {
	
	}

	void Update () {
	
	}

	public void OnAnimationFinished(){
		isAnimationFihished = true;
	}
}
