/*
 * Drives a progress bar that drains from full to empty as elapsed time nears max_time times
 * max_bar_time_multi; Init zeroes it and Destroy stops it.
 */
using UnityEngine;


public class AIChargeTopCard : MonoBehaviour {

    [SerializeField] private UniformProgressBar _ProgressBar;
    

    public float max_time;
    public float max_bar_time_multi = 4;
	private float height;

	public void Init(){
        height = _ProgressBar.goEndAnchor.position.y - _ProgressBar.goStartPosition.localPosition.y - (0.5f * _ProgressBar.goStartPosition.GetComponent<RectTransform>().sizeDelta.y);
        _ProgressBar.SetProgress(0);
	}

    public void Destroy()
    {
        _ProgressBar.StopProgress();
    }

	public void UpdateProgress(float time){
        // With max_time 10 and multiplier 4, time 20 gives 1 - 0.5 = 0.5; time 40 or more clamps
        // to 0.
        float progress = 1 - Mathf.Clamp01(time / (max_time * max_bar_time_multi));
        _ProgressBar.SetProgress(progress);
	}
}
