/*
 * Keeps this object at a fixed distance from the target, on the side opposite the sun transform's
 * forward axis, and gives it the sun's rotation.
 */
using UnityEngine;

public class SunOrbit : MonoBehaviour
{
	[Space]
	public float distance = 5f;
	public Transform sunTransform;
	public Transform targetTransform;
	Quaternion directionRotatio;

	Vector3 distanceVector;

	Transform self;

	void Start()
	{
		self = transform;
		distanceVector = new Vector3(0f, 0f, -distance);
	}

	void LateUpdate()
	{
		// Reapplied every frame so that changes to distance take effect while playing.
		distanceVector.z = -distance;
		self.position = sunTransform.rotation * distanceVector + targetTransform.position;
		self.rotation = sunTransform.rotation;
	}
}
