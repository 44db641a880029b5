/*
 * Gives static access to the main camera, its object and its transform, caching them and querying
 * Camera.main again only when the cached object is gone or inactive.
 */
using UnityEngine;

public abstract class StaticCamera : MonoBehaviour
{
    private static UnityEngine.Camera cam;
    private static GameObject camObject;
    private static Transform camTransform;

    protected StaticCamera()
    {
    }

    public static GameObject Object
    {
        get
        {
            UpdateCamera();
            return camObject;
        }
    }

    public static UnityEngine.Camera Camera
    {
        get
        {
            UpdateCamera();
            return cam;
        }
    }

    public static Transform Transform
    {
        get
        {
            UpdateCamera();
            return camTransform;
        }
    }

    public static Vector3 Position
    {
        get
        {
            UpdateCamera();
            // Returns Vector3.zero when no camera is tagged as main.
            return Transform ? Transform.position : Vector3.zero;
        }
    }

    public static Quaternion Rotation
    {
        get
        {
            UpdateCamera();
            return Transform ? Transform.rotation : Quaternion.identity;
        }
    }

    static void UpdateCamera()
    {
        // A destroyed object compares equal to null in Unity, so a removed or disabled camera
        // causes a fresh lookup on the next access.
        if (camObject == null || !camObject.activeSelf || !camObject.activeInHierarchy)
        {
            cam = UnityEngine.Camera.main;
            if (cam)
            {
                camObject = cam.gameObject;
                camTransform = cam.transform;
            }
            else
            {
                // All three fields are cleared together, so callers see null rather than an old
                // camera's object.
                camObject = null;
                camTransform = null;
            }
        }
    }
}
