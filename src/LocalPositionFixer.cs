/*
 * Captures the object's local position at Start and writes it back every frame; ResetLocalPos
 * captures the current one again.
 */
using UnityEngine;

public class LocalPositionFixer : MonoBehaviour
{
	public Vector3 LocalPos;

	void Start()
	{
		LocalPos = transform.localPosition;
	}

	public void ResetLocalPos()
	{
		LocalPos = transform.localPosition;
	}

	void Update()
	{
		transform.localPosition = LocalPos;
	}
}
