/*
 * SAICBrakeZone holds a targetSpeed for each brake zone, and in the editor SAICBrakeZonesContainer
 * draws each listed zone's BoxCollider as a translucent red box using that zone's own position,
 * rotation and scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAICBrakeZone : MonoBehaviour
{
    public float targetSpeed = 50;
}


public class SAICBrakeZonesContainer : MonoBehaviour
{
    public List<Transform> brakeZones = new List<Transform>();

    private void OnDrawGizmos()
    {
        for (int i = 0; i < brakeZones.Count; i++)
        {
            Gizmos.matrix = brakeZones[i].transform.localToWorldMatrix;
            Gizmos.color = new Color(1f, 0f, 0f, 0.25f);

            Vector3 size = brakeZones[i].GetComponent<BoxCollider>().size;
            Gizmos.DrawCube(Vector3.zero, size);
        }
    }
}
