using UnityEngine;

public class OldStaredown : MonoBehaviour
{
	public Transform Pointer;
	public float GazeToActivateTime = 2f;
	private Renderer gazeProgressRenderer;
	public float MaxDistance;
	public LayerMask LayerMask;
	float currentGazeTimeLeft;
	public float gazeProgress;

	private iVrGui currentVrGuiObject;
	private bool currentVrObjectAlreadyActivated;

	// Use this for initialization
	void Start()
	{
		// The progress ring must be the first child of Pointer; material access gives this
		// renderer its own material copy.
		gazeProgressRenderer = Pointer.GetChild(0).GetComponent<Renderer>();
		if (gazeProgressRenderer == null)
		{
			Debug.LogError("no GazeProgressRenderer DirectoryNotFoundException!!");
		}
	}

	// Update is called once per frame
	void Update()
	{
		//raycast forward, do stuff if got vrgui-object hit
		RaycastHit hit;
		if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit, MaxDistance, LayerMask))
		{
			//shorten pointer as hit object is closer
			Pointer.localPosition = new Vector3(0, 0, hit.distance);

			//get the vrgui-object component from hit object
			iVrGui hitVrGuiObject = hit.transform.GetComponent<iVrGui>();
			if (hitVrGuiObject != null)
			{
				//if it's same object, increase progress-ring
				if (hitVrGuiObject == currentVrGuiObject)
				{
					//is gazeable, doesnt actively wait for click and hasnt been clicked already?
					if (currentVrGuiObject.IsGazeActivatable() && !currentVrObjectAlreadyActivated)
					{
						// With GazeToActivateTime 2 and 0.5 s left, progress is 1 - 0.5/2 = 0.75.
						currentGazeTimeLeft -= Time.deltaTime;
						gazeProgress = 1 - (currentGazeTimeLeft / GazeToActivateTime);
						UpdateGazeProgressVisuals();
						if (currentGazeTimeLeft < 0)
						{
							currentVrGuiObject.Activate();
							// Gaze activates once per entry; the flag resets only when the gaze
							// leaves the object.
							currentVrObjectAlreadyActivated = true;
						}
					}
					//or click on it alternatively - overrides gazing, maybe only usable in VR Mode though
					if (Input.GetButtonDown("Fire1"))
					{
						currentVrGuiObject.Activate();
						currentVrObjectAlreadyActivated = true;
						gazeProgress = 0;
					}
				}
				else //new guiobject, reset old gaze progress, and so on
				{
					if (currentVrGuiObject != null)
					{
						clearCurrentGuiObject();
					}

					currentVrGuiObject = hitVrGuiObject;
					currentVrGuiObject.OnGazeEnter();
					if (currentVrGuiObject.IsGazeActivatable())
					{
						currentGazeTimeLeft = GazeToActivateTime;
					}
				}
			}
			else //hit object, but no gui object
			{
				clearCurrentGuiObject();
			}
		}
		else //hit nothing
		{
			clearCurrentGuiObject();
			Pointer.localPosition = new Vector3(0, 0, MaxDistance);
		}
	}

	private void clearCurrentGuiObject()
	{
		if (currentVrGuiObject != null)
		{
			currentVrGuiObject.OnGazeLeft();
			currentVrGuiObject = null;
			currentVrObjectAlreadyActivated = false;
			gazeProgress = 0;
			UpdateGazeProgressVisuals();
		}
	}

	private void UpdateGazeProgressVisuals()
	{
		// Clamped to [0.04, 1]: progress 0.75 gives cutoff 0.25, while progress 0.98 stays at
		// 0.04.
		float cutoff = Mathf.Min(1, Mathf.Max(1 - gazeProgress, 0.04f));
		gazeProgressRenderer.material.SetFloat("_Cutoff", cutoff);
	}
}
