/*
 * Drives a paint splash effect made of three particle systems. SetColor tints all three, and
 * SetSort moves all three renderers onto a sorting layer chosen from the symbol's layer. Play
 * starts the paint system, and DestroyByTime removes the whole object after a delay.
 */
using UnityEngine;

public class DobbleSkillColorMatchPaintCtrl : MonoBehaviour
{
    [SerializeField]
    ParticleSystem paint;
    [SerializeField]
    ParticleSystem burst1;
    [SerializeField]
    ParticleSystem burst2;

    public void SetColor(Color color)
    {
        paint.startColor = color;
        burst1.startColor = color;
        burst2.startColor = color;
    }

    public void Play()
    {
        // Passing true also plays the paint system's child particle systems.
        paint.Play(true);
    }

    public void DestroyByTime(float time)
    {
        // Unity delays the destroy by time seconds, and the effect keeps running until then.
        Object.Destroy(this.gameObject, time);
    }

    public void SetSort(string symbolSortLayer)
    {
        // Maps each symbol layer to the layer drawn after it. Any other name, including null,
        // falls through to AfterSymbol.
        string sortingLayer = "AfterSymbol";

        switch (symbolSortLayer)
        {
            case "Symbol":
                sortingLayer = "AfterSymbol";
                break;
            case "UpperSymbol":
                sortingLayer = "AfterUpperSymbol";
                break;
            case "ThirdSymbol":
                sortingLayer = "ThirdAfterSymbol";
                break;
            default:
                sortingLayer = "AfterSymbol";
                break;
        }

        var paintRenderer = paint.GetComponent<ParticleSystemRenderer>();
        paintRenderer.sortingLayerName = sortingLayer;
        var burs1Renderer = burst1.GetComponent<ParticleSystemRenderer>();
        burs1Renderer.sortingLayerName = sortingLayer;
        var burs2Renderer = burst2.GetComponent<ParticleSystemRenderer>();
        burs2Renderer.sortingLayerName = sortingLayer;
    }
}
