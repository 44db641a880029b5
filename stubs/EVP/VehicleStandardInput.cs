// Stand-in for Edy's Vehicle Physics (EVP.VehicleStandardInput): feeds the Input axes to a VehicleController, with the game's ThrottleBlocked/BrakesBlocked additions.
using UnityEngine;

namespace EVP
{
    [RequireComponent(typeof(VehicleController))]
    public class VehicleStandardInput : MonoBehaviour
    {
        public enum ThrottleAndBrakeInput { SingleAxis, SeparateAxes }

        public VehicleController target;
        public bool continuousForwardAndReverse = true;
        public ThrottleAndBrakeInput throttleAndBrakeInput = ThrottleAndBrakeInput.SingleAxis;
        public string steerAxis = "Horizontal";
        public string throttleAndBrakeAxis = "Vertical";
        public string throttleAxis = "Fire2";
        public string brakeAxis = "Fire3";
        public string handbrakeAxis = "Jump";
        public KeyCode resetVehicleKey = KeyCode.Return;

        public bool ThrottleBlocked { get; set; }
        public bool BrakesBlocked { get; set; }

        protected bool m_doReset;

        protected virtual void OnEnable()
        {
            if (target == null)
                target = GetComponent<VehicleController>();
        }

        protected virtual void OnDisable()
        {
            if (target == null)
                return;
            target.steerInput = 0f;
            target.throttleInput = 0f;
            target.brakeInput = 0f;
            target.handbrakeInput = 0f;
        }

        protected virtual void Update()
        {
            if (Input.GetKeyDown(resetVehicleKey))
                m_doReset = true;
        }

        public void ResetCar()
        {
            m_doReset = true;
        }

        protected virtual void FixedUpdate()
        {
            if (target == null)
                return;

            float steer = Mathf.Clamp(Input.GetAxis(steerAxis), -1f, 1f);
            float handbrake = Mathf.Clamp01(Input.GetAxis(handbrakeAxis));
            float throttle, brake;
            if (throttleAndBrakeInput == ThrottleAndBrakeInput.SeparateAxes)
            {
                throttle = Mathf.Clamp01(Input.GetAxis(throttleAxis));
                brake = Mathf.Clamp01(Input.GetAxis(brakeAxis));
            }
            else
            {
                float axis = Input.GetAxis(throttleAndBrakeAxis);
                throttle = Mathf.Clamp01(axis);
                brake = Mathf.Clamp01(-axis);
            }

            // Continuous forward and reverse: when stopped or moving backwards the brake pedal becomes reverse throttle,
            // and the throttle brakes a car that still rolls backwards.
            if (continuousForwardAndReverse && target.speed <= 0.1f)
            {
                if (brake > 0.1f)
                {
                    throttle = -brake;
                    brake = 0f;
                }
                else if (throttle > 0.1f && target.speed < -0.1f)
                {
                    brake = throttle;
                    throttle = 0f;
                }
            }

            target.steerInput = steer;
            target.throttleInput = ThrottleBlocked ? 0f : throttle;
            target.brakeInput = BrakesBlocked ? 0f : brake;
            target.handbrakeInput = handbrake;

            if (m_doReset)
            {
                target.ResetVehicle();
                m_doReset = false;
            }
        }
    }
}
