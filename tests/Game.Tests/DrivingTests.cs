/*
 * Exercises the game's vehicle, camera, gauge, light and map components by running them through
 * the host's frame loop and checking what they produce. A typical test builds a hierarchy with Off
 * and Add while the root is still inactive, sets public fields, then activates the root. It then
 * feeds input through Input's setters or by calling handlers and SendMessage directly, advances
 * time with UnityHost.Frame or Frames, and asserts on transforms, inputs, texts, colours, lights
 * and audio. Car, Engine, Controls and CameraRig build the shared setups, and Drag plays a press,
 * a move and a release across frames. Some tests call UnityHost.Reset between stages, and most end
 * with NoExceptions from the base test class.
 */
using System.Reflection;
using EVP;
using OG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests;

// Sends OnTriggerStay on each physics step, as Unity's physics does while a collider stays in a trigger.
public class PhysicsStay : MonoBehaviour
{
    /// <summary>
    /// The collider handed to OnTriggerStay on each step; set it before the component's first
    /// FixedUpdate.
    /// </summary>
    public Collider other;
    /// <summary>
    /// SendMessage reaches every component on this object that has an OnTriggerStay method, so the
    /// trigger owner here sees one stay per physics step until this component is disabled.
    /// </summary>
    void FixedUpdate() { SendMessage("OnTriggerStay", other); }
}

public class DrivingTests : HostTest
{
    // A new object; a root starts inactive so that its components are wired before Awake/OnEnable, as a scene loads them.
    internal static GameObject Off(string name, GameObject parent = null, Vector3 at = default(Vector3))
    {
        var g = new GameObject(name);
        // A child follows its parent's active state, so only a root is deactivated. Passing false
        // to SetParent keeps the local offsets, and the next line sets the local position in both
        // cases.
        if (parent) g.transform.SetParent(parent.transform, false);
        else g.SetActive(false);
        g.transform.localPosition = at;
        return g;
    }

    /// <summary>
    /// The new object comes from Off, so without a parent it stays inactive and T's Awake waits
    /// until the caller activates it.
    /// </summary>
    internal static T Add<T>(string name, GameObject parent = null) where T : Component { return Off(name, parent).AddComponent<T>(); }
    /// <summary>
    /// The object is active and has a RectTransform from the start, so the map tests can read
    /// localPosition and localScale in UI space.
    /// </summary>
    static RectTransform Rect(string name) { return (RectTransform)new GameObject(name, typeof(RectTransform)).transform; }
    /// <summary>
    /// Passes when the two points lie within 0.01 units of each other.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.InRange(Vector3.Distance(expected, actual), 0f, 0.01f); }
    /// <summary>
    /// Checks only a pure z rotation, within 0.5 degrees. For example Turned(-90f, t) also accepts
    /// a localRotation of Euler(0, 0, 270).
    /// </summary>
    static void Turned(float z, Transform t) { Assert.InRange(Quaternion.Angle(Quaternion.Euler(0f, 0f, z), t.localRotation), 0f, 0.5f); }

    static VehicleController Car(GameObject go, float mass = 1500f)
    {
        // The Rigidbody is added before the controller on the still inactive object. The mass is
        // 1500 by default, and Engine passes 500.
        go.AddComponent<Rigidbody>().mass = mass;
        return go.AddComponent<VehicleController>();
    }

    internal static void Drag(Vector3 from, Vector3 to)
    {
        // The press frame, the move frame and the release are separate frames, so a reader of
        // Input sees a button-down at from, a held button at to, and then a release.
        Input.SetMousePosition(from);
        Input.SetMouseButton(0, true);
        UnityHost.Frame();
        Input.SetMousePosition(to);
        UnityHost.Frame();
        Input.SetMouseButton(0, false);
        // Two frames after the release, so that the button-up and anything queued after it are
        // processed before the caller asserts.
        UnityHost.Frames(2);
    }

    // The touch controls a container builds for the chosen control type, on a scene with one car; null if it builds none.
    static VehicleMobileInput Controls(InputType chosen, out VehicleController car)
    {
        // The car is activated before the container, so the car exists when the controls are
        // built.
        var go = Off("Car");
        car = Car(go);
        go.SetActive(true);
        // The chosen type is set before the container is activated.
        InputManager.CurrentInputType = chosen;
        var container = Add<InputContainer>("Controls");
        // Prefabs are registered only for these three types. ARROWS_LEFT is left out on purpose,
        // and the missing-prefab stage of the wheel test relies on that.
        container.prefabs = System.Array.ConvertAll(new[] { InputType.VISUAL_WHEEL_LEFT, InputType.ARROWS_RIGHT, InputType.ACCELEROMETER }, t =>
        {
            var input = Add<VehicleMobileInput>(t.ToString());
            // The field name inputTupe is used as the game declares it.
            input.inputTupe = t;
            input.arrowsInput.arrowsInput = Add<ArrowsInput>("Arrows", input.gameObject);
            input.wheelInput.wheel = Add<SteeringWheel>("Wheel", input.gameObject);
            // Each prefab is registered under a path such as "Controls/ARROWS_RIGHT", and its
            // object is named after the type. That is why a built copy of it is named
            // "ARROWS_RIGHT(Clone)".
            UnityHost.RegisterAsset("Controls/" + t, input.gameObject);
            input.gameObject.SetActive(true);
            return new InputContainer.TypedPrefab { type = t, prefab = input.gameObject };
        });
        VehicleMobileInput mobile = null;
        // The handler captures the instance the container reports. If no event fires, mobile stays
        // null and is returned as null.
        container.onMobileInputCreated += i => mobile = i;
        container.gameObject.SetActive(true);
        // One frame lets the activated container run its start-up work before the result is read.
        UnityHost.Frame();
        return mobile;
    }

