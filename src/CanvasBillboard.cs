/*
 * Every frame rotates this UI element toward lookTransform, measuring from customTransform or from
 * itself. It also draws that direction as a red debug ray.
 */
using UnityEngine;

public class CanvasBillboard : MonoBehaviour {
    public bool useCustomTransform;
    public Transform customTransform;
    [Space]
    public Transform lookTransform;
    [Space]
    public bool freezeX;
    public bool freezeY;
    public bool freezeZ;

    RectTransform selfTransform;
    Transform mainTransform;

    void Awake()
    {
        selfTransform = GetComponent<RectTransform>();
        // Picked once in Awake, so later changes to useCustomTransform are ignored.
        mainTransform = useCustomTransform ? customTransform : transform;
    }

    void Update()
    {
        Vector3 dif = lookTransform.position - mainTransform.position;
        Quaternion key = Quaternion.LookRotation(dif);
        Debug.DrawRay(mainTransform.position, dif, Color.red);

        selfTransform.rotation = key;
    }
}
