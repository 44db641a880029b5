// Stand-in for Edy's Vehicle Physics (EVP.VehicleController, Wheel, WheelData, GroundMaterial): not the asset, a simple speed-integration car with the members the game's scripts use.
using System;
using UnityEngine;

namespace EVP
{
    [Serializable]
    public class Wheel
    {
        public Transform wheelTransform;
        public bool steer;
        public bool drive;
        public bool brake = true;
        public bool handbrake;
        public float radius = 0.35f;
    }

    public class GroundMaterial
    {
        public enum SurfaceType { Hard, Soft }

        public SurfaceType surfaceType;
    }

    public class WheelData
    {
        public Wheel wheel;
        public Transform transform;
        public bool grounded;
        public float angularVelocity;
        public float downforce;
        public Vector3 velocity;
        public Vector2 tireSlip;
        public float combinedTireSlip;
        public GroundMaterial groundMaterial;
    }

    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        public Wheel[] wheels = new Wheel[0];
        public float wheelBase = 2.5f;
        public float maxSteerAngle = 35f;

        public float maxSpeedForward = 27.78f;
        public float maxSpeedReverse = 12f;
        public float maxDriveForce = 2000f;
        public float maxBrakeForce = 3000f;
        public float antiRoll = 0.2f;
        [Range(0f, 1f)] public float driveBalance = 0.5f;
        [Range(0f, 1f)] public float brakeBalance = 0.5f;
        public float tireFriction = 1f;
        public float rollingResistance = 0.5f;
        public bool processContacts;
        public bool computeExtendedTireData;

        float m_steerInput, m_throttleInput, m_brakeInput, m_handbrakeInput;
        public float steerInput { get { return m_steerInput; } set { m_steerInput = Mathf.Clamp(value, -1f, 1f); } }
        public float throttleInput { get { return m_throttleInput; } set { m_throttleInput = Mathf.Clamp(value, -1f, 1f); } }
        public float brakeInput { get { return m_brakeInput; } set { m_brakeInput = Mathf.Clamp01(value); } }
        public float handbrakeInput { get { return m_handbrakeInput; } set { m_handbrakeInput = Mathf.Clamp01(value); } }

        public float speed { get; private set; }
        public float steerAngle { get { return m_steerInput * maxSteerAngle; } }
        public Transform cachedTransform { get { return transform; } }
        public Rigidbody cachedRigidbody { get { return m_rigidbody ? m_rigidbody : (m_rigidbody = GetComponent<Rigidbody>()); } }
        public WheelData[] wheelData { get { if (m_wheelData == null) BuildWheelData(); return m_wheelData; } }

        public Vector3 localImpactVelocity { get; private set; }
        public Vector3 localImpactPosition { get; private set; }
        public Vector3 localDragVelocity { get; private set; }
        public Vector3 localDragPosition { get; private set; }
        public bool isHardImpact { get; private set; }
        public bool isHardDrag { get; private set; }
        public event Action onImpact;

        bool m_dragging;
        [NonSerialized] Rigidbody m_rigidbody;
        [NonSerialized] WheelData[] m_wheelData;

        protected virtual void Awake()
        {
            BuildWheelData();
        }

        void BuildWheelData()
        {
            if (wheels.Length == 0)
            {
                wheels = new Wheel[4];
                for (int i = 0; i < 4; i++)
                    wheels[i] = new Wheel { steer = i < 2, drive = i >= 2, handbrake = i >= 2 };
            }
            m_wheelData = new WheelData[wheels.Length];
            for (int i = 0; i < wheels.Length; i++)
                m_wheelData[i] = new WheelData { wheel = wheels[i], transform = wheels[i].wheelTransform ? wheels[i].wheelTransform : cachedTransform };
        }

        float mass
        {
            get { return cachedRigidbody ? cachedRigidbody.mass : 1000f; }
        }

        protected virtual void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            float m = Mathf.Max(mass, 1f);
            float grip = tireFriction * 9.81f;

            float accel = m_throttleInput * maxDriveForce / m;
            float tractionSlip = Mathf.Max(0f, Mathf.Abs(accel) - grip);
            accel = Mathf.Clamp(accel, -grip, grip);