    // Job 1: the chosen control type's touch controls are built; the arrows and the pedals drive the car in the chosen gear.
    [Fact]
    public void TouchArrowsOfTheChosenControlTypeDriveTheCar()
    {
        VehicleController car;
        var mobile = Controls(InputType.ARROWS_RIGHT, out car);
        Assert.Equal("ARROWS_RIGHT(Clone)", mobile.name);
        Assert.Equal("Controls", mobile.transform.parent.name);
        // Before any transmission mode is chosen, the car is held with full brake.
        Assert.Equal(1f, car.brakeInput);
        mobile.setCurrentTransmissionMode(VehicleMobileInput.Transmission.D);
        // Steering is set on the ArrowsInput child of the built copy, not on the registered
        // prefab.
        mobile.GetComponentInChildren<ArrowsInput>().RightSteering = 1f;
        mobile.ThrottleInput = 1f;
        UnityHost.Frames(30);
        // After 30 frames in D, full right steering and full throttle should reach the car as
        // steer 1, throttle 1 and brake 0, and the car should be moving.
        Assert.True(car.steerInput == 1f && car.throttleInput == 1f && car.brakeInput == 0f && car.speed > 0f);
        mobile.BrakeInput = 0.5f;
        mobile.setCurrentTransmissionMode(VehicleMobileInput.Transmission.R);
        // Switching to R flips the throttle to -1 at once, with no frame in between.
        Assert.Equal(-1f, car.throttleInput);
        mobile.setCurrentTransmissionMode(VehicleMobileInput.Transmission.N);
        // N drops the throttle to 0 but keeps the 0.5 brake set just before.
        Assert.True(car.throttleInput == 0f && car.brakeInput == 0.5f);
        NoExceptions();
    }

    // Job 1: the keyboard axes become throttle, brake or reverse (continuous forward/reverse, reverse with Ctrl, braking a car
    // that rolls the other way); the reset key rights the car.
    [Theory]
    [InlineData(true, false, 0f, -1f, -1, 0f)]
    [InlineData(false, false, 0f, -1f, 0, 1f)]
    [InlineData(false, true, 0f, -1f, -1, 0f)]
    [InlineData(true, false, -1f, 1f, 0, 1f)]
    [InlineData(true, false, 1f, -1f, 0, 1f)]
    public void PedalsMapToThrottleBrakeAndReverse(bool continuous, bool ctrl, float before, float axis, int throttleSign, float brake)
    {
        var go = Off("Car");
        var car = Car(go);
        go.AddComponent<VehicleStandartInputExt>().continuousForwardAndReverse = continuous;
        go.SetActive(true);
        // The before axis sets up the car's motion over 30 frames. In the continuous rows, -1
        // first rolls it backwards (row 4) and 1 rolls it forwards (row 5). A value of 0 leaves it
        // at rest.
        Input.SetAxis("Vertical", before);
        UnityHost.Frames(30);
        Input.SetAxis("Vertical", axis);
        // Ctrl is held only in row 3. There, even without continuous mode, an axis of -1 gives a
        // negative throttle and no brake.
        Input.SetKey(KeyCode.LeftControl, ctrl);
        UnityHost.Frames(2);
        // Reading the rows: continuous mode at rest reverses straight away (row 1), while plain
        // mode only brakes (row 2). Pushing against a car already rolling the other way gives zero
        // throttle and full brake (rows 4 and 5).
        Assert.Equal(throttleSign, System.Math.Sign(car.throttleInput));
        Assert.Equal(brake, car.brakeInput);
        // Only row 3 goes on to check the reset key.
        if (!ctrl) return;
        // The car is tipped onto its side before Return is pressed.
        go.transform.rotation = Quaternion.Euler(10f, 30f, 90f);
        Input.SetKey(KeyCode.Return, true);
        UnityHost.Frames(2);
        // After the reset the car should be stopped and upright within 0.01 degrees.
        Assert.True(car.speed == 0f && Vector3.Angle(go.transform.up, Vector3.up) < 0.01f);
    }

    /// <summary>
    /// The pointer data has no event system; the wheel handlers read only its position.
    /// </summary>
    static PointerEventData At(float x, float y) { return new PointerEventData(null) { position = new Vector2(x, y) }; }

    // Job 1: the wheel steers by the angle dragged round its centre, up to its limit, and springs back when let go; tilting steers;
    // a control type without a prefab is logged and builds nothing.
    [Fact]
    public void WheelAndTiltSteerAndAMissingPrefabIsLogged()
    {
        VehicleController car;
        var wheel = Controls(InputType.VISUAL_WHEEL_LEFT, out car).GetComponentInChildren<SteeringWheel>();
        // With the wheel's centre at the origin, the press at (0, 100) is straight above it. The
        // drag to (100, 0) is a quarter turn clockwise.
        wheel.OnPointerDown(At(0f, 100f));
        wheel.OnDrag(At(100f, 0f));
        UnityHost.Frames(30);
        // The quarter turn is expected to give a steer input of 0.45 and a wheel rotated to -90
        // degrees about z.
        Assert.Equal(0.45f, car.steerInput, 4);
        Turned(-90f, wheel.transform);
        wheel.OnDrag(At(0f, -100f));
        // Dragging on through the bottom to the left makes three quarters of a turn in total,
        // which passes the wheel's limit, so steering saturates at 1.
        wheel.OnDrag(At(-100f, 0f));
        UnityHost.Frames(2);
        Assert.Equal(1f, car.steerInput);
        wheel.OnPointerUp(null);
        UnityHost.Frames(15);
        // Fifteen frames after release the wheel is expected to be about half way back, and 20
        // more frames bring it to 0.
        Assert.InRange(car.steerInput, 0.45f, 0.55f);
        UnityHost.Frames(20);
        Assert.Equal(0f, car.steerInput);

        UnityHost.Reset();
        // UnityHost.Reset clears the first scene. With an accelerationFactor of 2, an x tilt of
        // -0.3 gives a steer input of 2 × -0.3 = -0.6 after one frame.
        Controls(InputType.ACCELEROMETER, out car).accelerometerInput.accelerationFactor = 2f;
        Input.SetAcceleration(new Vector3(-0.3f, 0f, 0f));
        UnityHost.Frame();
        Assert.Equal(-0.6f, car.steerInput, 4);

        UnityHost.Reset();
        // ARROWS_LEFT has no registered prefab. Controls is expected to return null, and Logged
        // captures the log text so its message can be checked.
        Assert.Contains("Target prefab is NULL! Current input type - ARROWS_LEFT", Logged(() => Assert.Null(Controls(InputType.ARROWS_LEFT, out car))));
        NoExceptions();
    }

