/*
 * Treats every child of this transform as one spiral and keeps the current one active, cycling
 * forward or back with wrap-around. When a ScreenFader exists, a change fades out, switches in the
 * fade-out callback, then fades in. The `busy` flag drops new requests until the fade-in finishes.
 * SetSpiral picks a spiral by case-insensitive name instead, without fading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpiralChanger : MonoBehaviour
{
    private List<GameObject> spirals = new List<GameObject>();

    /// <summary>
    /// -1 means no spiral has been chosen yet.
    /// </summary>
    private int activechild = -1;

    [SerializeField]
    private ScreenFader ScreenFader;

    private bool busy;

    private void Start()
    {
        // The list is built here only if SetSpiral has not already built it.
        if (spirals.Count == 0)
        {
            BuildSpiralsArray();
            activechild = 0;
            spirals[activechild].SetActive(true);
        }
        // The serialized reference is replaced by the scene search. If the search finds none,
        // changes happen instantly with no fading.
        ScreenFader = FindObjectOfType<ScreenFader>();
    }

    private void BuildSpiralsArray()
    {
        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            spirals.Add(transform.GetChild(i).gameObject);
        }
    }

    public void NextSpiral()
    {
        if (ScreenFader == null)
        {
            SetNextSpiral();
        }
        else if (!busy)
        {
            // `busy` is cleared only by the fade-in callback in ChangeSpiral, so it covers the
            // whole fade-out, switch and fade-in sequence.
            busy = true;
            ScreenFader.FadeOut(0.125f, SetNextSpiral);
        }
    }

    public void PreviousSpiral()
    {
        if (ScreenFader == null)
        {
            SetPreviousSpiral();
        }
        else if (!busy)
        {
            busy = true;
            ScreenFader.FadeOut(0.125f, SetPreviousSpiral);
        }
    }

    private void SetNextSpiral()
    {
        ChangeSpiral(1);
    }

    private void SetPreviousSpiral()
    {
        ChangeSpiral(-1);
    }

    private void ChangeSpiral(int modifier)
    {
        spirals[activechild].SetActive(false);
        activechild += modifier;
        // Wrap-around example with 3 spirals: at index 0 with -1, the index goes to 2; at index 2
        // with +1, it goes to 0.
        if (activechild < 0)
        {
            activechild = spirals.Count - 1;
        }
        else if (activechild >= spirals.Count)
        {
            activechild = 0;
        }
        spirals[activechild].SetActive(true);
        if (ScreenFader != null)
        {
            ScreenFader.FadeIn(0.125f, delegate
            {
                busy = false;
            });
        }
    }

    /// <summary>
    /// Every child whose name does not match is deactivated. Each match is activated, and the last
    /// matching index becomes the active one.
    /// </summary>
    public void SetSpiral(string prefabName)
    {
        if (spirals.Count == 0)
        {
            BuildSpiralsArray();
        }
        string lowerName = prefabName.ToLowerInvariant();
        int matchIndex = -1;
        for (int i = 0; i < spirals.Count; i++)
        {
            if (spirals[i].name.ToLowerInvariant().Equals(lowerName))
            {
                matchIndex = i;
                spirals[matchIndex].SetActive(true);
                activechild = i;
                continue;
            }
            spirals[i].SetActive(false);
        }
        // With no match, the previous active spiral comes back on. On a first call with none
        // chosen, index 0 does.
        if (matchIndex == -1)
        {
            if (activechild == -1)
            {
                activechild = 0;
            }
            spirals[activechild].SetActive(true);
        }
    }
}
