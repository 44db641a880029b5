/*
 * Each physics step rotates this object to face lookTransform, measuring the direction from
 * customTransform when useCustomTransform is set and from itself otherwise.
 */
using UnityEngine;

public class BillboardObject : MonoBehaviour
{
    public bool useCustomTransform;
    public Transform customTransform;
    [Space]
    public Transform lookTransform;
    [Space]
	public bool freezeX;
	public bool freezeY;
	public bool freezeZ;
    
    Transform selfTransform;
    Transform mainTransform;
    
    void Awake()
    {
        selfTransform = transform;
        // Chosen once in Awake, so changing useCustomTransform later has no effect.
        mainTransform = useCustomTransform ? customTransform : selfTransform;
    }

    void FixedUpdate()
    {
        Vector3 dif = lookTransform.position - mainTransform.position;
        Quaternion key = Quaternion.LookRotation(dif);
        
        selfTransform.rotation = key;
    }
}
