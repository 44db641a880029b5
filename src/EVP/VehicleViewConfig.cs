/*
 * Camera view settings for a vehicle, set in the inspector: look-at and viewpoint transforms plus
 * distance, height, minimum and damping values.
 */
using UnityEngine;

namespace EVP
{
    public class VehicleViewConfig : MonoBehaviour
    {
        public Transform lookAtPoint;
        public Transform driverView;
        public Transform saloonView;
        public Transform hoodView;
        public float viewDistance = 10.0f;
        public float viewHeight = 3.5f;
        public float viewDamping = 3.0f;
        public float viewMinDistance = 3.8f;
        public float viewMinHeight = 0f;
    }
}