    static VehicleAudioExt Engine(GameObject go, out VehicleController car)
    {
        // A 500 kg car speeds up quickly enough for the gauge and gear checks to be reached within
        // the tests' frame counts.
        car = Car(go, 500f);
        var audio = go.AddComponent<VehicleAudioExt>();
        // The idle and high engine sources are child objects of the car.
        audio.engine.idleSource = Add<AudioSource>("Idle", go);
        audio.engine.highSource = Add<AudioSource>("High", go);
        return audio;
    }

    // Job 2: the dashboard's, speedometer's and rev counter's needles and texts follow the speed and rpm; a speed sign tints by the player's speed.
    [Fact]
    public void DashboardAndSpeedSignFollowTheCar()
    {
        var go = Off("Car");
        VehicleController car;
        var audio = Engine(go, out car);
        var dash = go.AddComponent<Dashboard>();
        // A speed of 10 is expected to show as "36", the whole part of speed × 3.6.
        dash.speedMultiplier = 3.6f;
        dash.speedometer = new Dashboard.DeviceConfig { transform = Off("SpeedNeedle", go).transform, uiPresentation = Add<Text>("Speed", go) };
        dash.tahometer = new Dashboard.DeviceConfig { transform = Off("RpmNeedle", go).transform, uiPresentation = Add<Text>("Rpm", go) };
        Collider body = Add<BoxCollider>("Body", go);
        // Only this collider carries the Player tag, so the speed sign's two trigger calls below
        // differ only in that tag.
        body.tag = "Player";
        go.SetActive(true);
        var game = Add<GameController3>("Main");
        game.tag = "MAIN";
        // The controller is disabled so its own updates do not run; it is still found by its MAIN
        // tag.
        game.enabled = false;
        // The car transform goes into GameController3's private field "car" by reflection, because
        // that field is not public.
        typeof(GameController3).GetField("car", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, go.transform);
        game.gameObject.SetActive(true);
        var gauges = Off("Gauges");
        var speedometr = Add<SpriteRenderer>("Speedometr", gauges).gameObject.AddComponent<Speedometr>();
        var tachometr = Add<SpriteRenderer>("Tachometr", gauges).gameObject.AddComponent<Tachometr>();
        var sign = gauges.AddComponent<SignController>();
        sign.image = Add<Image>("Sign", gauges);
        // The gradient runs from green at 0 to red at 1, with a single alpha key of 1.
        sign.colorGradient.SetKeys(new[] { new GradientColorKey(Color.green, 0f), new GradientColorKey(Color.red, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
        sign.startAlpha = 0.2f;
        gauges.AddComponent<SignUpdater>().sign = sign;
        gauges.SetActive(true);

        car.throttleInput = 1f;
        // A full throttle for 120 frames should give a speed above 5 and engine revs above the
        // idle minimum.
        UnityHost.Frames(120);
        Assert.True(car.speed > 5f && audio.EngineRpm > audio.engine.engineMinRpm);
        // The dashboard needle turns -180 degrees at maxSpeedForward, so half of the top speed
        // shows as -90 degrees.
        Turned(-180f * car.speed / car.maxSpeedForward, dash.speedometer.transform);
        Assert.Equal(((int)(car.speed * 3.6f)).ToString(), dash.speedometer.uiPresentation.text);
        // The rev needle is scaled to 6000 rpm: 3000 rpm shows as -90 degrees. The text is the rpm
        // value followed by " rpm".
        Turned(-180f * audio.EngineRpm / 6000f, dash.tahometer.transform);
        Assert.Equal(audio.EngineRpm + " rpm", dash.tahometer.uiPresentation.text);
        Assert.Equal(car.speed * 3.6f, speedometr.currentSpeed, 3);
        // Speedometr maps 0 to 150 km/h onto -90 to 180 degrees and negates the result. At 75 km/h
        // the Lerp gives 45, so the needle sits at -45 degrees.
        Turned(-Mathf.Lerp(-90f, 180f, speedometr.currentSpeed / 150f), speedometr.transform);
        Assert.Equal(audio.EngineRpm, tachometr.CurrentRPM);
        // Tachometr uses the same -90 to 180 degree sweep over 0 to 8000 rpm, driven by the engine
        // audio's rpm.
        Turned(-Mathf.Lerp(-90f, 180f, audio.EngineRpm / 8000f), tachometr.transform);

        // A collider without the Player tag leaves the sign at white.
        gauges.SendMessage("OnTriggerStay", Add<BoxCollider>("Other", go));
        Assert.Equal(Color.white, sign.image.color);
        float t = car.speed / 25f;
        gauges.SendMessage("OnTriggerStay", body);
        Color c = sign.image.color;
        // With t = speed / 25, the expected colour is red t, green 1 - t and alpha Lerp(0.2, 1,
        // t). A speed of 10 gives t = 0.4, so (0.4, 0.6) with alpha 0.52.
        Assert.InRange(Vector3.Distance(new Vector3(t, 1f - t, Mathf.Lerp(0.2f, 1f, t)), new Vector3(c.r, c.g, c.a)), 0f, 0.001f);
        NoExceptions();
    }

    // Job 3: engine pitch and volume follow the rpm and gear; stop and reverse lights follow the pedals; wind, skids and impacts sound
    // (an impact once, and none while the car's sound is off).
    [Fact]
    public void EngineSoundsAndRearLightsFollowTheCar()
    {
        var go = Off("Car");
        VehicleController car;
        var audio = Engine(go, out car);
        // One second of mono audio: 44100 samples at 44100 Hz.
        audio.impacts.hardImpactAudioClip = AudioClip.Create("Crash", 44100, 1, 44100, false);
        AudioSource skid = audio.wheels.skidAudioSource = Add<AudioSource>("Skid", go);
        AudioSource wind = audio.wind.windAudioSource = Add<AudioSource>("Wind", go);
        var visuals = go.AddComponent<VehicleVisualsExt>();
        Light stop = Add<Light>("Stop", go), back = Add<Light>("Back", go);
        visuals.stopLights = new[] { stop };
        visuals.backLights = new[] { back };
        go.SetActive(true);
        UnityHost.Frames(120);
        // At idle, the simulated gear should be 0, the rpm should round to 600, the idle source
        // should play and the wind should be silent.
        Assert.True(audio.simulatedGear == 0 && Mathf.Round(audio.EngineRpm) == 600f && audio.engine.idleSource.isPlaying && wind.volume == 0f);
        float idlePitch = audio.engine.highSource.pitch;
        car.throttleInput = 1f;
        UnityHost.Frames(240);
        // Under full throttle the engine should shift to at least second gear, go above 2500 rpm
        // and raise the high source's pitch above its idle pitch.
        Assert.True(audio.simulatedGear >= 2 && audio.EngineRpm > 2500f && audio.engine.highSource.pitch > idlePitch);
        Assert.True(audio.engine.highSource.volume > audio.engine.idleSource.volume && wind.isPlaying && wind.volume > 0f);
        // Driving straight with no brake leaves the skid sound and the stop light off.
        Assert.True(skid.volume < 0.001f && stop.intensity < 0.001f);
        car.steerInput = 1f;
        UnityHost.Frames(10);
        // Full steering at speed should raise the skid volume above 0.5 within 10 frames.
        Assert.True(skid.volume > 0.5f);

        car.steerInput = car.throttleInput = 0f;
        car.brakeInput = 1f;
        UnityHost.Frames(300);
        // With a full brake held, the stop light should reach about 8 while the reverse light
        // stays off.
        Assert.True(stop.intensity > 7.99f && back.intensity < 0.001f);
        car.brakeInput = 0f;
        car.throttleInput = -1f;
        UnityHost.Frames(60);
        // A negative throttle puts the simulated gear in reverse, which lights the back light and
        // puts out the stop light.
        Assert.True(audio.simulatedGear == -1 && back.intensity > 7.99f && stop.intensity < 0.01f);

        go.SendMessage("OnCollisionEnter", new Collision(new GameObject("Wall").AddComponent<BoxCollider>()));
        // The impact sound plays from a child object named "One shot audio" that uses the hard
        // impact clip.
        var shot = go.transform.Find("One shot audio").GetComponent<AudioSource>();
        Assert.True(shot.isPlaying && shot.clip == audio.impacts.hardImpactAudioClip);
        UnityHost.Frames(330);
        // 330 frames later, after the one-second clip, that child should be gone.
        Assert.Null(go.transform.Find("One shot audio"));
        audio.enabled = false;
        // With the audio component disabled, a collision creates no one-shot object.
        go.SendMessage("OnCollisionEnter", new Collision(new GameObject("Wall").AddComponent<BoxCollider>()));
        Assert.Null(go.transform.Find("One shot audio"));
        audio.enabled = true;
        UnityHost.Frames(60);
        go.SendMessage("OnCollisionEnter", new Collision(new GameObject("Wall").AddComponent<BoxCollider>()));
        // After re-enabling the component and waiting 60 frames, a further collision is expected
        // to leave exactly one one-shot source.
        Assert.Single(go.GetComponentsInChildren<AudioSource>(), s => s.name == "One shot audio");
        NoExceptions();
    }

    // Job 3: the police light and siren blink; the turn signal and light blinker flash; CarLights blinks the turn lights it is switched to.
    [Fact]
    public void BlinkersAndPoliceLightsBlink()
    {
        // The two materials are told apart only by which instance a renderer holds.
        Material on = new Material(Shader.Find("Standard")), off = new Material(Shader.Find("Standard"));
        var siren = Off("Siren");
        Renderer lamp = siren.AddComponent<MeshRenderer>();
        var blinker = siren.AddComponent<Blinker>();
        blinker.blinkOn = on;
        blinker.blinkOff = off;
        blinker.light = siren.AddComponent<Light>();
        blinker.interval = 0.25f;
        blinker.lightIntensity = 3f;
        // Both flasher places share one transform.
        blinker.flasherPlace1 = blinker.flasherPlace2 = Off("Place", siren).transform;
        // A short clip of 100 samples at 100 Hz, checked only for being the looping siren clip.
        blinker.sirenClip = AudioClip.Create("Siren", 100, 1, 100, false);
        var povorot = siren.AddComponent<Povorot>();
        povorot.target = Off("Arrow", siren);
        var light = Add<LightBlinker>("Lamp", siren).GetComponent<Light>();
        siren.SetActive(true);
        // Before any frame, the turn signal's lights are on and the blinking lamp's light is off.
        Assert.True(povorot.isLightsEnabled() && !light.enabled);
        UnityHost.Frame();
        blinker.OnOff();
        var sound = siren.GetComponent<AudioSource>();
        // The first OnOff call switches the siren on, so a looping AudioSource plays the siren
        // clip.
        Assert.True(sound.isPlaying && sound.loop && sound.clip == blinker.sirenClip);
        UnityHost.Frames(20);
        Assert.True(lamp.sharedMaterial == on && blinker.light.intensity == 3f);
        UnityHost.Frames(15);
        // Thirty-five frames in, the flasher has moved to the off material, and the turn signal
        // and the lamp have both swapped state.
        Assert.True(lamp.sharedMaterial == off && !povorot.isLightsEnabled() && light.enabled);
        UnityHost.Frames(30);
        // Thirty frames later both have swapped back.
        Assert.True(povorot.isLightsEnabled() && !light.enabled);
        blinker.OnOff();
        // The second OnOff call silences the siren and zeroes the light.
        Assert.True(!sound.isPlaying && blinker.light.intensity == 0f);

        var car = Off("Car");
        var lights = car.AddComponent<CarLights>();
        lights.delay = 1f;
        lights.lightOnMaterialPovorot = on;
        lights.lightOffMaterial = off;
        // Every public Image field of CarLights gets an Image child. Every field whose name ends
        // in "tLight", such as frontLeftLight or backRightLight, gets a MeshRenderer object.
        foreach (FieldInfo f in typeof(CarLights).GetFields())
            if (f.FieldType == typeof(Image)) f.SetValue(lights, Add<Image>(f.Name, car));
            else if (f.Name.EndsWith("tLight")) f.SetValue(lights, Add<MeshRenderer>(f.Name, car).gameObject);
        lights.leftLightColor = Color.yellow;
        lights.alphaBtnOn = 1f;
        car.SetActive(true);
        UnityHost.Frame();
        lights.OnLeftLight();
        UnityHost.Frames(15);
        // Fifteen frames after OnLeftLight, with a delay of 1, the back-left lamp is expected to
        // be off.
        Assert.Same(off, lights.backLeftLight.GetComponent<Renderer>().sharedMaterial);
        UnityHost.Frames(30);
        Assert.Same(on, lights.frontLeftLight.GetComponent<Renderer>().sharedMaterial);
        // After 45 frames the front-left lamp shows the turn material, the right side stays off,
        // and the left button is tinted yellow.
        Assert.Same(off, lights.backRightLight.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(Color.yellow, lights.btnLeftLight.color);
        NoExceptions();
    }

    static VehicleCameraController CameraRig(GameObject car)
    {
        var rig = Add<Camera>("Camera").gameObject.AddComponent<VehicleCameraController>();
        // Mode 0 is first person, following with a 0.05 smoothing. Mode 1 is the hood view.
        rig.modes = new CameraMode[] { new CameraAttachTo { type = CameraType.FIRST_PERSON, cameraSmooth = 0.05f }, new CameraAttachTo { type = CameraType.HOOD } };
        rig.target = car.transform;
        var view = car.AddComponent<VehicleViewConfig>();
        // The anchors are children of the car: the driver seat at (-0.4, 1.2, 0) and the hood at
        // (0, 1, 1.5).
        view.driverView = Off("Driver", car, new Vector3(-0.4f, 1.2f, 0f)).transform;
        view.hoodView = Off("Hood", car, new Vector3(0f, 1f, 1.5f)).transform;
        // The view config is set while the rig is still inactive, before it is activated.
        rig.SetViewConfig(view);
        rig.gameObject.SetActive(true);
        return rig;
    }

    // Job 4: the camera sits at the car's anchor of its mode and turns with the car;
    // a drag turns the view within its limits until the car has moved on for a while or the mode changes; the mirror flips the
    // picture; StaticCamera keeps the main camera it found while that one is active, whatever other camera draws.
    [Fact]
    public void CameraFollowsTheCarInItsModes()
    {
        // A GestureDetector is in the scene before the rig is built, so the later drags have a
        // detector to go through.
        new GameObject("UI", typeof(GestureDetector));
        var car = new GameObject("Car").transform;
        var rig = CameraRig(car.gameObject);
        rig.gameObject.AddComponent<CameraInverter>();
        // The car is placed at (5, 0, 5) with a yaw of 90 degrees, facing +x.
        car.SetPositionAndRotation(new Vector3(5f, 0f, 5f), Quaternion.Euler(0f, 90f, 0f));
        UnityHost.Frames(10);
        // In first person the camera sits at the driver anchor, (-0.4, 1.2, 0) in car space, and
        // shares the car's rotation.
        Near(car.TransformPoint(new Vector3(-0.4f, 1.2f, 0f)), rig.transform.position);
        Assert.InRange(Quaternion.Angle(car.rotation, rig.transform.rotation), 0f, 0.5f);
        car.position += Vector3.forward * 10f;
        UnityHost.Frame();
        // One frame after the car moves 10 units along z, the camera is back at the anchor.
        Near(car.TransformPoint(new Vector3(-0.4f, 1.2f, 0f)), rig.transform.position);
        System.Action<float, float> looks = (x, y) => Assert.InRange(Quaternion.Angle(Quaternion.Euler(x, y, 0f), rig.transform.rotation), 0f, 0.5f);
        Drag(new Vector3(100f, 100f), new Vector3(110f, 300f));
        // Sixty OnCarMoved calls are not enough to end the free look, so the drag's turn holds.
        for (int i = 0; i < 60; i++) rig.OnCarMoved();
        UnityHost.Frames(10);
        // The drag moved 10 pixels right and 200 pixels up. It is expected to leave the view at
        // Euler (120, 80).
        looks(120f, 80f);
        UnityHost.Frames(300);
        for (int i = 0; i < 200; i++) rig.OnCarMoved();
        UnityHost.Frames(10);
        // After 300 frames and 200 more OnCarMoved calls, the view returns to the car's heading
        // (0, 90).
        looks(0f, 90f);
        Drag(new Vector3(100f, 100f), new Vector3(100f, 50f));
        UnityHost.Frames(10);
        // A 50-pixel drag downwards is expected to pitch the view to -50 degrees.
        looks(-50f, 90f);
        rig.NextCameraMode();
        // Two steps through the two modes come back to first person, and the mode change clears
        // the drag turn.
        rig.NextCameraMode();
        UnityHost.Frames(10);
        looks(0f, 90f);

        var cam = rig.GetComponent<Camera>();
        float m00 = cam.projectionMatrix.m00;
        rig.SendMessage("OnPreCull");
        rig.SendMessage("OnPreCull");
        rig.SendMessage("OnPreRender");
        // OnPreCull runs twice here, yet m00 is negated only once. During rendering, culling is
        // also inverted so the mirrored faces still show.
        Assert.True(cam.projectionMatrix.m00 == -m00 && GL.invertCulling);
        rig.SendMessage("OnPostRender");
        // OnPostRender restores normal culling.
        Assert.False(GL.invertCulling);
        new GameObject("Overlay", typeof(Camera));
        rig.tag = "MainCamera";
        // The untagged Overlay camera does not change which camera StaticCamera reports.
        Assert.Equal(rig.transform.position, StaticCamera.Position);
        new GameObject("Other", typeof(Camera)) { tag = "MainCamera" }.transform.position = Vector3.one;
        // A second MainCamera at (1, 1, 1) does not replace the first one while that one stays
        // active.
        Assert.Equal(rig.transform.position, StaticCamera.Position);
        rig.gameObject.SetActive(false);
        // Once the rig is inactive, StaticCamera reports the other main camera.
        Assert.Equal(Vector3.one, StaticCamera.Position);
        GameObject.Find("Other").SetActive(false);
        // With no active main camera left, StaticCamera reports the zero vector.
        Assert.Equal(Vector3.zero, StaticCamera.Position);
        NoExceptions();
    }

    // The orbit camera spins round its target by itself; a touch drag turns it and a pinch moves it out or in, within its limits.
    [Fact]
    public void OrbitCameraSpinsAndZooms()
    {
        var target = new GameObject("Target").transform;
        target.position = new Vector3(1f, 0f, 1f);
        var orbit = Add<Camera>("Orbit").gameObject.AddComponent<MouseOrbitImproved>();
        orbit.target = target;
        orbit.useTouch = true;
        orbit.pinchSpeed = 1f;
        orbit.maxDistance = 2f;
        orbit.gameObject.SetActive(true);
        var cam = orbit.transform;
        UnityHost.Frames(10);
        // On its own, the orbit camera reaches a yaw of 3.5 degrees and a pitch of 10 after 10
        // frames, at a distance of 1.5.
        Assert.True(Mathf.Abs(cam.eulerAngles.y - 3.5f) < 0.001f && Mathf.Abs(cam.eulerAngles.x - 10f) < 0.001f);
        Assert.Equal(1.5f, Vector3.Distance(cam.position, target.position), 3);
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(2f, 0f) });
        UnityHost.Frames(2);
        // A one-finger drag of 2 pixels is expected to take the yaw to 17.85, written as 3.85 from
        // spinning plus 14 from the drag.
        Assert.Equal(3.85f + 14f, cam.eulerAngles.y, 3);
        // Two fingers move apart along x, from 294 to 300 pixels apart.
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(-3f, 0f) },
            new Touch { phase = TouchPhase.Moved, position = new Vector2(300f, 0f), deltaPosition = new Vector2(3f, 0f) });
        UnityHost.Frame();
        // One frame of the pinch pushes the camera out to the maxDistance of 2.
        Assert.Equal(2f, Vector3.Distance(cam.position, target.position), 3);
        UnityHost.Frames(4);
        // With the same touches held for four more frames, the distance is expected to reach 0.5.
        Assert.Equal(0.5f, Vector3.Distance(cam.position, target.position), 3);
    }

