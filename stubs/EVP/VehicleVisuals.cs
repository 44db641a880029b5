// Stand-in for Edy's Vehicle Physics (EVP.VehicleVisuals, VehicleDamage, VehicleAudio, WheelAudioData, TireMarksRenderer, TireParticleEmitter): state-keeping components for the game's scripts.
using System;
using UnityEngine;

namespace EVP
{
    [RequireComponent(typeof(VehicleController))]
    public class VehicleVisuals : MonoBehaviour
    {
        protected VehicleController m_vehicle;
        float[] m_spin = new float[0];

        protected virtual void OnEnable()
        {
            m_vehicle = GetComponent<VehicleController>();
        }

        // Spins each wheel mesh by its angular velocity and turns the steering wheels by the steer angle.
        protected virtual void Update()
        {
            WheelData[] data = m_vehicle.wheelData;
            if (m_spin.Length != data.Length)
                m_spin = new float[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                Transform t = data[i].wheel.wheelTransform;
                if (t == null)
                    continue;
                m_spin[i] = Mathf.Repeat(m_spin[i] + data[i].angularVelocity * Mathf.Rad2Deg * Time.deltaTime, 360f);
                t.localRotation = Quaternion.Euler(m_spin[i], data[i].wheel.steer ? m_vehicle.steerAngle : 0f, 0f);
            }
        }
    }

    [RequireComponent(typeof(VehicleController))]
    public class VehicleDamage : MonoBehaviour
    {
        public float impactMinSpeed = 2f;
        public MeshFilter[] meshes = new MeshFilter[0];
        public float damage;

        VehicleController m_vehicle;
        int m_meshCount;

        void OnEnable()
        {
            m_vehicle = GetComponent<VehicleController>();
            m_vehicle.onImpact += ProcessImpact;
        }

        void OnDisable()
        {
            m_vehicle.onImpact -= ProcessImpact;
        }

        /// <summary>
        /// Impacts here only add to the damage figure, and SetDeformation has an empty body, so no
        /// mesh is ever deformed, unlike EVP's VehicleDamage, which deforms the vehicle's meshes on
        /// impact.
        /// </summary>
        void ProcessImpact()
        {
            float impactSpeed = m_vehicle.localImpactVelocity.magnitude;
            if (impactSpeed > impactMinSpeed)
                damage += impactSpeed - impactMinSpeed;
        }

        public void Repair()
        {
            damage = 0f;
        }

        // Receivers of the game's DamageParts messages: the list of meshes to deform.
        void SetDeformMeshesLength(int length)
        {
            meshes = new MeshFilter[length];
            m_meshCount = 0;
        }

        void SetDeformMeshes(MeshFilter mesh)
        {
            if (m_meshCount < meshes.Length)
                meshes[m_meshCount++] = mesh;
        }

        void ResetDeformMeshes()
        {
            meshes = new MeshFilter[0];
            m_meshCount = 0;
        }

        void SetDeformation()
        {
        }
    }

    /// <summary>
    /// Holds settings only and plays no sound, unlike EVP's VehicleAudio, which drives the
    /// vehicle's engine, skid and impact sounds from values like these.
    /// </summary>
    public class VehicleAudio : MonoBehaviour
    {
        [Serializable]
        public class EngineExtras
        {
            public AudioSource turboAudioSource;
            public float turboMinRpm = 3500f, turboMaxRpm = 5500f;
            public bool turboRequiresThrottle = true;
            public float turboMinPitch = 0.8f, turboMaxPitch = 1.5f, turboMaxVolume = 1f;
            public AudioClip turboDumpClip;
            public float turboDumpMinInterval = 2f, turboDumpMinRpm = 5000f, turboDumpMinThrottleTime = 0.3f, turboDumpVolume = 0.5f;
            public AudioSource transmissionAudioSource;
            public float transmissionMaxRatio = 0.9f;
            public float transmissionMinPitch = 0.2f, transmissionMaxPitch = 1.1f, transmissionMinVolume = 0.1f, transmissionMaxVolume = 0.3f;
        }

        [Serializable]
        public class Wheels
        {
            public AudioSource skidAudioSource;
            public float skidMinSlip = 2f, skidMaxSlip = 7f, skidMinPitch = 0.9f, skidMaxPitch = 1f, skidMaxVolume = 0.75f;
            public AudioSource offroadAudioSource;
            public float offroadMinSpeed = 1f, offroadMaxSpeed = 20f, offroadMinPitch = 0.3f, offroadMaxPitch = 2.5f, offroadMinVolume = 0.3f, offroadMaxVolume = 0.6f;
            public AudioClip bumpAudioClip;
            public float bumpMinForceDelta = 2000f, bumpMaxForceDelta = 18000f, bumpMinVolume = 0.2f, bumpMaxVolume = 0.6f;
        }

        [Serializable]
        public class Impacts
        {
            public AudioClip hardImpactAudioClip;
            public AudioClip softImpactAudioClip;
            public float minSpeed = 0.1f, maxSpeed = 10f, minVolume = 0.2f, maxVolume = 1f, randomVolume = 0.1f;
            public float minPitch = 0.3f, maxPitch = 0.6f, randomPitch = 0.1f;
        }

        [Serializable]
        public class Drags
        {
            public AudioSource hardDragAudioSource;
            public AudioSource softDragAudioSource;
            public float minSpeed = 2f, maxSpeed = 20f, minPitch = 0.6f, maxPitch = 0.8f, minVolume = 0.8f, maxVolume = 1f;
            public AudioClip scratchAudioClip;
            public float scratchMinSpeed = 2f, scratchRandomThreshold = 0.02f, scratchMinInterval = 0.2f;
            public float scratchMinVolume = 0.7f, scratchMaxVolume = 0.9f, scratchMinPitch = 0.7f, scratchMaxPitch = 1.1f;
        }

        [Serializable]
        public class Wind
        {
            public AudioSource windAudioSource;
            public float minSpeed = 3f, maxSpeed = 30f, minPitch = 0.5f, maxPitch = 1.5f, maxVolume = 0.5f;
        }
    }

    public class WheelAudioData
    {
        public float lastDownforce;
        public float lastWheelBumpTime;
    }

    /// <summary>
    /// Empty body: no tire marks are drawn, unlike EVP's TireMarksRenderer.
    /// </summary>
    public class TireMarksRenderer : MonoBehaviour
    {
    }

    /// <summary>
    /// Empty body: no tire smoke or dust is emitted, unlike EVP's TireParticleEmitter.
    /// </summary>
    public class TireParticleEmitter : MonoBehaviour
    {
    }
}
