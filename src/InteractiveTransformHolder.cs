/*
 * Holds a target position and rotation that InteractiveTransform.SetTargetPosition copies; when a
 * parent transform is set, Start copies that transform's target into these fields.
 */
using UnityEngine;

public class InteractiveTransformHolder : MonoBehaviour
{
    [Header("Optional")] public InteractiveTransform parentTransform;

    public Vector3 position = Vector3.zero;

    public Vector3 rotation = Vector3.zero;

    private void Start()
    {
        if (parentTransform)
        {
            position = parentTransform.targetPosition;
            rotation = parentTransform.targetRotation;
        }
    }
}