    // WallClip pulls the camera in front of the nearest solid wall, but not for triggers or the player's own body.
    [Theory]
    [InlineData(false, false, -3.9f)]
    [InlineData(true, false, -10f)]
    [InlineData(false, true, -10f)]
    public void WallClipKeepsTheCameraOutOfWalls(bool trigger, bool playerBody, float z)
    {
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(0f, 0f, -4f);
        // The wall is 0.2 thick and centred at z = -4, so its face towards the target at the
        // origin is at z = -3.9.
        wall.size = new Vector3(10f, 10f, 0.2f);
        wall.isTrigger = trigger;
        if (playerBody)
        {
            wall.tag = "Player";
            // A Player-tagged collider with a Rigidbody counts as the player's body, and the
            // camera should pass through it.
            wall.gameObject.AddComponent<Rigidbody>();
        }
        var clip = Add<WallClip>("Camera");
        clip.transform.position = new Vector3(0f, 0f, -10f);
        clip.target = new GameObject("Target").transform;
        clip.gameObject.SetActive(true);
        UnityHost.Frame();
        // Row 1 pulls the camera from -10 to the wall face at -3.9. A trigger (row 2) or the
        // player's body (row 3) leaves the camera at -10.
        Assert.Equal(z, clip.transform.position.z, 3);
    }