            float decel = (m_brakeInput * maxBrakeForce + m_handbrakeInput * maxBrakeForce * 0.5f) / m + rollingResistance;
            float brakeSlip = Mathf.Max(0f, decel - grip);
            decel = Mathf.Min(decel, grip);

            // A lasting contact (OnCollisionStay since the last step) holds the car still.
            float v = m_dragging ? 0f : speed + accel * dt;
            if (Mathf.Abs(v) <= decel * dt)
                v = 0f;
            else
                v -= Mathf.Sign(v) * decel * dt;
            speed = Mathf.Clamp(v, -maxSpeedReverse, maxSpeedForward);

            // Turning is limited by the tires: the lateral acceleration speed * yawRate stays within the grip.
            float yawRate = speed * Mathf.Tan(steerAngle * Mathf.Deg2Rad) / wheelBase;
            float maxYawRate = grip / Mathf.Max(Mathf.Abs(speed), 0.1f);
            float lateralSlip = Mathf.Max(0f, Mathf.Abs(yawRate) - maxYawRate) * Mathf.Abs(speed);
            yawRate = Mathf.Clamp(yawRate, -maxYawRate, maxYawRate);
            cachedTransform.rotation = Quaternion.Euler(0f, yawRate * Mathf.Rad2Deg * dt, 0f) * cachedTransform.rotation;
            Vector3 velocity = cachedTransform.forward * speed;
            cachedTransform.position += velocity * dt;
            if (cachedRigidbody)
                cachedRigidbody.velocity = velocity;

            float load = m * 9.81f / Mathf.Max(wheelData.Length, 1);
            foreach (WheelData wd in wheelData)
            {
                float slipY = (wd.wheel.drive ? tractionSlip : 0f) + (wd.wheel.brake || wd.wheel.handbrake ? brakeSlip : 0f);
                // Every wheel reads as grounded here; the real asset takes this from each wheel's
                // ground contact.
                wd.grounded = true;
                wd.downforce = load;
                wd.velocity = velocity;
                wd.angularVelocity = wd.wheel.handbrake && m_handbrakeInput > 0.5f ? 0f : speed / wd.wheel.radius;
                wd.tireSlip = computeExtendedTireData ? new Vector2(lateralSlip, slipY) : Vector2.zero;
                wd.combinedTireSlip = wd.tireSlip.magnitude;
            }

            if (!m_dragging)
                localDragVelocity = Vector3.zero;
            m_dragging = false;
        }

        void OnCollisionEnter(Collision collision)
        {
            isHardImpact = collision.gameObject.GetComponent<Rigidbody>() == null;
            localImpactVelocity = new Vector3(0f, 0f, speed);
            localImpactPosition = new Vector3(0f, 0f, speed >= 0f ? wheelBase : -wheelBase);
            // Any collision stops the car dead here; in the real asset, the Rigidbody's physics
            // handle the collision.
            speed = 0f;
            if (cachedRigidbody)
                cachedRigidbody.velocity = Vector3.zero;
            if (processContacts && onImpact != null)
                onImpact();
        }

        void OnCollisionStay(Collision collision)
        {
            m_dragging = true;
            isHardDrag = collision.gameObject.GetComponent<Rigidbody>() == null;
            localDragVelocity = new Vector3(0f, 0f, speed);
            localDragPosition = localImpactPosition;
        }

        public void ResetVehicle()
        {
            cachedTransform.rotation = Quaternion.Euler(0f, cachedTransform.eulerAngles.y, 0f);
            cachedTransform.position += Vector3.up * 0.5f;
            speed = 0f;
            if (cachedRigidbody)
                cachedRigidbody.velocity = Vector3.zero;
        }

        public void Reset()
        {
            speed = 0f;
            m_steerInput = m_throttleInput = m_brakeInput = m_handbrakeInput = 0f;
            localImpactVelocity = localDragVelocity = Vector3.zero;
            if (cachedRigidbody)
                cachedRigidbody.velocity = Vector3.zero;
            foreach (WheelData wd in wheelData)
            {
                wd.angularVelocity = 0f;
                wd.velocity = Vector3.zero;
                wd.tireSlip = Vector2.zero;
                wd.combinedTireSlip = 0f;
            }
        }
    }
}
