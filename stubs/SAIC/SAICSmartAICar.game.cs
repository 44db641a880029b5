// Stand-in for the Smart AI Car asset (SAICSmartAICar): drives toward the waypoints of the game's SAICWaypointsContainer and counts waypoints and laps.
// Compiled into the game's assembly (see src/Game.csproj) because the asset names the game's own SAICWaypointsContainer.
using System;
using UnityEngine;

public class SAICSmartAICar : MonoBehaviour
{
    [Serializable]
    public class Navigator
    {
        public Vector3 destination;
    }

    public SAICWaypointsContainer waypointsContainer;
    public float nextWaypointPassRadius = 10f;
    public Navigator navigator = new Navigator();
    public float maximumSpeed = 20f;
    public float maxSteerAngle = 35f;
    public float cornerGrip = 8f;

    public float motorInput;
    public float steerInput;
    public float brakeInput;
    public float speed;
    public float steerAngle;
    public bool reversing;

    public int currentWaypoint;
    public int totalWaypointPassed;
    public int lap;

    bool m_steering;
    Vector3 m_lastPosition;

    // A car made from a prefab has no route of its own: it takes the scene's route.
    protected virtual void OnEnable()
    {
        if (waypointsContainer == null)
            waypointsContainer = FindObjectOfType<SAICWaypointsContainer>();
        m_lastPosition = transform.position;
    }

    // One fixed step: progress along the route, the destination, steering toward it, then the engine.
    // A subclass that skips base.UpdateDirection() leaves the car to its driver: no inputs are computed or applied then.
    protected virtual void FixedUpdate()
    {
        if (waypointsContainer == null || waypointsContainer.waypoints.Count == 0)
            return;
        m_steering = false;
        Navigation();
        UpdateDirection();
        FixedRaycasts();
        if (m_steering)
        {
            Steer();
            Engine();
        }
        AntiRollBars();
        ShiftGears();
        WheelAlign();
        m_lastPosition = transform.position;
    }

    protected virtual void Navigation()
    {
        Vector3 target = waypointsContainer.waypoints[currentWaypoint].position;
        if (Vector3.Distance(transform.position, target) > nextWaypointPassRadius)
            return;
        totalWaypointPassed++;
        currentWaypoint++;
        if (currentWaypoint >= waypointsContainer.waypoints.Count)
        {
            currentWaypoint = 0;
            lap++;
        }
    }

    protected virtual void UpdateDirection()
    {
        navigator.destination = waypointsContainer.waypoints[currentWaypoint].position;
        m_steering = true;
    }

    protected virtual void FixedRaycasts()
    {
    }

    void Steer()
    {
        Vector3 local = transform.InverseTransformPoint(navigator.destination);
        float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
        steerInput = Mathf.Clamp(angle / maxSteerAngle, -1f, 1f);
        // The speed at which the arc through the destination can be driven: radius = distance / (2 sin angle), v = sqrt(grip * radius).
        float sin = Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad));
        float radius = local.magnitude / Mathf.Max(2f * sin, 0.001f);
        float targetSpeed = Mathf.Min(maximumSpeed, Mathf.Sqrt(cornerGrip * radius));
        motorInput = Mathf.Clamp01((targetSpeed - speed) / 5f);
        brakeInput = Mathf.Clamp01((speed - targetSpeed - 2f) / 5f);
    }

    // Without a vehicle of its own, the base engine only measures the speed from the distance moved.
    protected virtual void Engine()
    {
        speed = Vector3.Distance(transform.position, m_lastPosition) / Time.fixedDeltaTime;
        steerAngle = steerInput * maxSteerAngle;
    }

    public virtual void AntiRollBars()
    {
    }

    public virtual void ShiftGears()
    {
    }

    public virtual void WheelAlign()
    {
    }
}
