/*
 * Lets a mouse click drive CurvedUI buttons: every frame it asks the CurvedUI raycaster for the
 * objects under the cursor and, on Fire1 down, activates each mouse-clickable VrUGuiButton among
 * them.
 */
using CurvedUI;
using UnityEngine;

public class MouseRayToCuiController : MonoBehaviour
{
	public CurvedUIRaycaster CuiRaycaster;


	// Update is called once per frame
	void Update()
	{
		Camera cam = Camera.main;
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);

		var hits = CuiRaycaster.GetObjectsUnderScreenPos(Input.mousePosition);

		if (Input.GetButtonDown("Fire1"))
		{
			foreach (GameObject hit in hits)
			{
				VrUGuiButton vrButton = hit.GetComponent<VrUGuiButton>();

				if (vrButton != null && vrButton.isMouseClickable)
				{
					Debug.Log("Energize!");
					vrButton.Activate();
				}
			}
		}
	}
}
