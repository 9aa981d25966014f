using UnityEngine;
using UnityEngine.UI;

public class AIChargeTopCard : MonoBehaviour
{
    [Header("max progress setting")]
    public float max_time;

    [SerializeField]
    private float reset_speed;

    [SerializeField]
    private MeshRenderer aiChargeBarMeshRenderer;

    [SerializeField]
    private ParticleSystem aiChargeBarHighlight;

    [SerializeField]
    private Renderer aiChargeBarHighlightRenderer;

    [SerializeField]
    private ParticleSystem aiChargeBarLightningLeft;

    [SerializeField]
    private ParticleSystem aiChargeBarLightningRight;

    [SerializeField]
    private Transform aiChargeBarEndpointRotatorLeft;

    [SerializeField]
    private Transform aiChargeBarEndpointRotatorRight;

    [SerializeField]
    private ParticleSystem aiChargeBarEndpointLeft;

    [SerializeField]
    private ParticleSystem aiChargeBarEndpointRight;

    [SerializeField]
    private GameObject topBg;

    private float progress;

    private Vector2 tempBarMainTexOffset;

    [SerializeField]
    private float max_bar_texture_offset = 0.736f;

    [SerializeField]
    private float min_bar_texture_offset = -0.266f;

    public void Init()
    {
        tempBarMainTexOffset = new Vector2(0, max_bar_texture_offset);
        aiChargeBarMeshRenderer.material.mainTextureOffset = tempBarMainTexOffset;
        aiChargeBarHighlightRenderer.material.mainTextureOffset = tempBarMainTexOffset;
        topBg.SetActive(true);
    }

    public void UpdateProgress(float time)
    {
        progress = Mathf.Clamp01(time / max_time);
        tempBarMainTexOffset.y = Mathf.Lerp(max_bar_texture_offset, min_bar_texture_offset, progress);
        aiChargeBarMeshRenderer.material.mainTextureOffset = tempBarMainTexOffset;
    }

    public void ResetingCharge(float newTime)
    {
        progress = Mathf.MoveTowards(progress, newTime / max_time, reset_speed * Time.deltaTime);
        tempBarMainTexOffset.y = Mathf.Lerp(max_bar_texture_offset, min_bar_texture_offset, progress);
        aiChargeBarMeshRenderer.material.mainTextureOffset = tempBarMainTexOffset;
    }

    public void Destroy()
    {
        topBg.SetActive(false);
    }

    public void SetPosition(Vector3 newPos)
    {
        gameObject.GetComponent<RectTransform>().localPosition = newPos;
    }
}