    // Job 4: in water the picture greys and time stops; the reset button and leaving the water give the car and camera back.
    [Fact]
    public void DrowningFadesColourAndResetGivesTheCameraBack()
    {
        var go = Off("Car");
        Car(go);
        var input = go.AddComponent<VehicleStandardInput>();
        Collider body = Add<BoxCollider>("Body", go);
        // The body is on layer 4, and collisionMask 1 << 4 = 16 selects exactly that layer.
        body.gameObject.layer = 4;
        go.SetActive(true);
        var rig = CameraRig(go);
        var drown = Add<DrownController>("Water");
        drown.cameraController = rig;
        // Drowning is expected to switch the rig to mode 1, the hood view.
        drown.cameraModeIndex = 1;
        drown.colorCorrection = rig.gameObject.AddComponent<ColorCorrectionCurves>();
        drown.wastedGUI = new GameObject("Wasted");
        drown.restartGui = new GameObject("Restart");
        drown.collisionMask = 1 << 4;
        drown.time = 0.5f;
        drown.gameObject.SetActive(true);
        UnityHost.Frame();
        Assert.False(drown.wastedGUI.activeSelf || drown.restartGui.activeSelf);
        drown.SendMessage("OnTriggerEnter", body);
        Assert.True(drown.wastedGUI.activeSelf && rig.mode == 1);
        // PhysicsStay keeps the body reported inside the water on each physics step.
        drown.gameObject.AddComponent<PhysicsStay>().other = body;
        // The loop stops as soon as time is frozen, with at most 3000 frames as a bound.
        for (int i = 0; i < 3000 && Time.timeScale > 0f; i++) UnityHost.Frame();
        // The stay messages are stopped before leaving the water, so they cannot restart the
        // drowning.
        drown.GetComponent<PhysicsStay>().enabled = false;
        // Fully drowned means a frozen timescale, zero saturation and paused audio, with the
        // restart panel replacing the wasted one.
        Assert.True(Time.timeScale == 0f && drown.colorCorrection.saturation == 0f && AudioListener.pause);
        Assert.True(drown.restartGui.activeSelf && !drown.wastedGUI.activeSelf);

        // The car is tipped 120 degrees before the reset, so the upright check has something to
        // undo.
        go.transform.rotation = Quaternion.Euler(0f, 0f, 120f);
        input.ResetCar();
        drown.SendMessage("OnTriggerExit", body);
        UnityHost.Frames(2);
        // After the reset and leaving the water, the rig is back in mode 0, and colour, time and
        // volume are restored.
        Assert.True(rig.mode == 0 && drown.colorCorrection.saturation == 1f && Time.timeScale == 1f && AudioListener.volume == 1f);
        Assert.False(AudioListener.pause || drown.restartGui.activeSelf);
        Assert.InRange(Vector3.Angle(go.transform.up, Vector3.up), 0f, 0.01f);
        NoExceptions();
    }

