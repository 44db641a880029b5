/*
 * Feeds steering, throttle, brake and handbrake into a VehicleController every frame while a
 * target is set. The values come from the input mode that OnEnable picks by inputTupe. Steering
 * comes from that mode; pedal values come from it only when it UsesEngine, and otherwise keep what
 * was set through the public setters. The current Transmission then decides how the pedals reach
 * the vehicle: drive passes them, reverse negates throttle, neutral zeroes throttle and park holds
 * full brake.
 */
using EVP;
using UnityEngine;


public class VehicleMobileInput : MonoBehaviour
{
    public enum Transmission
    {
        P,
        R,
        N,
        D
    }

    public VehicleController target;

    public Camera mainCamera;

    private InputMode currentInput;

    public InputType inputTupe = InputType.ACCELEROMETER;

    [Space]
    public EditorInputMode editorInput = new EditorInputMode();

    public AcceleromenerInputMode accelerometerInput = new AcceleromenerInputMode();

    public WheelInputMode wheelInput = new WheelInputMode();

    public ArrowsInputMode arrowsInput = new ArrowsInputMode();

    private float lowPassValue;

    private float AccelerometerUpdateInterval = 1.0f / 60.0f;

    private float LowPassKernelWidthInSeconds = 0.1f;

    /// <summary>
    /// Set in Start as the update interval divided by the kernel width: (1/60)/0.1 ≈ 0.167.
    /// </summary>
    private float LowPassFilterFactor;

    /// <summary>
    /// Only Update reads this; the setter is public, and a mode that uses the engine overwrites it
    /// every frame.
    /// </summary>
    public float ThrottleInput { private get; set; }

    public float BrakeInput { private get; set; }

    public float HandbrakeInput { private get; set; }

    /// <summary>
    /// Set to P in Start and changed afterwards through setCurrentTransmissionMode.
    /// </summary>
    public Transmission TransInput { get; private set; }

    private void OnEnable()
    {
        // Falls back to the first VehicleController found in the scene.
        if (target == null)
        {
            target = FindObjectOfType<VehicleController>();
        }

        accelerometerInput.SetCamera(mainCamera);

        // Every branch of the switch below replaces this, including the default, which falls back
        // to the accelerometer.
        currentInput = editorInput;
        switch (inputTupe)
        {
            case InputType.ACCELEROMETER:
                currentInput = accelerometerInput;
                break;

            // The left and right variants share one mode object, and the side is not passed on
            // here.
            case InputType.ARROWS_RIGHT:
            case InputType.ARROWS_LEFT:
                currentInput = arrowsInput;
                break;

            case InputType.VISUAL_WHEEL_RIGHT:
            case InputType.VISUAL_WHEEL_LEFT:
                currentInput = wheelInput;
                break;

            default:
                currentInput = accelerometerInput;
                break;
        }
    }

    private void Start()
    {
        TransInput = Transmission.P;
        LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
        // Seeds the low-pass value with the current tilt reading.
        lowPassValue = UnityEngine.Input.acceleration.x;
    }

    private void Update()
    {
        if (target == null) return;

        // Of the modes here, only the keyboard mode reports UsesEngine; with the others, the pedal
        // properties keep values set from outside.
        if (currentInput.UsesEngine())
        {
            ThrottleInput = currentInput.GetAcceleratorInput();
            BrakeInput = currentInput.GetBrakeInput();
            HandbrakeInput = currentInput.GetHandbrakeInput();
        }

        switch (TransInput)
        {
            case Transmission.D:
                target.throttleInput = ThrottleInput;
                target.brakeInput = BrakeInput;
                break;

            case Transmission.R:
                // Reverse is expressed as negative throttle on the controller.
                target.throttleInput = -ThrottleInput;
                target.brakeInput = BrakeInput;
                break;

            case Transmission.P:
                // Park ignores the pedals and holds full brake.
                target.brakeInput = 1;
                target.throttleInput = 0;

                break;

            case Transmission.N:
                target.throttleInput = 0;
                target.brakeInput = BrakeInput;
                break;
        }

        // Steering and handbrake bypass the transmission and apply in every gear.
        target.steerInput = currentInput.GetSteerInput();
        target.handbrakeInput = HandbrakeInput;
    }

