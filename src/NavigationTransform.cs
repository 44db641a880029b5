/*
 * Rotates a UI pointer each physics step so it points from a reference transform toward a target,
 * and shows the distance to that target. Setting Target shows the navigator object when a target
 * is given and hides it when cleared; OnEnable reapplies the inspector value so visibility matches
 * it. The pointer angle is the reference's Euler angles minus those of the look rotation toward
 * the target, plus rotationOffset, with y and z then swapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationTransform : MonoBehaviour
{
    public GameObject navigatorObject;

    public RectTransform navigatorRect;

    public Transform offsetTransform;

    [Space] public bool freezeX;

    public bool freezeY;

    [Space] public UnityEngine.UI.Text distanceText;

    [Space] public bool useSelfTransform;

    public Transform selfTransform;

    public Vector3 rotationOffset = Vector3.zero;

    public float distanceTreshold = 500f;

    private Vector3 direction, selfForward, euler;

    private float distance;

    public Transform target;

    public Transform Target
    {
        get { return target; }

        set
        {
            target = value;
            navigatorObject.SetActive(target != null);
        }
    }

    private void OnEnable()
    {
        if (!selfTransform)
        {
            selfTransform = transform;
        }

        Target = target;
    }

    private void OnDisable()
    {
    }

    private void FixedUpdate()
    {
        if (target)
        {
            selfForward = selfTransform.rotation.eulerAngles;

            if (offsetTransform)
            {
                // Subtracting the difference leaves selfForward equal to the offset transform's
                // angles, so that transform's orientation replaces the reference's.
                selfForward -= selfForward - offsetTransform.rotation.eulerAngles;
            }

            direction = target.position - selfTransform.position;
            distance = direction.magnitude;
            // The scale by 90 only lengthens the debug ray below, since the rotation uses the
            // normalized vector.
            direction = direction.normalized * 90;
            euler = selfForward - Quaternion.LookRotation(direction.normalized).eulerAngles + rotationOffset;

            var store = euler.y;
            // Moves z into y (or zero when freezeY is set) and the yaw difference into z, so a
            // heading change turns the 2D pointer within its plane.
            euler.y = freezeY ? 0 : euler.z;
            euler.z = store;

            if (freezeX)
            {
                euler.x = 0;
            }

            navigatorRect.localEulerAngles = euler;

            if (distanceText)
            {
                // Below the threshold, whole metres are shown; otherwise kilometres with one
                // decimal. With the default 500, 320 gives "320m" and 1530 gives "1.5km".
                distanceText.text = distance < distanceTreshold ? string.Format("{0}m", (int)distance) : string.Format("{0:0.0}km", distance / 1000f);
            }

            Debug.DrawRay(selfTransform.position, direction * 10f, Color.blue);
            Debug.DrawRay(selfTransform.position, selfTransform.forward * 10f, Color.blue);
        }
    }

    public void ClearTarget()
    {
        Target = null;
    }
}