    // Job 5: the map places the player and the target from their world positions, pans with a drag and zooms with its buttons.
    [Fact]
    public void MapPlacesPlayerAndTargetPansAndZooms()
    {
        var player = new GameObject("Player").transform;
        player.SetPositionAndRotation(new Vector3(50f, 3f, 50f), Quaternion.Euler(0f, 30f, 0f));
        var world = new GameObject("World");
        var ui = Off("UI");
        var map = Add<GPSNavigator>("Map", ui);
        map.target = player;
        // Three world corners give the map its frame: world x and z from -100 to 100 map onto -50
        // to 50 on the map.
        map.bottomLeft = new GPSNavigator.GPSPoint { pos3d = Off("BL", world, new Vector3(-100f, 0f, -100f)).transform, pos2d = new Vector3(-50f, -50f) };
        map.bottomRight = new GPSNavigator.GPSPoint { pos3d = Off("BR", world, new Vector3(100f, 0f, -100f)).transform, pos2d = new Vector3(50f, -50f) };
        map.topRight = new GPSNavigator.GPSPoint { pos3d = Off("TR", world, new Vector3(100f, 0f, 100f)).transform, pos2d = new Vector3(50f, 50f) };
        map.minimapRect = Rect("Minimap");
        map.positionRect = Rect("Player");
        map.targetTransform = Rect("TargetMark");
        map.legendIcons = new[] { Rect("Icon") };
        map.gesture = ui.AddComponent<GestureDetector>();
        map.maxZoomFactor = 4f;
        ui.SetActive(true);
        UnityHost.Frames(2);
        // The player at world (50, 50) is 0.75 of the way across, so -50 + 0.75 × 100 = 25 on each
        // axis.
        Near(new Vector3(25f, 25f), map.positionRect.localPosition);
        // At the starting zoom of 4, the minimap is shifted by -(25, 25) × 4 = (-100, -100) so the
        // player stays at the centre.
        Near(new Vector3(-100f, -100f), map.minimapRect.localPosition);
        // The marker's z angle of 330 is the player's 30-degree yaw, negated.
        Near(new Vector3(0f, 0f, 330f), map.positionRect.localEulerAngles);
        Near(new Vector3(4f, 4f, 4f), map.minimapRect.localScale);
        // The target mark stays hidden until SetTarget is called.
        Assert.False(map.targetTransform.gameObject.activeSelf);
        var goal = new GameObject("Goal").transform;
        goal.position = new Vector3(-100f, 0f, 100f);
        map.SetTarget(goal);
        Assert.True(map.targetTransform.gameObject.activeSelf);
        // The goal at world (-100, 100) maps onto the corner (-50, 50).
        Near(new Vector3(-50f, 50f), map.targetTransform.localPosition);

        Drag(Vector3.zero, new Vector3(40f, -20f));
        // The drag of (40, -20) moves the map by the same amount: (-100 + 40, -100 - 20).
        Near(new Vector3(-60f, -120f), map.minimapRect.localPosition);
        map.ZoomOut();
        map.ZoomOut();
        UnityHost.Frames(30);
        // Two ZoomOut calls take the zoom from 4 to 2 over 30 frames. The legend icons scale by
        // 1/2 so they stay the same size on screen.
        Near(new Vector3(2f, 2f, 2f), map.minimapRect.localScale);
        Near(new Vector3(0.5f, 0.5f, 0.5f), map.legendIcons[0].localScale);
        map.ZoomIn();
        UnityHost.Frames(30);
        // One ZoomIn call brings the zoom to 3.
        Assert.Equal(3f, map.ZoomFactor, 3);
        // Two fingers pinch: each pressed frame zooms by the change of their distance.
        Input.SetTouches(new Touch { position = Vector2.zero }, new Touch { position = new Vector2(20f, 0f), deltaPosition = new Vector2(0.5f, 0f) });
        // Drag gives two pressed frames, each with a 0.5 change in distance, which takes the zoom
        // from 3 to 2.
        Drag(Vector3.zero, Vector3.zero);
        // The touches are cleared so that later frames see no fingers.
        Input.SetTouches();
        Assert.Equal(2f, map.ZoomFactor, 3);
        NoExceptions();
    }

