/*
 * Flies the attached object as a free camera. Each frame, unless the pointer is off the screen,
 * mouse motion turns it, the movement axes move it and Q/E move it down or up. Yaw and pitch
 * accumulate in fields and the rotation is rebuilt from the one captured in Start.
 */
using UnityEngine;

namespace TunnelEffect {
	public class FreeCameraMove : MonoBehaviour
	{
		public float cameraSensitivity = 150;
		public float climbSpeed = 20;
		public float normalMoveSpeed = 20;
		public float slowMoveFactor = 0.25f;
		public float fastMoveFactor = 3;

		/// <summary>
		/// Accumulated yaw and pitch in degrees; pitch is kept within -90 to 90.
		/// </summary>
		private float rotationX;
		private float rotationY;
		private Quaternion startRotation;

		void Start()
		{
			startRotation = transform.localRotation;
		}

		void Update()
		{
			Vector2 position = Input.mousePosition;
			// Returning here skips movement as well as looking while the pointer is outside the
			// game view.
			if (position.x < 0 || position.x > Screen.width || position.y < 0 || position.y > Screen.height) return;
			
			rotationX += Input.GetAxis ("Mouse X") * cameraSensitivity * Time.deltaTime;
			rotationY += Input.GetAxis ("Mouse Y") * cameraSensitivity * Time.deltaTime;
			rotationY = Mathf.Clamp (rotationY, -90, 90);

			// Rebuilding from startRotation, rather than multiplying onto the current rotation,
			// lets the pitch clamp hold relative to the starting orientation.
			transform.localRotation = startRotation;
			transform.localRotation *= Quaternion.AngleAxis (rotationX, Vector3.up);
			transform.localRotation *= Quaternion.AngleAxis (rotationY, Vector3.left);

			// Shift is tested first, so it wins when Ctrl is also held; with defaults fast is 20 ×
			// 3 = 60 units per second and slow is 20 × 0.25 = 5.
			if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				transform.position += transform.forward * (normalMoveSpeed*fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
				transform.position += transform.right * (normalMoveSpeed*fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
			}
			else if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				transform.position += transform.forward * (normalMoveSpeed*slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
				transform.position += transform.right * (normalMoveSpeed*slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
			}
			else
			{
				transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
				transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;
			}

			// Moves along the object's own up axis, not world up; holding both keys cancels out.
			if (Input.GetKey (KeyCode.Q)) {transform.position -= transform.up * climbSpeed * Time.deltaTime;}
			if (Input.GetKey (KeyCode.E)) {transform.position += transform.up * climbSpeed * Time.deltaTime;}
		}
	}
}
