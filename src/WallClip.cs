using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WallClip : MonoBehaviour
{
    public Transform target;

    private Transform m_Transform;
    public class RayHitComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            float t = ((RaycastHit)x).distance;
            return t.CompareTo(((RaycastHit)y).distance);
        }
    }
    private RayHitComparer rayHitComparer;
    private RaycastHit nearestHit;
    private string dontClipTag = "Player"; // the Tag you would like to tell the raycast to skip.

    void Start()
    {
        m_Transform = transform;
        rayHitComparer = new RayHitComparer();
    }

    void LateUpdate()
    {
        bool hitcomp = false;
        Vector3 direction = (m_Transform.position - target.position); // find the direction to target.
        float targetOffest = direction.magnitude; // The Origianl distance between the target and camera.
        Debug.DrawRay(target.position, direction, Color.green);
        RaycastHit[] hits = Physics.RaycastAll(target.position, direction, targetOffest);
        System.Array.Sort(hits, rayHitComparer); // Sorts the Array Of Rays so the nearest one is sent out.
        float nearest = Mathf.Infinity;

        for (int i = 0; i < hits.Length; i++) // This parses out the nearest raycast out of the array.
        {
            if (hits[i].distance < nearest && !hits[i].collider.isTrigger)
            {
                // Hits without a rigidbody count; rigidbodies tagged with dontClipTag are skipped.
                if (hits[i].collider.attachedRigidbody == null || !hits[i].collider.attachedRigidbody.CompareTag(dontClipTag))
                {
                    nearest = hits[i].distance; // This sets the Distance towards the nearest object between the target and camera.
                    nearestHit = hits[i]; // This checks for the nearest object between the target and camera.
                    hitcomp = true; // This Tells the comparer that there was indeed a hit.
                }
            }
        }

        if (hitcomp) // If A Hit occurs...
        {
            m_Transform.position = nearestHit.point;
        }
    }

    void WallClipEnable(bool _enabled)
    {
        enabled = _enabled;
    }

    void SetTarget(Transform _target)
    {
        target = _target;
    }
}