    // Job 5: the gesture detector under a canvas takes only the presses inside its overlay.
    [Fact]
    public void GesturesOutsideTheOverlayAreIgnored()
    {
        var canvas = Add<Canvas>("Canvas");
        var gesture = Add<GestureDetector>("Gestures", canvas.gameObject);
        gesture.touchOverlay = Add<RectTransform>("Overlay", canvas.gameObject);
        // The overlay is moved to (0, 100), so a press at (300, 300) lies outside it and a press
        // at (50, 50) inside it.
        gesture.touchOverlay.position = new Vector3(0f, 100f);
        int events = 0;
        // The handler counts every mouse event the detector raises.
        gesture.onMouseEvent += (e, at) => events++;
        canvas.gameObject.SetActive(true);
        Drag(new Vector3(300f, 300f), new Vector3(300f, 300f));
        Assert.Equal(0, events);
        Drag(new Vector3(50f, 50f), new Vector3(50f, 50f));
        // Only the press inside the overlay counts, and its press-and-release Drag gives two
        // events.
        Assert.Equal(2, events);
    }

    // Job 5: the minimap follows its target, moving the map or the marker by its type.
    [Fact]
    public void MinimapFollowsTheTarget()
    {
        var player = new GameObject("Player").transform;
        player.position = new Vector3(50f, 0f, 50f);
        var mini = Add<MinimapController>("Mini");
        mini.target = player;
        mini.mapType = MinimapController.MapType.DYNAMIC_MAP;
        mini.minimapRect = (RectTransform)new GameObject("MiniMap", typeof(Image)).transform;
        mini.positionRect = Rect("MiniPlayer");
        // For the dynamic map, 0.5 × (50, 50) = (25, 25) plus the offset (1, 2, 0) is expected to
        // put the map at (26, 25, 2).
        mini.positionOffset = new Vector3(1f, 2f, 0f);
        mini.scaleFactor = 0.5f;
        mini.gameObject.SetActive(true);
        UnityHost.Frame();
        Near(new Vector3(26f, 25f, 2f), mini.minimapRect.localPosition);
        player.position = new Vector3(10f, 0f, 20f);
        // Switching to the static map moves only the marker, so the map keeps its last place.
        mini.mapType = MinimapController.MapType.STATIC_MAP;
        UnityHost.Frame();
        // The player at (10, 20) gives 0.5 × (10, 20) = (5, 10), plus the offset, so the marker
        // sits at (6, 10, 2).
        Near(new Vector3(6f, 10f, 2f), mini.positionRect.localPosition);
        Near(new Vector3(26f, 25f, 2f), mini.minimapRect.localPosition);
    }

