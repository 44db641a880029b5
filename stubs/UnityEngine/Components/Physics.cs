// Stand-in for the Unity engine API (UnityEngine physics: Rigidbody, colliders, Collision, Physics queries): not Unity, only what the game's scripts call; bodies are not simulated, ray queries test Box colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic, freezeRotation;


        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += Change(force, mode);
        }
        Vector3 Change(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.VelocityChange: return f;
                case ForceMode.Impulse: return f / mass;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                default: return f * Time.fixedDeltaTime / mass;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        /// <summary>
        /// Only BoxCollider answers ray queries in this stub: every other collider returns false
        /// here and is never hit, unlike Unity, where sphere, capsule and mesh colliders are hit as
        /// well.
        /// </summary>
        internal virtual bool Cast(Ray ray, float max, out float dist) { dist = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override bool Cast(Ray ray, float max, out float dist)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center, d = transform.InverseTransformPoint(ray.origin + ray.direction) - transform.InverseTransformPoint(ray.origin);
            Vector3 h = size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -h[i] || o[i] > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                near = Mathf.Max(near, t1);
                far = Mathf.Min(far, t2);
            }
            if (near > far || near < 0f || near > max) return false;
            dist = near;
            return true;
        }
    }

    public class Collision
    {
        public Collider collider;
        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Cast(ray, maxDistance, out float d))
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            return hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (RaycastHit h in RaycastAll(ray, maxDistance, layerMask))
                if (!any || h.distance < hitInfo.distance)
                {
                    hitInfo = h;
                    any = true;
                }
            return any;
        }
    }
}
