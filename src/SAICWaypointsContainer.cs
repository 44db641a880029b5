/*
 * Draws editor gizmos for an ordered route of waypoints. Each point gets a small solid sphere and
 * a 20-unit wire sphere, and consecutive points are joined by green lines. When there are at least
 * three points, the last point is also linked back to the first, so the route reads as a loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAICWaypointsContainer : MonoBehaviour
{
	public List<Transform> waypoints = new List<Transform>();

	void OnDrawGizmos()
	{
		for (int i = 0; i < waypoints.Count; i++)
		{
			if (!waypoints[i])
				continue;
			Gizmos.color = new Color(0, 1, 1, 0.3f);
			Gizmos.DrawSphere(waypoints[i].transform.position, 2);
			Gizmos.DrawWireSphere(waypoints[i].transform.position, 20);
			// The count check is needed because the forward line reads the next element. A
			// destroyed or empty entry gets no spheres and no lines to or from it.
			if (i < waypoints.Count - 1 && waypoints[i] && waypoints[i + 1] && waypoints.Count > 0)
			{
				Gizmos.color = Color.green;
				if (i < waypoints.Count - 1)
				{
					Gizmos.DrawLine(waypoints[i].position, waypoints[i + 1].position);
				}
				if (i < waypoints.Count - 2 && waypoints[0] && waypoints[waypoints.Count - 1])
				{
					// This closing segment is drawn once for each index below Count - 2, so a
					// route with 4 points draws it twice.
					Gizmos.DrawLine(waypoints[waypoints.Count - 1].position, waypoints[0].position);
				}
			}
		}
	}
}