    // Job 5: the arrow points at the navigator's target and tells its distance; without a target it hides.
    [Theory]
    [InlineData(100f, 0f, 270f, "100m")]
    [InlineData(0f, 1500f, 0f, "1.5km")]
    public void ArrowPointsAtTheTarget(float x, float z, float angle, string text)
    {
        var nav = Add<NavigationTransform>("Navigator");
        nav.navigatorObject = Off("Arrow", nav.gameObject);
        nav.navigatorRect = nav.navigatorObject.AddComponent<RectTransform>();
        nav.distanceText = Add<Text>("Distance", nav.gameObject);
        nav.selfTransform = new GameObject("Car").transform;
        nav.Target = new GameObject("Goal").transform;
        // The car stays at the origin. Row 1's target at (100, 0, 0) should give an arrow at 270
        // degrees and "100m". Row 2's target at (0, 0, 1500) should give 0 degrees and "1.5km".
        nav.Target.position = new Vector3(x, 0f, z);
        nav.gameObject.SetActive(true);
        UnityHost.Frames(2);
        Assert.True(nav.navigatorObject.activeSelf);
        Assert.Equal(angle, nav.navigatorRect.localEulerAngles.z, 2);
        Assert.Equal(text, nav.distanceText.text);
        nav.ClearTarget();
        // Clearing the target hides the arrow at once, without a frame.
        Assert.False(nav.navigatorObject.activeSelf);
    }
}
