/*
 * Pushes the attached Rigidbody by a fixed speed along a configurable direction each time the
 * configured key is pressed.
 */
using UnityEngine;

namespace EVP
{
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyImpulse : MonoBehaviour
    {
        private Rigidbody m_rigidbody;

        public float velocity = 6f;
        public Vector3 direction = Vector3.up;
        public KeyCode key = KeyCode.E;

        private void OnEnable()
        {
            m_rigidbody = GetComponent<Rigidbody>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(key))
            {
                // VelocityChange ignores mass, so every press adds exactly velocity units per
                // second along direction; a zero direction normalizes to zero and adds nothing.
                m_rigidbody.AddForce(direction.normalized * velocity, ForceMode.VelocityChange);
            }
        }
    }
}
