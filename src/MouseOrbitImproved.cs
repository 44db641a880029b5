/*
 * Orbits the camera around a target at a set distance and spins it horizontally on its own until
 * touch input takes over. A one-finger drag changes yaw and pitch, and a two-finger pinch changes
 * the distance. Either one turns auto-spin off for delay seconds through ManualRotate. Each frame
 * the pitch is clamped and the camera is placed distance units back along its rotated view
 * direction.
 */
using UnityEngine;

public class MouseOrbitImproved : MonoBehaviour {

	//touch
	public bool useTouch = false;
	public float pinchSpeed;
	private float lastDist;
	private float curDist;

	public Transform target;
	public float distance = 1.5f;

	public int cameraSpeed = 5;
	public float xSpeed = 175.0f;
	public float ySpeed = 75.0f;

	public int yStart = 0;
	public int yMinLimit = 10;
	public int yMaxLimit = 80;

	public float minDistance = .5f;
	public float maxDistance = 1.5f;


	private float x = 0.0f;
	private float y = 0.0f;

	bool isManualRotate = false;

	private float delay = 5.0f;

	private Touch touch;

	// Use this for initialization
	void Start ()
	{
		// Starts from the camera's current angles so the first frame does not snap.
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;

		// Make the rigid body not change rotation
		if(GetComponent<Rigidbody> ())
			GetComponent<Rigidbody>().freezeRotation = true;
	}

	float startTime;
	float endTime;

	void Update (){
		if (target && GetComponent<Camera> ()) {

			// With the default xSpeed, auto-spin adds 175 * 0.002 = 0.35 degrees of yaw per frame.
			if(isManualRotate == false)
				x += xSpeed * 0.002f;
			else{
				// ManualRotate sets startTime to the level time, and it then climbs by frame time,
				// so manual mode ends about delay (5) seconds after the last touch.
				startTime += Time.deltaTime;
				if(startTime > endTime){
					isManualRotate = false;
				}
			}
		
			#region touch
			if (Input.touchCount == 1)
			{
				
				if (Input.GetTouch(0).phase == TouchPhase.Moved && useTouch)
				{
					
					touch = Input.GetTouch(0);
				
					// Rotate Camera from touch
					x += touch.deltaPosition.x * xSpeed * 0.02f;
					y -= touch.deltaPosition.y * ySpeed * 0.02f;
					ManualRotate();
				}
			}
			if (Input.touchCount > 1)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved
				    || Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					
					if (useTouch)
					{
						Touch touchZero = Input.GetTouch(0);
						Touch touchOne = Input.GetTouch(1);
						
						
						
						curDist = Vector2.Distance(touchZero.position, touchOne.position);
						// Fingers moving apart add the size of their combined movement times
						// pinchSpeed / 10 to the distance; fingers moving together subtract it. The
						// distance stays within minDistance..maxDistance.
						if (curDist > lastDist)
						{
							distance += Vector2.Distance(touchZero.deltaPosition,
							                             touchOne.deltaPosition) * pinchSpeed / 10;
							
						}
						else
						{
							distance -= Vector2.Distance(touchZero.deltaPosition,
							                             touchOne.deltaPosition) * pinchSpeed / 10;
							
						}
						distance = Mathf.Clamp(distance, minDistance, maxDistance);
						// Kept so the next frame can tell whether the fingers spread or closed.
						lastDist = curDist;
						ManualRotate();
					}
				}
			}
			#endregion
			
			// Keeps pitch within yMinLimit..yMaxLimit, which is 10..80 by default.
			y = ClampAngle (y, yMinLimit, yMaxLimit);
			Quaternion rotation = Quaternion.Euler (y, x, 0);
			Vector3 direction = new Vector3(0,0,-distance);

			// With pitch 0, yaw 0 and distance 1.5, the camera lands at target.position + (0, 0,
			// -1.5).
			Vector3 position = rotation * direction + target.position;

			transform.rotation = rotation;
			transform.position = position;
		}
	}

	void ManualRotate ()
	{

		isManualRotate = true;
		startTime = Time.timeSinceLevelLoad;
		endTime = Time.timeSinceLevelLoad + delay;
	}

	/// <summary>
	/// Wraps by one turn at most and then clamps: 370 becomes 10, which is then limited to
	/// min..max.
	/// </summary>
	static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}

		return Mathf.Clamp (angle, min, max);
	}


}
