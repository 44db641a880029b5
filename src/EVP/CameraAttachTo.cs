/*
 * Keeps the camera on a chosen car anchor and tweens its rotation toward that anchor's orientation
 * plus a swipe-driven look offset. Swipes accumulate into viewAngle, SetViewConfig picks the
 * anchor by type, and OnCarMoved eases the offset back to zero once no swipe has arrived for
 * secondsToResetCamera seconds.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace EVP
{
    [Serializable]
    public class CameraAttachTo : CameraMode
    {
        public CameraType type;
        public Vector2 sensivity = new Vector2(1f, 1f);
        public Vector2 angleLimit = new Vector2(120f, 30f);
        public Transform attachTarget = null;
        [Space]
        public bool canMove = false;
        [Space]
        public float resetSpeed = 5f;
        public float secondsToResetCamera = 5f;

        [Space]
        public float cameraSmooth = 10f;

        bool valueChanged = false;
        float lastChanged;
        Vector3 viewAngle = Vector3.zero;
        Quaternion targetRotation;
        bool positionChanged;

        #region methods
        
        public override void Initialize(Transform self)
        {
            base.Initialize(self);           

            // If the gesture detector does not exist yet at this point, swipes never reach this
            // mode.
            if (OG.GestureDetector.Instance != null)
            {
                OG.GestureDetector.Instance.onMove += OG_GestureDetector_Instance_onMove;
            }
        }

        public override void OnDisable(Transform self, Transform target, Vector3 targetOffset)
        {
            base.OnDisable(self, target, targetOffset);
            // Finishes any running rotation tween so the camera stops turning once the mode is
            // off.
            self.DOComplete(false);
        }

        public override void OnEnable(Transform self, Transform target, Vector3 targetOffset)
        {
            base.OnEnable(self, target, targetOffset);
            viewAngle = Vector3.zero;
        }


        void OG_GestureDetector_Instance_onMove(Vector2 swipeVector)
        {
            // A zero swipe leaves lastChanged alone, so the reset countdown runs from the last
            // nonzero swipe.
            valueChanged = !swipeVector.Equals(Vector2.zero);
            if (valueChanged)
            {
                lastChanged = Time.time;
            }

            // Vertical swipe feeds viewAngle.x and horizontal swipe feeds viewAngle.y; the
            // defaults clamp x to ±120 and y to ±30.
            viewAngle += new Vector3(swipeVector.y * sensivity.x, -swipeVector.x * sensivity.y, 0f);

            viewAngle.x = Mathf.Clamp(viewAngle.x, -angleLimit.x, angleLimit.x);
            viewAngle.y = Mathf.Clamp(viewAngle.y, -angleLimit.y, angleLimit.y);
        }

        public override void OnCarMoved()
        {
            base.OnCarMoved();

            // Each call moves viewAngle a fraction deltaTime × resetSpeed toward zero, about 8%
            // per call at 60 fps with resetSpeed 5.
            if (Time.time > lastChanged + secondsToResetCamera)
                viewAngle = Vector3.Lerp(viewAngle, Vector3.zero, Time.deltaTime * resetSpeed);
        }

        public override void SetViewConfig(VehicleViewConfig viewConfig)
        {
            switch (type)
            {
                // Types not listed leave attachTarget unchanged.
                case CameraType.FIRST_PERSON:
                    attachTarget = viewConfig.driverView;
                    break;
                case CameraType.HOOD:
                    attachTarget = viewConfig.hoodView;
                    break;
                case CameraType.SELOON:
                    attachTarget = viewConfig.saloonView;
                    break;
            }
        }



        public override void Update(Transform self, Transform target, Vector3 targetOffset)
        {
            // A set attachTarget overrides the target passed in.
            if (attachTarget != null)
            {
                target = attachTarget;
            }

            if (target == null)
            {
                return;
            }

            positionChanged = (self.position - target.position).magnitude > 0.1f;

            self.position = target.position;
            // Position snaps at once, but rotation tweens over cameraSmooth seconds.
            self.DORotate(target.eulerAngles + viewAngle, cameraSmooth);
        }

        #endregion
    }
}
