// Stand-in for Edy's Vehicle Physics as modified by the game (EVP.CameraMode, EVP.VehicleCameraController): a camera that runs one of its modes on a target.
// Compiled into the game's assembly (see src/Game.csproj) because these asset classes name the game's own VehicleViewConfig.
using System;
using UnityEngine;

namespace EVP
{
    [Serializable]
    public class CameraMode
    {
        public virtual void Initialize(Transform self)
        {
        }

        public virtual void OnEnable(Transform self, Transform target, Vector3 targetOffset)
        {
        }

        public virtual void OnDisable(Transform self, Transform target, Vector3 targetOffset)
        {
        }

        public virtual void Update(Transform self, Transform target, Vector3 targetOffset)
        {
        }

        public virtual void OnCarMoved()
        {
        }

        public virtual void SetViewConfig(VehicleViewConfig viewConfig)
        {
        }
    }

    public class VehicleCameraController : MonoBehaviour
    {
        public Transform target;
        public Vector3 targetOffset = Vector3.zero;
        public CameraMode[] modes = new CameraMode[0];
        public int startMode;

        public int mode { get; private set; }

        bool m_initialized;
        int m_enabledMode = -1;
        Transform m_enabledTarget;

        void Start()
        {
            foreach (CameraMode m in modes)
                m.Initialize(transform);
            m_initialized = true;
            mode = startMode;
            EnableMode();
        }

        void OnEnable()
        {
            if (m_initialized)
                EnableMode();
        }

        void OnDisable()
        {
            DisableMode();
        }

        void LateUpdate()
        {
            if (m_enabledMode < 0)
                return;
            if (m_enabledTarget != target)
            {
                DisableMode();
                EnableMode();
            }
            modes[m_enabledMode].Update(transform, target, targetOffset);
        }

        void EnableMode()
        {
            if (mode < 0 || mode >= modes.Length || !enabled || !gameObject.activeInHierarchy)
                return;
            m_enabledMode = mode;
            m_enabledTarget = target;
            modes[mode].OnEnable(transform, target, targetOffset);
        }

        void DisableMode()
        {
            if (m_enabledMode < 0)
                return;
            modes[m_enabledMode].OnDisable(transform, m_enabledTarget, targetOffset);
            m_enabledMode = -1;
        }

        public void SetCameraMode(int newMode)
        {
            if (newMode == mode)
                return;
            mode = newMode;
            if (m_initialized)
            {
                DisableMode();
                EnableMode();
            }
        }

        public void NextCameraMode()
        {
            if (modes.Length > 0)
                SetCameraMode((mode + 1) % modes.Length);
        }

        public void SetViewConfig(VehicleViewConfig viewConfig)
        {
            foreach (CameraMode m in modes)
                m.SetViewConfig(viewConfig);
        }

        public void OnCarMoved()
        {
            if (m_enabledMode >= 0)
                modes[m_enabledMode].OnCarMoved();
        }
    }
}
