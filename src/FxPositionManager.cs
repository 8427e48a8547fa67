/*
 * Records the effects root's offset from the player at start, and can place that root under the
 * main camera, either so it stays there or just to realign it once. On start it also gives every
 * transform under the root a LocalPositionFixer. Later, it calls ResetLocalPos on each fixer
 * whenever the root is re-placed. Whether the root is locked to the head comes from a stored
 * preference, which is forced off on Daydream.
 */
using UnityEngine;

/// <summary>
/// This class manages the position of the effects relative to the player.
/// </summary>
public class FxPositionManager : MonoBehaviour
{
    public GameObject FxRootObject;
    /// <summary>
    /// Set at start to this object's position minus the player's, and used as the root's local
    /// position under the camera.
    /// </summary>
    public Vector3 OffsetToPlayer;
    public bool ApplyPositionFixer = true;

    /// <summary>
    /// Just initialize on startup
    /// </summary>
    public void Start()
    {
        if (FxRootObject == null)
        {
            Debug.LogError("FxRootObject must not be null");
            return;
        }

        if (ApplyPositionFixer)
        {
            // GetComponentsInChildren includes the root itself, so the root gets a fixer too.
            Transform[] fxTransforms = FxRootObject.transform.GetComponentsInChildren<Transform>();
            foreach (Transform fxTrans in fxTransforms)
            {
                if (fxTrans.GetComponent<LocalPositionFixer>() == null)
                {
                    fxTrans.gameObject.AddComponent<LocalPositionFixer>();
                }
            }
        }

        GameObject player;

        if (TorradorSceneManager.GetInstance())
        {
            player = TorradorSceneManager.GetInstance().GetPlayer();
        } else
        {
            player = Camera.main.gameObject;
        }

        OffsetToPlayer = transform.position - player.transform.position;

        // Defaults to 0 when the preference is absent, so the spiral stays unlocked.
        int lockSpiralValue = PlayerPrefs.GetInt(SettingsUiManager.lockSpiralToHeadPrefString);

        TorradorVrManager vrManager = FindObjectOfType<TorradorVrManager>();
        if (vrManager && vrManager.CurrentVrPlatform == TorradorVrManager.VrPlatform.DAYDREAM)
        {
            lockSpiralValue = 0;
        }

        if (lockSpiralValue > 0)
        {
            LockSpiralToHead();
        }
    }

    /// <summary>
    /// Locks Spiral to Head, requires FxRootObject.
    /// </summary>
    public void LockSpiralToHead()
    {
        if (FxRootObject == null)
        {
            Debug.LogError("FxRootObject must not be null");
            return;
        }

        Camera cam = Camera.main;
        // Parenting to the camera makes the root follow head movement from now on.
        FxRootObject.transform.parent = cam.transform;
        FxRootObject.transform.localRotation = Quaternion.identity;

        FxRootObject.transform.localPosition = OffsetToPlayer;

        LocalPositionFixer[] fxFixerList = FxRootObject.transform.GetComponentsInChildren<LocalPositionFixer>();

        foreach (LocalPositionFixer fxFixer in fxFixerList)
        {
            fxFixer.ResetLocalPos();
        }
    }

    /// <summary>
    /// Realigns spiral to head.
    /// </summary>
    public void RealignSpiralToHead()
    {
        if (FxRootObject == null)
        {
            Debug.LogError("FxRootObject must not be null");
            return;
        }

        Camera cam = Camera.main;
        FxRootObject.transform.parent = cam.transform;
        FxRootObject.transform.localRotation = Quaternion.identity;
        FxRootObject.transform.localPosition = OffsetToPlayer;

        // Detaching after placement leaves the root at the aligned pose in world space, without
        // following later head movement.
        FxRootObject.transform.parent = null;

        LocalPositionFixer[] fxFixerList = FxRootObject.transform.GetComponentsInChildren<LocalPositionFixer>();

        foreach (LocalPositionFixer fxFixer in fxFixerList)
        {
            fxFixer.ResetLocalPos();
        }
    }
}
