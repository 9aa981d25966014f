using UnityEngine;

//on a dobble's skeleton: puts all its renderers on one sorting layer
public class DobbleModelControl : MonoBehaviour
{
    public void ChangeSortingLayer(string sortingLayer)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.sortingLayerName = sortingLayer;
        }
    }
}
