/*
 * Connects the SAICSmartAICar driving logic to an EVP.VehicleController and tracks how far the car
 * has travelled along the waypoint loop. Engine passes the computed motor, steer and brake inputs,
 * scaled by the modifiers, to the controller and reads its speed and steer angle back. Navigation
 * adds up the lengths of finished segments plus progress on the current one to give
 * totalDistancePassed, and maxDistancePassed keeps its peak. When controlledByUser is set, the
 * automatic direction updates and raycasts are skipped, and several base behaviours are replaced
 * with empty overrides.
 */
using UnityEngine;

[RequireComponent(typeof(EVP.VehicleController))]
public class EVPSmartAICarController : SAICSmartAICar
{
	public EVP. VehicleController  controller  {  get; protected set; }

	[Header("Vehicle control")]
	public bool controlledByUser;

	[Range(0.01f, 2.0f), Space]
	public float brakeMod = 1.0f;
	[Range(0.01f, 2.0f)]
	public float accelerationMod = 1.0f;

	public float steeringSpeed = 5;

	/// <summary>
	/// Starts at negative infinity, so the first measured distance always becomes the maximum.
	/// </summary>
	public float maxDistancePassed = float.NegativeInfinity;

	[Range(0f, 50f), Header("Destination")]
	public float maxDestinationDeviation;

	[HideInInspector]
	public float lastWaypointPassTime;

	public float totalDistancePassed;
	protected float waypointDistancePassed;
	protected float distanceToWaypoint;
	float waypointDistance;

	void Awake()
	{
		controller = GetComponent<EVP.VehicleController>();
		// The AI speed limit is taken from the controller's forward top speed.
		maximumSpeed = controller.maxSpeedForward;
	}

	protected override void Engine()
	{
		// Reversing is shown by a negative throttle, not a separate gear.
		controller.throttleInput = reversing ? -motorInput * accelerationMod :
			motorInput * accelerationMod;
		controller.steerInput = steerInput;
		controller.brakeInput = brakeInput * brakeMod;

		speed = controller.speed;
		steerAngle = controller.steerAngle;
	}

	protected override void Navigation()
	{
		// A change in totalWaypointPassed during base.Navigation shows that a waypoint was just
		// passed.
		var waypointsPassedBefore = totalWaypointPassed;

		base.Navigation();

		if (waypointsPassedBefore != totalWaypointPassed)
		{
			lastWaypointPassTime = Time.realtimeSinceStartup;
			// Wraps to the last waypoint when the current index is 0.
			var prevWpIndex = currentWaypoint == 0
				? waypointsContainer.waypoints.Count - 1 : currentWaypoint - 1;
			// The length of the finished segment is added before the new segment's length is
			// measured.
			waypointDistancePassed += waypointDistance;
			waypointDistance = Vector3.Distance(
				waypointsContainer.waypoints[currentWaypoint].transform.position,
				waypointsContainer.waypoints[prevWpIndex].transform.position);
		}

		// Progress along the current segment. For example, a 10-unit segment with the car 4 units
		// from its waypoint gives 6, and the value can be negative if the car is farther away than
		// the segment length.
		distanceToWaypoint = waypointDistance - Vector3.Distance(
			waypointsContainer.waypoints[currentWaypoint].transform.position,
			transform.position);

		
		totalDistancePassed = waypointDistancePassed + distanceToWaypoint;
		if (totalDistancePassed > maxDistancePassed)
			maxDistancePassed = totalDistancePassed;
	}

	public override void AntiRollBars()
	{
	}

	public override void ShiftGears()
	{
	}

	/// <summary>
	/// Nudges the destination by a random offset of up to maxDestinationDeviation on x and z,
	/// leaving height unchanged.
	/// </summary>
	protected override void UpdateDirection()
	{
		if (controlledByUser)
			return;

		base.UpdateDirection();
		navigator.destination += new Vector3(
			Random.Range(-maxDestinationDeviation, maxDestinationDeviation), 0, Random.Range(-maxDestinationDeviation, maxDestinationDeviation));
	}

	

	protected override void FixedRaycasts()
	{
		if (!controlledByUser)
			base.FixedRaycasts();
	}

	public override void WheelAlign()
	{
	}

	/// <summary>
	/// Clears the inputs, the waypoint progress and the peak distance so the car can start a new
	/// run from waypoint 0.
	/// </summary>
	public void Reset()
	{
		speed = 0f;
		steerAngle = 0f;
		steerInput = 0f;
		motorInput = 0f;
		brakeInput = 0f;
		reversing = false;
		totalWaypointPassed = 0;
		waypointDistancePassed = 0f;
		waypointDistance = 0f;
		maxDistancePassed = float.NegativeInfinity;
		lap = 0;
		currentWaypoint = 0;
	}
}
