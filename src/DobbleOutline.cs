/*
 * Controls a character's glow outline. It gathers child objects on the DobbleCharacterGlow layer,
 * switches them on or off together, and moves a mask transform to show a fill progress. Each
 * outline registers with the DobbleOutlineManager singleton when enabled and unregisters when
 * destroyed. Every UseOutline change asks the manager to recompute whether the shared outline
 * render objects should run. Collect rebuilds the lists from scratch, while SetInvisible hides the
 * objects without touching the stored flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class DobbleOutline : MonoBehaviour
{
    [SerializeField]
    private Transform mask;
    [SerializeField]
    private float maskTop;
    [SerializeField]
    private float maskBottom;

    public List<GameObject> skinnedMeshRenderers = new List<GameObject>();
    public List<GameObject> spriteRenderers = new List<GameObject>();

    private float progress;

    private bool useOutline;

    /// <summary>
    /// Progress is the interpolation factor for the mask's local Y: 0 gives maskBottom and 1 gives
    /// maskTop. With bottom -1, top 1 and progress 0.25 the mask sits at -0.5. Mathf.Lerp clamps
    /// the factor, so values outside 0..1 pin the mask to one end.
    /// </summary>
    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            progress = value;
            if (mask != null)
            {
                mask.localPosition = new Vector3(mask.localPosition.x, Mathf.Lerp(maskBottom, maskTop, progress), mask.localPosition.z);
            }
        }
    }

    public bool UseOutline
    {
        get
        {
            return useOutline;
        }

        // The field must be assigned before RefreshState runs, because the manager reads
        // UseOutline of every registered outline to decide visibility.
        set
        {
            useOutline = value;
            foreach (GameObject skinnedMeshRenderer in skinnedMeshRenderers)
            {
                skinnedMeshRenderer.SetActive(value);
            }
            foreach(GameObject spriteRenderer in spriteRenderers)
            {
                spriteRenderer.SetActive(value);
            }
            MonoSingleton<DobbleOutlineManager>.instance.RefreshState();
        }
    }

    /// <summary>
    /// Glow objects found here start in the current useOutline state, so a freshly enabled
    /// character matches the flag before anything sets it.
    /// </summary>
    private void OnEnable()
    {
        foreach (var skinnedMeshRenderer in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if (skinnedMeshRenderer.gameObject.layer == LayerMask.NameToLayer("DobbleCharacterGlow"))
            {
                skinnedMeshRenderers.Add(skinnedMeshRenderer.gameObject);
                skinnedMeshRenderer.gameObject.SetActive(useOutline);
            }
        }

        foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
        {
            if (spriteRenderer.gameObject.layer == LayerMask.NameToLayer("DobbleCharacterGlow"))
            {
                spriteRenderers.Add(spriteRenderer.gameObject);
                spriteRenderer.gameObject.SetActive(useOutline);
            }
        }

        // Reassigning through the setter re-applies the mask position from the stored progress.
        Progress = Progress;

        // Registration happens only when HasCreatedInstance reports true; otherwise this outline
        // is not in the manager's list.
        if (MonoSingleton<DobbleOutlineManager>.HasCreatedInstance)
            MonoSingleton<DobbleOutlineManager>.instance.Register(this);
    }

    private void OnDestroy()
    {
        if (MonoSingleton<DobbleOutlineManager>.HasCreatedInstance)
            MonoSingleton<DobbleOutlineManager>.instance.Unregister(this);
    }

    [ExecuteInEditMode]
    public void Collect()
    {
        // Clearing first keeps repeated calls from adding the same objects twice.
        skinnedMeshRenderers.Clear();
        spriteRenderers.Clear();
        foreach (var skinnedMeshRenderer in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if (skinnedMeshRenderer.gameObject.layer == LayerMask.NameToLayer("DobbleCharacterGlow"))
            {
                skinnedMeshRenderers.Add(skinnedMeshRenderer.gameObject);
            }
        }

        foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
        {
            if (spriteRenderer.gameObject.layer == LayerMask.NameToLayer("DobbleCharacterGlow"))
            {
                spriteRenderers.Add(spriteRenderer.gameObject);
            }
        }
    }

    [ExecuteInEditMode]
    public void SetInvisible()
    {
        // This only deactivates the objects. useOutline and the manager's render state stay as
        // they were, so the next UseOutline assignment shows the objects again.
        foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
        {
            skinnedMeshRenderer.gameObject.SetActive(false);
        }
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.gameObject.SetActive(false);
        }
    }
}
