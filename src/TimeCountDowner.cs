using UnityEngine;

// A clock that counts down from its total time at a speed (0 stops it); bonusTime is the last time added.
public class TimeCountDowner : MonoBehaviour
{
    private float leftTime;
    private float totalTime;
    private float speed = 1f;
    private bool isRunning;

    public float bonusTime;

    public float LeftTime
    {
        get { return leftTime; }
        set { leftTime = value; }
    }

    public float TotalTime
    {
        get { return totalTime; }
    }

    private void Update()
    {
        if (isRunning && leftTime > 0f)
        {
            leftTime = Mathf.Max(0f, leftTime - Time.deltaTime * speed);
        }
    }

    public void InitTimer(float time)
    {
        totalTime = time;
        leftTime = time;
        bonusTime = 0f;
        speed = 1f;
        isRunning = false;
    }

    public void StartTimer()
    {
        isRunning = true;
    }

    public void SetCustomSpeed(float customSpeed)
    {
        speed = customSpeed;
    }

    public void AddIncrementTime(float time)
    {
        bonusTime = time;
        leftTime += time;
    }

    public void DecreaseTimeBy(float time)
    {
        leftTime = Mathf.Max(0f, leftTime - time);
    }

    public void SetFull()
    {
        leftTime = totalTime;
    }

    public void SetZero()
    {
        leftTime = 0f;
    }

    public void DestroyTimer()
    {
        isRunning = false;
        Destroy(this);
    }
}
