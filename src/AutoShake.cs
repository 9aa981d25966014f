using UnityEngine;

// Wobbles its object about z while isPingPong: shakeTime swings of maxAngle at speed, then a pause of intervelTime
// (random up to it when isRandomInterval); the first swing starts after startTime.
public class AutoShake : MonoBehaviour
{
    public bool isPingPong;
    public int shakeTime;
    public float maxAngle;
    public float startTime;
    public float speed;
    public bool isRandomInterval;
    public float intervelTime;

    private float _wait = -1f;
    private float _phase;

    void Update()
    {
        if (!isPingPong)
        {
            transform.localEulerAngles = Vector3.zero;
            return;
        }
        if (_wait < 0f)
        {
            _wait = startTime;
        }
        if (_wait > 0f)
        {
            _wait = Mathf.Max(0f, _wait - Time.deltaTime);
            return;
        }
        _phase += Time.deltaTime * speed;
        if (_phase >= shakeTime * 2f * Mathf.PI)
        {
            _phase = 0f;
            _wait = isRandomInterval ? Random.Range(0f, intervelTime) : intervelTime;
            transform.localEulerAngles = Vector3.zero;
            return;
        }
        transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(_phase) * maxAngle);
    }
}
