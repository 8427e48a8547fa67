/*
 * Deactivates its GameObject when the running platform does not match a configured list of
 * platforms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlatformDependendGameObject : MonoBehaviour
{
    [SerializeField] private bool activeOnMaskInclusion;
    [SerializeField] private List<RuntimePlatform> platformFilterMask = new List<RuntimePlatform>();

    // Start is called before the first frame update
    private void Start()
    {
        DeactivateIfNeedBe();
    }

    private void OnEnable()
    {
        DeactivateIfNeedBe();
    }

    private void DeactivateIfNeedBe()
    {
        // The object stays active only when the platform's membership in the list equals
        // activeOnMaskInclusion. For example, a flag of true with [Android] in the list keeps the
        // object active on Android and turns it off on every other platform.
        if (activeOnMaskInclusion != platformFilterMask.Contains(Application.platform))
            gameObject.SetActive(false);
    }
}
