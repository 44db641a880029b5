/*
 * Runs a player car's signals and sounds: door lock, hazard lights, left and right blinkers, front
 * lights, horn, a timed police horn with siren, and the stop light. Each public action sets or
 * flips an auto-property and shows or hides the matching light object. Most actions also report a
 * BehaviourEvent through onBehaviourEvent, and carLockEvent and emergencyEvent pass the state on
 * to inspector listeners. The car listens to its own event to track the gas tank from GAS_TANK and
 * GAS_TANK_CLOSE. Update counts down the police horn period and drives the stop light from the
 * EVP.VehicleController brake input and speed.
 */
using UnityEngine;
using System;

public class CarBehaviour : MonoBehaviour {
    public delegate void BehaviourEventDelegate(BehaviourEvent e, CarBehaviour car);
    /// <summary>
    /// Raised by most state changes here, and by outside callers through ShareBehaviourEvent.
    /// </summary>
    public event BehaviourEventDelegate onBehaviourEvent;

    public GameObject leftLight, rightLight, stopLight, frontLights;
    public bool CarDoorsLocked { get; internal set; }
    public bool EmergencyActive { get; internal set; }
    public bool LeftLightActive { get; internal set; }
    public bool RightLightActive { get; internal set; }
    public bool FrontLightActive { get; internal set; }
    public bool GasTankOpened { get; internal set; }

    public GameObject sirenGO;
    public float sirenTime;

    public AudioClip regularHornClip;
    public AudioClip[] policeHornClip;

    public AudioClip sirenClip;

    public AudioSource audioSource;

    /// <summary>
    /// Any absolute speed below this counts as stopped, and Update then turns the stop light on.
    /// </summary>
    [Range(0, 10)] public float stopSpeedTreshold = 0.001f;
    [Space] public GameObject hands;
    [Space] public GameObject steeringWheelIndicator;

    public MusicPlayer musicPlayer;

    [Space] public Transform gasolinePoint;
    public GameObject gasTankInteractive;

    [Space] public BoolEvent carLockEvent;
    [Space] public BoolEvent emergencyEvent;

    /// <summary>
    /// True while a police horn set by SetPoliceHorn is active, and Update counts sirenTimer down
    /// only then.
    /// </summary>
    bool sirenTaked = false;
    /// <summary>
    /// Index into policeHornClip. It is advanced before each use, so with more than one clip the
    /// first police horn plays index 1.
    /// </summary>
    int curPoliceHornClip = 0;
    EVP.VehicleController controller;

    void Start() {
        // The starting lights follow the property values, so both blinkers start out showing the
        // hazard state.
        leftLight.SetActive(EmergencyActive);
        rightLight.SetActive(EmergencyActive);
        frontLights.SetActive(FrontLightActive);

        if (sirenGO)
            sirenGO.SetActive(false);

        SetRegularHorn();
        controller = GetComponent<EVP.VehicleController>();

        // The event is static, so OnDestroy removes this handler again.
        ToggleHands.OnHandsVisibilityChanged += ToggleHands_OnHandsVisibilityChanged;
        if (hands)
			hands.SetActive(ToggleHands.IsHandsVisible());

        // Removing before adding keeps this handler subscribed at most once.
        onBehaviourEvent -= CarBehaviour_onBehaviourEvent;
        onBehaviourEvent += CarBehaviour_onBehaviourEvent;

        if (steeringWheelIndicator)
            steeringWheelIndicator.SetActive(false);
    }

    void OnDestroy() {
        ToggleHands.OnHandsVisibilityChanged -= ToggleHands_OnHandsVisibilityChanged;
    }

    /// <summary>
    /// Every event is logged with the car name, but only the two gas tank events change state.
    /// </summary>
    void CarBehaviour_onBehaviourEvent(BehaviourEvent e, CarBehaviour car) {
        Debug.Log(car.gameObject.name + ": Behaviour event : " + e.ToString());
        switch (e) {
            case BehaviourEvent.GAS_TANK:
                GasTankOpened = true;
                break;
            case BehaviourEvent.GAS_TANK_CLOSE:
                GasTankOpened = false;
                break;
        }
    }

    void ToggleHands_OnHandsVisibilityChanged(bool isVisible) {
        if (hands)
            hands.SetActive(isVisible);
    }

    public void CarDoorsLock() {
        SetCarDoorsLocked(!CarDoorsLocked);
    }

    /// <summary>
    /// carLockEvent gets the inverse of the lock state, so listeners receive true when the doors
    /// are unlocked.
    /// </summary>
    void SetCarDoorsLocked(bool value) {
        CarDoorsLocked = value;
        if (onBehaviourEvent != null)
            onBehaviourEvent(CarDoorsLocked ? BehaviourEvent.CAR_DOORS_LOCKED : BehaviourEvent.CAR_DOORS_UNLOCKED, this);
        carLockEvent.Invoke(!CarDoorsLocked);
    }

    public void Emergency() {
        Emergency(!EmergencyActive);
    }

    /// <summary>
    /// Both blinker flags are cleared, so hazards replace any blinker, and both light objects end
    /// up showing the new hazard value.
    /// </summary>
    public void Emergency(bool value) {

        RightLightActive = false;
        LeftLightActive = false;

        leftLight.SetActive(EmergencyActive);
        rightLight.SetActive(EmergencyActive);

        EmergencyActive = value;

        leftLight.SetActive(EmergencyActive);
        rightLight.SetActive(EmergencyActive);

        if (onBehaviourEvent != null)
            onBehaviourEvent(EmergencyActive ? BehaviourEvent.EMERGENCY : BehaviourEvent.EMERGENCY_OFF, this);
        emergencyEvent.Invoke(EmergencyActive);
    }

