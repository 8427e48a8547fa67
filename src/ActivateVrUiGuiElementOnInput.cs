/*
 * Polls a configured unified VR input every frame and, whenever GetInput returns true for it,
 * calls Activate on an iVrGui component of the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivateVrUiGuiElementOnInput : MonoBehaviour
{
    private TorradorVrManager vrManager;
    [SerializeField] private TorradorVrManager.UnifiedInput vrUnifiedInput = TorradorVrManager.UnifiedInput.NONE;

    // Update is called once per frame
    private void Update()
    {
        if (vrManager == null)
        {
            // The frame that finds the manager does not poll input.
            vrManager = TorradorVrManager.FindObjectOfType<TorradorVrManager>();
            return;
        }

        if (vrManager.GetInput(vrUnifiedInput))
        {
            iVrGui guiElement = GetComponent<iVrGui>();
            if (guiElement != null)
            {
                guiElement.Activate();
            }
        }
    }
}
