/*
 * Places a black-hole effect under a parent at a world position. It sets the sorting layer of its
 * spiral and hole renderers from the layer of the symbol it is tied to.
 */
using UnityEngine;

public class DobbleSkillRecoverBlackholeCtrl : MonoBehaviour {
    [SerializeField]
    ParticleSystem sprial;
    [SerializeField]
    ParticleSystem hole;
	public void InitBlackHole(Transform parent, Vector3 position)
    {
        // The parent is set first, and position is then given in world space, so the world
        // position holds whatever the parent's transform is.
        transform.SetParent(parent);
        transform.position = position;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Maps "Symbol", "UpperSymbol" and "ThirdSymbol" to the matching "After" layers for both
    /// renderers. Any other name leaves the renderers' layers unchanged.
    /// </summary>
    public void SetSortingLayer(string sortingLayer)
    {
        Renderer rend = null;
        if(sortingLayer == "Symbol")
        {
            rend = sprial.GetComponent<Renderer>();
            rend.sortingLayerName = "AfterSymbol";
            rend = hole.GetComponent<Renderer>();
            rend.sortingLayerName = "AfterSymbol";
        }
        else
            if(sortingLayer == "UpperSymbol")
            {
                rend = sprial.GetComponent<Renderer>();
                rend.sortingLayerName = "AfterUpperSymbol";
                rend = hole.GetComponent<Renderer>();
                rend.sortingLayerName = "AfterUpperSymbol";
            }
            else
                if (sortingLayer == "ThirdSymbol")
                {
                    rend = sprial.GetComponent<Renderer>();
                    rend.sortingLayerName = "AfterThirdSymbol";
                    rend = hole.GetComponent<Renderer>();
                    rend.sortingLayerName = "AfterThirdSymbol";
                }
    }
}
