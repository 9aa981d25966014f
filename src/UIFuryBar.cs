using UnityEngine;

public class UIFuryBar : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem furyBarHighlight;

    [SerializeField]
    private Renderer furyBarHighlightRenderer;

    [SerializeField]
    private MeshRenderer furyBar;

    [SerializeField]
    private ParticleSystem furyBarLightningLeft;

    [SerializeField]
    private ParticleSystem furyBarLightningRight;

    [SerializeField]
    private Transform furyBarEndpointRotatorLeft;

    [SerializeField]
    private Transform furyBarEndpointRotatorRight;

    [SerializeField]
    private ParticleSystem furyBarEndpointLeft;

    [SerializeField]
    private ParticleSystem furyBarEndpointRight;

    [SerializeField]
    private ParticleSystem furyChargedVFX;

    private bool isParticlePlaying;


    private ParticleSystem.ShapeModule tempShape;

    private ParticleSystem.EmissionModule tempEmission;

    private Vector2 textureOffsetTemp;

    private Vector2 moveOffsetTemp;

    private TimeCountDowner timeCountDowner;

    private float progress;

    private float lightningEmissionFactor = 1f;

    private const float topOffset = -0.3f;

    private const float bottomOffset = 0.76f;

    private const float clearOffset = 1f;

    private void Update()
    {
        if (timeCountDowner != null && timeCountDowner.TotalTime > 0f)
        {
            progress = Mathf.Clamp01(timeCountDowner.LeftTime / timeCountDowner.TotalTime);
            UpdateProgress(progress);
        }
    }

    public void UpdateProgress(float progress, bool immediately = false)
    {
        if (progress > 0f)
        {
            textureOffsetTemp = furyBarHighlightRenderer.material.mainTextureOffset;
            textureOffsetTemp.y = Mathf.Min(textureOffsetTemp.y, 0.76f);
            if (immediately)
            {
                furyBar.material.mainTextureOffset = new Vector2(0f, Mathf.Lerp(0.76f, -0.3f, progress));
                furyBarHighlightRenderer.material.mainTextureOffset = new Vector2(0f, Mathf.Lerp(0.76f, -0.3f, progress));
            }
            else
            {
                moveOffsetTemp = Vector2.MoveTowards(textureOffsetTemp, new Vector2(0f, Mathf.Lerp(0.76f, -0.3f, progress)), 1.06f * Time.deltaTime);
                furyBar.material.mainTextureOffset = moveOffsetTemp;
                furyBarHighlightRenderer.material.mainTextureOffset = moveOffsetTemp;
            }

            if (!isParticlePlaying)
            {
                furyBarEndpointLeft.Play();
                furyBarEndpointRight.Play();
                furyBarLightningLeft.Play();
                furyBarLightningRight.Play();
                isParticlePlaying = true;
            }
        }
        else
        {
            if (immediately)
            {
                furyBar.material.mainTextureOffset = new Vector2(0f, 1f);
                furyBarHighlightRenderer.material.mainTextureOffset = new Vector2(0f, 1f);
            }
            else
            {
                moveOffsetTemp = Vector2.MoveTowards(furyBarHighlightRenderer.material.mainTextureOffset, new Vector2(0f, 1f), 1.06f * Time.deltaTime);
                furyBar.material.mainTextureOffset = moveOffsetTemp;
                furyBarHighlightRenderer.material.mainTextureOffset = moveOffsetTemp;
            }

            if (isParticlePlaying)
            {
                furyBarEndpointLeft.Stop();
                furyBarEndpointRight.Stop();
                furyBarLightningLeft.Stop();
                furyBarLightningRight.Stop();
                isParticlePlaying = false;
            }
        }

        if (immediately)
        {
            tempShape = furyBarLightningLeft.shape;
            tempShape.arc = 180f * progress;

            tempShape = furyBarLightningRight.shape;
            tempShape.arc = 180f * progress;
        }
        else
        {
            tempShape = furyBarLightningLeft.shape;
            tempShape.arc = Mathf.MoveTowards(tempShape.arc, 180f * progress, 180f * Time.deltaTime);

            tempShape = furyBarLightningRight.shape;
            tempShape.arc = Mathf.MoveTowards(tempShape.arc, 180f * progress, 180f * Time.deltaTime);
        }

        tempEmission = furyBarLightningLeft.emission;
        tempEmission.rate = new ParticleSystem.MinMaxCurve((2f * progress + 2f) * lightningEmissionFactor);

        tempEmission = furyBarLightningRight.emission;
        tempEmission.rate = new ParticleSystem.MinMaxCurve((2f * progress + 2f) * lightningEmissionFactor);

        furyBarEndpointRotatorLeft.localEulerAngles = new Vector3(0f, 0f, -(tempShape.arc) - 2f);
        furyBarEndpointRotatorRight.localEulerAngles = new Vector3(0f, 0f, tempShape.arc + 2f);
    }

    public void OnEnterFuryMode()
    {
        furyChargedVFX.Play();
        furyBarHighlight.startColor = new Color32(206, 101, 27, 200);
        lightningEmissionFactor = 3f;
    }

    public void OnExitFuryMode()
    {
        furyBarHighlight.startColor = new Color32(206, 80, 27, 140);
        lightningEmissionFactor = 1f;
    }

    public void TurnOnFire(bool isAi)
    {
        int cardIndex = 0;
        if (isAi)
        {
            cardIndex = 1;
        }

        BattleManager.Instance.cardContainer.transform.GetChild(cardIndex).GetComponent<NormalCard>()
            .SwitchFire(true);
    }

    public void TurnOffFire(bool isAi)
    {
        int cardIndex = 0;
        if (isAi)
        {
            cardIndex = 1;
        }

        BattleManager.Instance.cardContainer.transform.GetChild(cardIndex).GetComponent<NormalCard>()
            .SwitchFire(false);
    }

    public void SetTimeCountDowner(TimeCountDowner timeCountDowner)
    {
        this.timeCountDowner = timeCountDowner;
        UpdateProgress(0f, true);
    }

    public void SetSize(Vector2 size)
    {
        transform.localScale = Vector2.Lerp(Vector2.zero, new Vector2(0.95f, 0.95f), size.x);
        furyBarHighlight.startSize = Mathf.Lerp(0f, 4.6f, size.x);

        tempShape = furyBarLightningLeft.shape;
        tempShape.radius = Mathf.Lerp(0f, 3.8f, size.x);

        tempShape = furyBarLightningRight.shape;
        tempShape.radius = Mathf.Lerp(0f, 3.8f, size.x);
    }
}
