/*
 * While a tagged collider stays inside this trigger, compares the vehicle's speed with the limit.
 * If the player is driving too fast, records a police-stop analytics event and raises the zone's
 * event.
 */
using System.Collections.Generic;
using Analytics;
using UnityEngine;
using UnityEngine.Events;
using EVP;

public class SpeedLimitZone : MonoBehaviour
{
	public float speedLimit = 60;
	[Space]
	public string tagName = "Player";

	[SerializeField]
	public UnityEvent onSpeedLimitReached;

	void OnTriggerStay(Collider c)
	{
		if (c.gameObject.CompareTag(tagName))
		{
			VehicleController ctr = c.GetComponentInParent<VehicleController>();
			VehicleStandardInput input = c.GetComponentInParent<VehicleStandardInput>();
			// Requiring the input to be enabled means the event fires only while the player can
			// still drive. It repeats on every physics step while the speed stays above the limit.
			if (ctr && ctr.speed > speedLimit && input.enabled)
			{
				AnalyticsEventTracker.Track(FlurryEvent.STOPPED_BY_POLICE, new KeyValuePair<string, string>[0]);
				onSpeedLimitReached.Invoke();
			}
		}
	}
}
