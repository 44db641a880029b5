/*
 * In Awake, sets per-layer culling distances on the camera from a list of layer masks and
 * distances.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LayerCullDistances : MonoBehaviour
{
    Camera cam;

    void Awake()
    {
        cam = GetComponent<Camera>();

        var count = cam.layerCullDistances.Length;
        var dists = cam.layerCullDistances;

        foreach (var layerDistance in layerDistances)
        {
            for (int i = 0; i < count; ++i)
            {
                // True when bit i is already set, so mask 0b100 matches only layer 2. Later
                // entries override earlier ones.
                if ((layerDistance.mask.value | 1 << i) == layerDistance.mask.value)
                {
                    dists[i] = layerDistance.distance;
                }
            }
        }

        cam.layerCullDistances = dists;
    }

    [System.Serializable]
    public class LayerDistance
    {
        public LayerMask mask = 0;
        public float distance = 1000f;
    }

    public LayerDistance[] layerDistances;
}
