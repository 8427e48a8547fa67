/*
 * Describes where and how the player's view should start. OnEnable disables every other script on
 * this object. SetupCamera moves and rotates the player object to this transform, copies this
 * camera's clear flags and field of view to the main camera, and then deactivates this object.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class TorradorCameraConfig : MonoBehaviour
{
    [SerializeField]
    private float vrDependentFov = -1;
    [SerializeField]
    private float nonVrDependentFov = -1;

    void OnEnable()
    {
        // Only MonoBehaviours are switched off; the Camera component is not a MonoBehaviour and
        // keeps its enabled state, and this component is left enabled.
        MonoBehaviour[] behaviours = gameObject.GetComponents<MonoBehaviour>();
        if (behaviours == null || behaviours.Length == 0)
        {
            return;
        }
        for (int i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i].enabled && behaviours[i] != this)
            {
                behaviours[i].enabled = false;
            }
        }

    }

    public void SetupCamera()
    {

        Camera mainCamera = Camera.main;
        // The player object from TorradorSceneManager is what gets moved and rotated; the main
        // camera only receives settings.
        GameObject mainCameraParent = TorradorSceneManager.GetInstance().GetPlayer();
        Camera thisCamera = GetComponent<Camera>();

        //apply position/rotation to new eyes
        mainCameraParent.transform.position = transform.position;
        mainCameraParent.transform.rotation = transform.rotation;

        //apply camera clear settings
        mainCamera.clearFlags = thisCamera.clearFlags;

        mainCamera.fieldOfView = thisCamera.fieldOfView;


        TorradorVrManager vrManager = FindObjectOfType<TorradorVrManager>();

        if (vrDependentFov > 0 && vrManager.CurrentVrPlatform != TorradorVrManager.VrPlatform.NONE)
        {

        }
        else if (nonVrDependentFov > 0 && vrManager.CurrentVrPlatform == TorradorVrManager.VrPlatform.NONE)
        {

        }

        HandleVRInput();

        //disable myself, wont be needed anymore
        gameObject.SetActive(false);

    }

    void HandleVRInput()
    {
    }

}
