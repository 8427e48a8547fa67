using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows this object only on chosen headset types: kept when the current platform's presence in the
/// mask equals activeOnMaskInclusion, otherwise deactivated.
/// </summary>
public class VrPlatformDependentGameObject : MonoBehaviour {

    [SerializeField]
    private List<TorradorVrManager.VrPlatform> platformFilterMask = new List<TorradorVrManager.VrPlatform>();

    [SerializeField]
    private bool activeOnMaskInclusion;

    // Use this for initialization
    void Start() {
        DeactivateIfNeedBe();
    }

    /// <summary>
    /// Rechecked on every enable so that reactivating the object does not bypass the filter.
    /// </summary>
    private void OnEnable() {
        DeactivateIfNeedBe();
    }

    private void DeactivateIfNeedBe() {
        TorradorVrManager manager = FindObjectOfType<TorradorVrManager>();
        if(manager != null) {
            bool itemInMask = platformFilterMask.Contains(manager.CurrentVrPlatform);
            if(activeOnMaskInclusion != itemInMask) {
                //we're deactivating this, if either
                //active is true but the manager is not in our mask or 
                //active is false and the manager is in our mask.
                gameObject.SetActive(false);
            }
        }else {
            //deactivate if there's no manager.
            gameObject.SetActive(false);
        }
    }

}
