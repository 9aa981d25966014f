/*
 * Keeps one shared on/off switch for the outline render setup, made of the stencil camera, the
 * glow blur camera and the outline renderer. The switch is on while at least one registered
 * DobbleOutline has UseOutline set. Outlines join and leave through Register and Unregister, and
 * each call recomputes the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DobbleOutlineManager : MonoSingleton<DobbleOutlineManager>
{
    [SerializeField]
    private GameObject stencilCameraObj;

    [SerializeField]
    private GameObject glowBlurCameraObj;

    [SerializeField]
    private GameObject outlineRenderer;

    private List<DobbleOutline> dobbleOutlines = new List<DobbleOutline>();

    private bool isOutlineVisible;

    public bool IsOutlineVisible
    {
        get
        {
            return isOutlineVisible;
        }

        set
        {
            isOutlineVisible = value;

            stencilCameraObj.SetActive(value);
            glowBlurCameraObj.SetActive(value);
            outlineRenderer.SetActive(value);
        }
    }

    private void Awake()
    {
        // Sets the singleton instance in Awake so outlines enabled afterwards can register.
        MonoSingleton<DobbleOutlineManager>.sInstance = this;
    }

    private void Start()
    {
        // Starts hidden until a registered outline asks for the outline.
        IsOutlineVisible = false;
    }

    public void Register(DobbleOutline dobbleOutline)
    {
        // The Contains check keeps a second Register from adding a duplicate entry.
        if (!dobbleOutlines.Contains(dobbleOutline))
            dobbleOutlines.Add(dobbleOutline);

        RefreshState();
    }

    public void Unregister(DobbleOutline dobbleOutline)
    {
        if (dobbleOutlines.Contains(dobbleOutline))
            dobbleOutlines.Remove(dobbleOutline);

        RefreshState();
    }

    public void RefreshState()
    {
        // Stops at the first outline in use. With no entries, or none in use, all three outline
        // objects are turned off.
        foreach (var dobbleOutline in dobbleOutlines)
        {
            if (dobbleOutline.UseOutline)
            {
                IsOutlineVisible = true;
                return;
            }
        }
        IsOutlineVisible = false;
    }
}
