/*
 * Each LateUpdate, clamps the local Z angle to the range. DeltaAngle first maps it to signed
 * degrees, so 350 becomes -10.
 */
using UnityEngine;

public class ClampRotation : BaseComponent
{
	public float MinZRotation;
	public float MaxZRotation;

	private void LateUpdate()
	{
		Vector3 angles = transform.localEulerAngles;
		float z = Mathf.DeltaAngle(0f, angles.z);
		float clamped = Mathf.Clamp(z, MinZRotation, MaxZRotation);
		if (clamped != z)
		{
			transform.localEulerAngles = new Vector3(angles.x, angles.y, clamped);
		}
	}
}