    public void LeftLight() {
        LeftLight(!LeftLightActive);
    }

    /// <summary>
    /// A blinker change cancels active hazards, but this is reported only through emergencyEvent,
    /// with no EMERGENCY_OFF behaviour event. The right blinker is always switched off first, so at
    /// most one blinker flag is true.
    /// </summary>
    public void LeftLight(bool value) {

        if (EmergencyActive) {
            EmergencyActive = false;
            emergencyEvent.Invoke(EmergencyActive);
        }

        RightLightActive = false;
        rightLight.gameObject.SetActive(false);

        LeftLightActive = value;
        leftLight.SetActive(LeftLightActive);

        if (onBehaviourEvent != null)
            onBehaviourEvent(LeftLightActive ? BehaviourEvent.LEFT_BLINKER : BehaviourEvent.LEFT_BLINKER_OFF, this);
    }

    public void RightLight() {
        RightLight(!RightLightActive);
    }

    /// <summary>
    /// Same as LeftLight(bool) with the sides swapped.
    /// </summary>
    public void RightLight(bool value) {

        if (EmergencyActive) {
            EmergencyActive = false;
            emergencyEvent.Invoke(EmergencyActive);
        }

        LeftLightActive = false;
        leftLight.SetActive(false);

        RightLightActive = value;
        rightLight.SetActive(RightLightActive);

        if (onBehaviourEvent != null)
            onBehaviourEvent(RightLightActive ? BehaviourEvent.RIGHT_BLINKER : BehaviourEvent.RIGHT_BLINKER_OFF, this);
    }

    /// <summary>
    /// Only this toggling overload raises the FRONT_LIGHT events, so a direct call to
    /// FrontLight(bool) changes the light without reporting it.
    /// </summary>
    public void FrontLight() {
        FrontLight(!FrontLightActive);
        if (onBehaviourEvent != null)
            onBehaviourEvent(FrontLightActive ? BehaviourEvent.FRONT_LIGHT : BehaviourEvent.FRONT_LIGHT_OFF, this);
    }

    public void FrontLight(bool value) {
        FrontLightActive = value;
        frontLights.SetActive(FrontLightActive);
    }

    /// <summary>
    /// Loops the current clip while the horn is held. If the siren object is active, each press
    /// moves to the next police clip: with three clips the index goes 1, 2, then wraps to 0.
    /// </summary>
    public void Horn() {

        if (sirenGO && sirenGO.activeSelf) {
            if (++curPoliceHornClip == policeHornClip.Length)
                curPoliceHornClip = 0;

            audioSource.clip = policeHornClip[curPoliceHornClip];
        }

        // HORN is raised only when nothing was playing, so a press during playback is not reported
        // again.
        if (!audioSource.isPlaying && onBehaviourEvent != null)
            onBehaviourEvent(BehaviourEvent.HORN, this);

        audioSource.loop = true;
        audioSource.Play();
        
    }

    /// <summary>
    /// Plays the current clip once and raises HORN on every call.
    /// </summary>
    public void HornSingle() {
        audioSource.loop = false;
        audioSource.Play();
        onBehaviourEvent(BehaviourEvent.HORN, this);
    }

    public void HornStop() {
        audioSource.Stop();
        audioSource.loop = false;
    }

    public void Siren() {
        if (sirenGO)
           sirenGO.GetComponent<Blinker>().OnOff();
    }

    /// <summary>
    /// Picks the next police clip, with the same wraparound as Horn, and arms the timer. A time of
    /// 0 means sirenTime is used instead. An AudioSource is added if none is assigned.
    /// </summary>
    public void SetPoliceHorn(float time = 0) {

        if (!audioSource)
            audioSource = gameObject.AddComponent<AudioSource>();

        if (++curPoliceHornClip == policeHornClip.Length)
            curPoliceHornClip = 0;

        audioSource.clip = policeHornClip[curPoliceHornClip];
        sirenTaked = true;
        sirenTimer = time == 0f ? sirenTime : time;
    }

    public void SetRegularHorn() {

        if (!audioSource)
            audioSource =gameObject.AddComponent<AudioSource>();

        audioSource.clip = regularHornClip;
    }

    float sirenTimer = 0;
    void Update() {

        // Once the timer drops below zero, the regular horn comes back, the siren object is
        // hidden, and the siren button on the GuiController3 of the MAIN-tagged object is turned
        // off.
        if (sirenTaked) {
            
            sirenTimer -= Time.deltaTime;
            if (sirenTimer < 0) {
                sirenTimer = 0;
                sirenTaked = false;

                SetRegularHorn();

                if (sirenGO)
                   sirenGO.SetActive(false);

                GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GuiController3>().sirenBtn.SetActive(false);
            }
            
        }

        
        if (stopLight) {
            var wasStopLightActive = stopLight.activeSelf;
            // The light is on while braking or nearly stopped, and stays off when there is no
            // controller.
            stopLight.SetActive(controller && (controller.brakeInput > 0 || Mathf.Abs(controller.speed) < stopSpeedTreshold));
            // STOP is raised only when the light goes from off to on, not on every frame it stays
            // lit.
            if (!wasStopLightActive && stopLight.activeSelf && onBehaviourEvent != null)
                onBehaviourEvent(BehaviourEvent.STOP, this);
        }
    }

    /// <summary>
    /// The integer is cast to BehaviourEvent without a range check.
    /// </summary>
    public void ShareBehaviourEvent(int eIndex) {
        ShareBehaviourEvent((BehaviourEvent)eIndex);
    }

    public void ShareBehaviourEvent(BehaviourEvent e) {
        if (onBehaviourEvent != null)
            onBehaviourEvent(e, this);
    }
}
