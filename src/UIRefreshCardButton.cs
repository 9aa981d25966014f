using UnityEngine;
using UnityEngine.UI;

// The refreshes left in a battle; at its end each one left becomes a match of the last push.
public class UIRefreshCardButton : MonoBehaviour
{
    [SerializeField]
    private Text txtTimes;
    [SerializeField]
    private GameObject vfx;

    private int refreshTimes;

    public void SetRefreshTimes(int times)
    {
        refreshTimes = times;
        txtTimes.text = refreshTimes.ToString();
    }

    public int GetRefreshTimes()
    {
        return refreshTimes;
    }

    public void ReduceRefreshTimes()
    {
        SetRefreshTimes(Mathf.Max(0, refreshTimes - 1));
    }

    public void AddRefreshTimes(int times)
    {
        SetRefreshTimes(refreshTimes + times);
    }

    public void CreateVFX()
    {
        vfx.SetActive(true);
    }

    public void DestroyVfx()
    {
        vfx.SetActive(false);
    }
}
