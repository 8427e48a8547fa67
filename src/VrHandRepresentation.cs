/*
 * Shows one of four serialized controller models, chosen from the controller type reported by a
 * TorradorVrManager found in the scene, or hides all of them. SetVisibility is the entry point:
 * showing forces a fresh lookup and rebuild, and hiding deactivates every root. OnEnable reapplies
 * the stored flag.
 */
using UnityEngine;

/// <summary>
/// Shows the right hand and controller, depending on the Daydream/GearVR availability.
/// Shows an alternative representation if neither available.
/// </summary>
public class VrHandRepresentation : MonoBehaviour {

	[SerializeField]
	private GameObject OculusGoRemoteRoot = null;
	[SerializeField]
	private GameObject GearVrRemoteRoot = null;
	[SerializeField]
	private GameObject DaydreamRemoteRoot = null;
	[SerializeField]
	private GameObject FallbackRemoteRoot = null;

	/// <summary>
	/// Starts false, so a newly enabled component hides all four roots until SetVisibility(true) is
	/// called.
	/// </summary>
	private bool visible = false;

	/// <summary>
	/// Found by scene search on the first refresh and cached for later ones.
	/// </summary>
	private TorradorVrManager torradorVrManager;
	private TorradorVrManager.ControllerType lastControllerType;

	private void OnEnable () {
		SetVisibility (visible);
	}

	private void RefreshRepresentation (bool force) {
		if (torradorVrManager == null) {
			torradorVrManager = FindObjectOfType<TorradorVrManager>();
		}
		TorradorVrManager.ControllerType controllerType = torradorVrManager.GetControllerType();
		// force skips the change check, so the models are rebuilt even when the type is the same
		// as last time.
		if (force || controllerType != lastControllerType) {
			SetRepresentation (controllerType);
			lastControllerType = controllerType;
		}
	}

	private void SetRepresentation (TorradorVrManager.ControllerType controllerType) {
		// Deactivating every root first means only the matched one is left active.
		OculusGoRemoteRoot.SetActive (false);
		GearVrRemoteRoot.SetActive (false);
		DaydreamRemoteRoot.SetActive (false);
		FallbackRemoteRoot.SetActive (false);

		switch (controllerType) {
			case TorradorVrManager.ControllerType.OCULUS_GO_REMOTE:
				OculusGoRemoteRoot.SetActive (true);
				break;
			case TorradorVrManager.ControllerType.GEARVR_REMOTE:
				GearVrRemoteRoot.SetActive (true);
				break;
			case TorradorVrManager.ControllerType.DAYDREAM_REMOTE:
				DaydreamRemoteRoot.SetActive (true);
				break;
			// Any type not listed above shows the fallback model.
			default:
				FallbackRemoteRoot.SetActive (true);
				break;
		}
	}

	public bool IsVisible () {
		return visible;
	}

	public void SetVisibility (bool newValue) {
		visible = newValue;
		if (visible) {
			// Showing always forces a rebuild, because hiding deactivated every root.
			RefreshRepresentation (true);
		}
		else {
			OculusGoRemoteRoot.SetActive (false);
			GearVrRemoteRoot.SetActive (false);
			DaydreamRemoteRoot.SetActive (false);
			FallbackRemoteRoot.SetActive (false);
		}
	}
}