    /// <summary>
    /// Clears only the pedal values, leaving transmission and steering unchanged; Unity also calls
    /// a method with this name in the editor when the component is reset.
    /// </summary>
    public void Reset()
    {
        ThrottleInput = 0;
        BrakeInput = 0;
        HandbrakeInput = 0;
    }

    public void setCurrentTransmissionMode(Transmission mode)
    {
        TransInput = mode;
        // Calls Update at once so the new gear reaches the vehicle without waiting for the next
        // frame.
        Update();
    }

    [System.Serializable]
    public class AcceleromenerInputMode : InputMode
    {
        protected Camera mainCamera;

        private float acceleration;

        public float accelerationFactor = 1;

        [Space] public float maxCameraRotation = 90;

        public void SetCamera(Camera camera)
        {
            mainCamera = camera;
        }

        public override float GetSteerInput()
        {
            // Tilt along the device's x axis, scaled; with factor 1, a reading of 0.5 steers 0.5.
            var value = UnityEngine.Input.acceleration.x * accelerationFactor;

            if (mainCamera != null)
            {
                Vector3 eulerRotation = mainCamera.transform.rotation.eulerAngles;
                // Rolls the camera against the steer on every call: value 0.5 with
                // maxCameraRotation 90 sets z to -45 degrees and keeps the other angles.
                eulerRotation.z = -value * maxCameraRotation;
                mainCamera.transform.rotation = Quaternion.Euler(eulerRotation);
            }

            return value;
        }
    }

    [System.Serializable]
    public class EditorInputMode : InputMode
    {
        public KeyCode right = KeyCode.D;

        public KeyCode left = KeyCode.A;

        [Space]
        public float steerSpeed = 0.1f;

        [Space]
        public KeyCode accelerator = KeyCode.W;

        public KeyCode brake = KeyCode.S;

        public KeyCode handBrake = KeyCode.Space;

        private float steeringAmount;

        public override float GetSteerInput()
        {
            var value = 0.0f;

            if (UnityEngine.Input.GetKey(right))
            {
                value++;
            }

            if (UnityEngine.Input.GetKey(left))
            {
                value--;
            }

            // Eases toward -1, 0 or 1 by steerSpeed per call: holding right from 0 with 0.1 gives
            // 0.1, then 0.19; holding both keys eases back toward 0.
            steeringAmount = Mathf.Lerp(steeringAmount, value, steerSpeed);

            return steeringAmount;
        }

        public override bool UsesEngine()
        {
            return true;
        }

        public override float GetAcceleratorInput()
        {
            return UnityEngine.Input.GetKey(accelerator) ? 1 : 0;
        }

        public override float GetBrakeInput()
        {
            return UnityEngine.Input.GetKey(brake) ? 1 : 0;
        }

        public override float GetHandbrakeInput()
        {
            return UnityEngine.Input.GetKey(handBrake) ? 1 : 0;
        }
    }

    [System.Serializable]
    public class WheelInputMode : InputMode
    {
        public SteeringWheel wheel;

        public override float GetSteerInput()
        {
            // Returns 0 when no wheel is assigned.
            return wheel ? wheel.GetInput() : 0;
        }
    }

    [System.Serializable]
    public class ArrowsInputMode : InputMode
    {
        public ArrowsInput arrowsInput;

        public override float GetSteerInput()
        {
            return arrowsInput ? arrowsInput.GetInput() : 0;
        }
    }

    /// <summary>
    /// The base mode gives no steering, no engine and zero pedals; subclasses override only the
    /// inputs they read.
    /// </summary>
    public abstract class InputMode
    {
        public virtual float GetSteerInput()
        {
            return 0;
        }

        public virtual bool UsesEngine()
        {
            return false;
        }

        public virtual float GetAcceleratorInput()
        {
            return 0;
        }

        public virtual float GetBrakeInput()
        {
            return 0;
        }

        public virtual float GetHandbrakeInput()
        {
            return 0;
        }
    }
}
