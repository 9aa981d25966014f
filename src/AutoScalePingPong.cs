using UnityEngine;

// Pulses its object's scale up and down while isPingPong.
public class AutoScalePingPong : MonoBehaviour
{
    public bool isPingPong;
    public float maxScale = 1.2f;
    public float speed = 4f;

    private float _phase;

    void Update()
    {
        if (!isPingPong)
        {
            transform.localScale = Vector3.one;
            return;
        }
        _phase += Time.deltaTime * speed;
        float scale = 1f + (maxScale - 1f) * (0.5f + 0.5f * Mathf.Sin(_phase));
        transform.localScale = new Vector3(scale, scale, 1f);
    }
}
