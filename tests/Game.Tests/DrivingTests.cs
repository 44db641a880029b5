using System.IO;
using EVP;
using OG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests
{
    // Sends OnTriggerStay on each physics step, as Unity's physics does while a collider stays in a trigger.
    public class PhysicsStay : MonoBehaviour
    {
        public Collider other;

        void FixedUpdate()
        {
            SendMessage("OnTriggerStay", other);
        }
    }

    public class DrivingTests : HostTest
    {
        // A new object; a root starts inactive so that its components can be wired before Awake/OnEnable, as a scene loads them.
        internal static GameObject Off(string name, GameObject parent = null)
        {
            GameObject g = new GameObject(name);
            if (parent) g.transform.SetParent(parent.transform, false);
            else g.SetActive(false);
            return g;
        }

        internal static GameObject At(string name, GameObject parent, Vector3 localPosition)
        {
            GameObject g = Off(name, parent);
            g.transform.localPosition = localPosition;
            return g;
        }

        internal static VehicleController Car(GameObject go)
        {
            go.AddComponent<Rigidbody>().mass = 1500f;
            return go.AddComponent<VehicleController>();
        }

        static GameObject Prefab(GameObject g)
        {
            UnityHost.RegisterAsset("Test/" + g.name, g);
            g.SetActive(true);
            return g;
        }

        static AudioSource Source(GameObject car, string name)
        {
            return Off(name, car).AddComponent<AudioSource>();
        }

        static void AssertAngle(Quaternion expected, Transform t)
        {
            Assert.InRange(Quaternion.Angle(expected, t.localRotation), 0f, 0.1f);
        }

        static void Drag(Vector3 from, Vector3 to)
        {
            Input.SetMousePosition(from);
            Input.SetMouseButton(0, true);
            UnityHost.Frame();
            Input.SetMousePosition(to);
            UnityHost.Frame();
            Input.SetMouseButton(0, false);
            UnityHost.Frame();
        }

        // Job 1: the keyboard axes become the car's inputs as VehicleStandartInputExt eases them; the reset key rights the car.
        [Fact]
        public void KeyboardDrivesTheCarAndResetPutsItBackOnItsWheels()
        {
            Time.fixedDeltaTime = 1f / 60f;
            GameObject go = Off("Car");
            VehicleController car = Car(go);
            go.AddComponent<VehicleStandartInputExt>();
            go.SetActive(true);
            Input.SetAxis("Vertical", 1f);
            Input.SetAxis("Horizontal", 1f);
            Input.SetAxis("Jump", 0.5f);
            UnityHost.Frame();
            Assert.Equal(10f / 60f, car.throttleInput, 4);
            Assert.Equal(5f / 60f, car.steerInput, 4);
            Assert.Equal(0.5f, car.handbrakeInput);
            UnityHost.Frames(60);
            Assert.True(car.speed > 0.2f && go.transform.position.magnitude > 0.1f);

            go.transform.rotation = Quaternion.Euler(10f, 30f, 90f);
            float y = go.transform.position.y;
            Input.SetKey(KeyCode.Return, true);
            UnityHost.Frames(2);
            Assert.Equal(0f, car.speed);
            Assert.InRange(Vector3.Angle(go.transform.up, Vector3.up), 0f, 0.01f);
            Assert.True(go.transform.position.y > y + 0.4f);
            NoExceptions();
        }

        // Continuous forward/reverse, the manual reverse with Ctrl, and braking a car that rolls the other way.
        [Theory]
        [InlineData(true, false, 0f, -1f, -1, 0f)]
        [InlineData(false, false, 0f, -1f, 0, 1f)]
        [InlineData(false, true, 0f, -1f, -1, 0f)]
        [InlineData(true, false, -1f, 1f, 0, 1f)]
        [InlineData(true, false, 1f, -1f, 0, 1f)]
        public void PedalsMapToThrottleBrakeAndReverse(bool continuous, bool ctrl, float before, float axis, int throttleSign, float brake)
        {
            GameObject go = Off("Car");
            VehicleController car = Car(go);
            go.AddComponent<VehicleStandartInputExt>().continuousForwardAndReverse = continuous;
            go.SetActive(true);
            Input.SetAxis("Vertical", before);
            UnityHost.Frames(30);
            Input.SetAxis("Vertical", axis);
            Input.SetKey(KeyCode.LeftControl, ctrl);
            UnityHost.Frames(2);
            Assert.Equal(throttleSign, System.Math.Sign(car.throttleInput));
            Assert.Equal(brake, car.brakeInput);
        }

        static GameObject MobilePrefab(string name, InputType type, out GameObject control)
        {
            GameObject p = Off(name);
            VehicleMobileInput input = p.AddComponent<VehicleMobileInput>();
            input.inputTupe = type;
            control = Off("Control", p);
            input.arrowsInput.arrowsInput = control.AddComponent<ArrowsInput>();
            input.wheelInput.wheel = control.AddComponent<SteeringWheel>();
            return Prefab(p);
        }

        static VehicleMobileInput MobileScene(InputType chosen, out VehicleController car)
        {
            GameObject go = Off("Car");
            car = Car(go);
            go.SetActive(true);
            InputManager.CurrentInputType = chosen;
            GameObject c;
            GameObject ui = Off("Controls");
            InputContainer container = ui.AddComponent<InputContainer>();
            container.prefabs = new[]
            {
                new InputContainer.TypedPrefab { type = InputType.ARROWS_RIGHT, prefab = MobilePrefab("Arrows", InputType.ARROWS_RIGHT, out c) },
                new InputContainer.TypedPrefab { type = InputType.VISUAL_WHEEL_LEFT, prefab = MobilePrefab("Wheel", InputType.VISUAL_WHEEL_LEFT, out c) },
                new InputContainer.TypedPrefab { type = InputType.ACCELEROMETER, prefab = MobilePrefab("Tilt", InputType.ACCELEROMETER, out c) }
            };
            VehicleMobileInput created = null;
            container.onMobileInputCreated += i => created = i;
            ui.SetActive(true);
            UnityHost.Frame();
            if (created) Assert.Same(ui.transform, created.transform.parent);
            return created;
        }

        // Job 1: the container builds the chosen touch controls; the arrows and the gas pedal drive the car in D.
        [Fact]
        public void TouchArrowsOfTheChosenControlTypeDriveTheCar()
        {
            VehicleController car;
            VehicleMobileInput input = MobileScene(InputType.ARROWS_RIGHT, out car);
            Assert.Same(car, input.target);
            UnityHost.Frame();
            Assert.Equal(1f, car.brakeInput);

            input.setCurrentTransmissionMode(VehicleMobileInput.Transmission.D);
            input.GetComponentInChildren<ArrowsInput>().RightSteering = 1f;
            input.ThrottleInput = 1f;
            UnityHost.Frames(30);
            Assert.Equal(1f, car.steerInput);
            Assert.Equal(1f, car.throttleInput);
            Assert.Equal(0f, car.brakeInput);
            Assert.True(car.speed > 0f);
            NoExceptions();
        }

        // The wheel steers by the dragged angle and springs back; tilt steers; the gears R and N; a type without a prefab.
        [Fact]
        public void WheelTiltGearsAndMissingPrefab()
        {
            VehicleController car;
            VehicleMobileInput input = MobileScene(InputType.VISUAL_WHEEL_LEFT, out car);
            SteeringWheel wheel = input.GetComponentInChildren<SteeringWheel>();
            wheel.OnPointerDown(new PointerEventData(null) { position = new Vector2(0f, 100f) });
            wheel.OnDrag(new PointerEventData(null) { position = new Vector2(100f, 0f) });
            UnityHost.Frames(2);
            Assert.Equal(90f / 200f, car.steerInput, 4);
            AssertAngle(Quaternion.Euler(0f, 0f, -90f), wheel.transform);
            wheel.OnPointerUp(new PointerEventData(null));
            UnityHost.Frames(20);
            Assert.Equal(0f, car.steerInput);

            input.ThrottleInput = 1f;
            input.BrakeInput = 0.5f;
            input.setCurrentTransmissionMode(VehicleMobileInput.Transmission.R);
            Assert.Equal(-1f, car.throttleInput);
            input.setCurrentTransmissionMode(VehicleMobileInput.Transmission.N);
            Assert.Equal(0f, car.throttleInput);
            Assert.Equal(0.5f, car.brakeInput);

            UnityHost.Reset();
            input = MobileScene(InputType.ACCELEROMETER, out car);
            Input.SetAcceleration(new Vector3(-0.3f, 0f, 0f));
            UnityHost.Frame();
            Assert.Equal(-0.3f, car.steerInput, 4);

            UnityHost.Reset();
            TextWriter stdout = System.Console.Out;
            StringWriter log = new StringWriter();
            System.Console.SetOut(log);
            Assert.Null(MobileScene(InputType.ARROWS_LEFT, out car));
            System.Console.SetOut(stdout);
            Assert.Contains("Target prefab is NULL! Current input type - ARROWS_LEFT", log.ToString());
        }

        static VehicleAudioExt Engine(GameObject go, out VehicleController car)
        {
            car = Car(go);
            go.GetComponent<Rigidbody>().mass = 500f;
            VehicleAudioExt audio = go.AddComponent<VehicleAudioExt>();
            audio.engine.idleSource = Source(go, "Idle");
            audio.engine.highSource = Source(go, "High");
            return audio;
        }

        static GameObject MainWithPlayerCar(Transform car)
        {
            GameObject main = Off("Main");
            main.tag = "MAIN";
            GameController3 game = main.AddComponent<GameController3>();
            game.enabled = false;
            typeof(GameController3).GetField("car", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(game, car);
            main.SetActive(true);
            return main;
        }

        // Job 2: the dashboard needles and texts follow the simulated speed and rpm.
        [Fact]
        public void DashboardFollowsSpeedAndRpm()
        {
            GameObject go = Off("Car");
            VehicleController car;
            VehicleAudioExt audio = Engine(go, out car);
            Dashboard dash = go.AddComponent<Dashboard>();
            dash.speedMultiplier = 3.6f;
            dash.speedometer = new Dashboard.DeviceConfig { transform = Off("SpeedNeedle", go).transform, uiPresentation = Off("Speed", go).AddComponent<Text>() };
            dash.tahometer = new Dashboard.DeviceConfig { transform = Off("RpmNeedle", go).transform, uiPresentation = Off("Rpm", go).AddComponent<Text>() };
            go.SetActive(true);
            MainWithPlayerCar(go.transform);
            GameObject gauges = Off("Gauges");
            Speedometr speedometr = Off("Speedometr", gauges).AddComponent<Speedometr>();
            speedometr.gameObject.AddComponent<SpriteRenderer>();
            Tachometr tachometr = Off("Tachometr", gauges).AddComponent<Tachometr>();
            tachometr.gameObject.AddComponent<SpriteRenderer>();
            gauges.SetActive(true);

            car.throttleInput = 1f;
            UnityHost.Frames(120);
            Assert.True(car.speed > 5f && audio.EngineRpm > audio.engine.engineMinRpm);
            AssertAngle(Quaternion.Euler(0f, 0f, -180f * car.speed / car.maxSpeedForward), dash.speedometer.transform);
            Assert.Equal(((int)(car.speed * 3.6f)).ToString(), dash.speedometer.uiPresentation.text);
            AssertAngle(Quaternion.Euler(0f, 0f, -180f * audio.EngineRpm / audio.engine.engineMaxRpm), dash.tahometer.transform);
            Assert.Equal(audio.EngineRpm + " rpm", dash.tahometer.uiPresentation.text);

            Assert.Equal(car.speed * 3.6f, speedometr.currentSpeed, 3);
            AssertAngle(Quaternion.Euler(0f, 0f, -Mathf.Lerp(-90f, 180f, speedometr.currentSpeed / 150f)), speedometr.transform);
            Assert.Equal(audio.EngineRpm, tachometr.CurrentRPM);
            AssertAngle(Quaternion.Euler(0f, 0f, -Mathf.Lerp(-90f, 180f, audio.EngineRpm / 8000f)), tachometr.transform);
            NoExceptions();
        }

        // A speed sign tints by the speed of a car tagged Player staying in its trigger, over its speed limit.
        [Fact]
        public void SpeedSignTintsByTheCarsSpeed()
        {
            GameObject go = Off("Car");
            VehicleController car = Car(go);
            GameObject body = Off("Body", go);
            body.tag = "Player";
            Collider bodyCollider = body.AddComponent<BoxCollider>();
            Collider other = Off("Other", go).AddComponent<BoxCollider>();
            go.SetActive(true);
            GameObject zone = Off("Zone");
            SignController sign = zone.AddComponent<SignController>();
            sign.image = Off("Sign", zone).AddComponent<Image>();
            sign.speedLimit = 20f;
            sign.colorGradient.SetKeys(new[] { new GradientColorKey(Color.green, 0f), new GradientColorKey(Color.red, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
            sign.startAlpha = 0.2f;
            zone.AddComponent<SignUpdater>().sign = sign;
            zone.SetActive(true);

            car.throttleInput = 1f;
            UnityHost.Frames(30);
            zone.SendMessage("OnTriggerStay", bodyCollider);
            float t = Mathf.Clamp01(car.speed / 20f);
            Color expected = Color.Lerp(Color.green, Color.red, t);
            Assert.Equal(expected.r, sign.image.color.r, 3);
            Assert.Equal(expected.g, sign.image.color.g, 3);
            Assert.Equal(Mathf.Lerp(0.2f, 1f, t), sign.image.color.a, 3);
            sign.image.color = Color.white;
            zone.SendMessage("OnTriggerStay", other);
            Assert.Equal(Color.white, sign.image.color);
        }

        // Job 3: engine pitch and volume follow the simulated rpm and gear; stop and reverse lights follow the pedals.
        [Fact]
        public void EngineSoundAndRearLightsFollowTheCar()
        {
            GameObject go = Off("Car");
            VehicleController car;
            VehicleAudioExt audio = Engine(go, out car);
            VehicleVisualsExt visuals = go.AddComponent<VehicleVisualsExt>();
            visuals.stopLights = new[] { Off("Stop", go).AddComponent<Light>() };
            visuals.backLights = new[] { Off("Back", go).AddComponent<Light>() };
            go.SetActive(true);
            UnityHost.Frames(120);
            Assert.Equal(0, audio.simulatedGear);
            Assert.Equal(600f, audio.EngineRpm, 0);
            Assert.True(audio.engine.idleSource.isPlaying && audio.engine.idleSource.loop);
            float idlePitch = audio.engine.highSource.pitch;

            car.throttleInput = 1f;
            UnityHost.Frames(240);
            Assert.True(audio.simulatedGear >= 2 && audio.EngineRpm > 2500f);
            Assert.True(audio.engine.highSource.pitch > idlePitch);
            Assert.True(audio.engine.highSource.volume > audio.engine.idleSource.volume);
            Assert.Equal(0f, visuals.stopLights[0].intensity, 3);

            car.throttleInput = 0f;
            car.brakeInput = 1f;
            UnityHost.Frames(30);
            Assert.Equal(8f, visuals.stopLights[0].intensity, 2);
            Assert.Equal(0f, visuals.backLights[0].intensity, 3);
            UnityHost.Frames(300);
            car.brakeInput = 0f;
            car.throttleInput = -1f;
            UnityHost.Frames(60);
            Assert.Equal(-1, audio.simulatedGear);
            Assert.Equal(8f, visuals.backLights[0].intensity, 2);
            Assert.Equal(0f, visuals.stopLights[0].intensity, 2);
            NoExceptions();
        }

        // Impacts play their clip once at the impact point; skids and wind sound with tire slip and speed.
        [Fact]
        public void ImpactsSkidsAndWindPlayTheirClips()
        {
            GameObject go = Off("Car");
            VehicleController car;
            VehicleAudioExt audio = Engine(go, out car);
            audio.impacts.hardImpactAudioClip = AudioClip.Create("Crash", 44100, 1, 44100, false);
            audio.wheels.skidAudioSource = Source(go, "Skid");
            audio.wind.windAudioSource = Source(go, "Wind");
            go.SetActive(true);
            car.throttleInput = 1f;
            UnityHost.Frames(120);
            Assert.True(audio.wind.windAudioSource.isPlaying && audio.wind.windAudioSource.volume > 0f);
            Assert.Equal(0f, audio.wheels.skidAudioSource.volume, 3);
            car.steerInput = 1f;
            UnityHost.Frames(10);
            Assert.True(audio.wheels.skidAudioSource.volume > 0.5f);

            Collider wall = new GameObject("Wall").AddComponent<BoxCollider>();
            go.SendMessage("OnCollisionEnter", new Collision(wall, Vector3.zero));
            Transform shot = go.transform.Find("One shot audio");
            AudioSource source = shot.GetComponent<AudioSource>();
            Assert.Same(audio.impacts.hardImpactAudioClip, source.clip);
            Assert.True(source.isPlaying);
            UnityHost.Frames(330);
            Assert.Null(go.transform.Find("One shot audio"));
        }

        // Job 3: the police light and siren blink, and the turn lights of CarLights blink on their buttons.
        [Fact]
        public void BlinkersAndPoliceLightsBlink()
        {
            Material on = new Material(Shader.Find("Standard")), off = new Material(Shader.Find("Standard"));
            GameObject siren = Off("Siren");
            siren.AddComponent<MeshRenderer>();
            Blinker blinker = siren.AddComponent<Blinker>();
            blinker.blinkOn = on;
            blinker.blinkOff = off;
            blinker.light = siren.AddComponent<Light>();
            blinker.interval = 0.25f;
            blinker.lightIntensity = 3f;
            blinker.flasherPlace1 = blinker.flasherPlace2 = At("Place", siren, new Vector3(0f, 2f, 0f)).transform;
            blinker.sirenClip = AudioClip.Create("Siren", 100, 1, 100, false);
            siren.SetActive(true);
            UnityHost.Frame();
            blinker.OnOff();
            AudioSource sound = siren.GetComponent<AudioSource>();
            Assert.True(sound.isPlaying && sound.loop && sound.clip == blinker.sirenClip);
            UnityHost.Frames(20);
            Assert.Same(on, siren.GetComponent<Renderer>().sharedMaterial);
            Assert.Equal(3f, blinker.light.intensity);
            UnityHost.Frames(15);
            Assert.Same(off, siren.GetComponent<Renderer>().sharedMaterial);
            blinker.OnOff();
            UnityHost.Frames(15);
            Assert.False(sound.isPlaying);
            Assert.Equal(0f, blinker.light.intensity);

            GameObject car = Off("Car");
            CarLights lights = car.AddComponent<CarLights>();
            lights.delay = 1f;
            lights.lightOnMaterialPovorot = on;
            lights.lightOffMaterial = off;
            foreach (string n in new[] { "backLeftLight", "frontLeftLight", "backRightLight", "frontRightLight" })
            {
                GameObject l = Off(n, car);
                l.AddComponent<MeshRenderer>();
                typeof(CarLights).GetField(n).SetValue(lights, l);
            }
            foreach (string n in new[] { "btnLeftLight", "btnRightLight", "btnEmergencyLight", "btnFrontLight" })
                typeof(CarLights).GetField(n).SetValue(lights, Off(n, car).AddComponent<Image>());
            lights.leftLightColor = Color.yellow;
            lights.alphaBtnOn = 1f;
            car.SetActive(true);
            UnityHost.Frame();
            lights.OnLeftLight();
            UnityHost.Frames(15);
            Assert.Same(off, lights.backLeftLight.GetComponent<Renderer>().sharedMaterial);
            UnityHost.Frames(30);
            Assert.Same(on, lights.backLeftLight.GetComponent<Renderer>().sharedMaterial);
            Assert.Equal(Color.yellow, lights.btnLeftLight.color);
            Assert.Same(off, lights.backRightLight.GetComponent<Renderer>().sharedMaterial);
            NoExceptions();
        }

        // The turn signal, light blinker and broken lamp switch their lights on and off over time.
        [Fact]
        public void TurnSignalLightBlinkerAndBrokenLampFlash()
        {
            GameObject root = Off("Street");
            Povorot povorot = root.AddComponent<Povorot>();
            povorot.target = Off("Arrow", root);
            povorot.speed = 0.5f;
            Light light = Off("Lamp", root).AddComponent<LightBlinker>().GetComponent<Light>();
            GameObject broken = Off("Broken", root);
            broken.AddComponent<BrokenLamp>();
            GameObject bulb = Off("Bulb", broken);
            root.SetActive(true);
            Assert.True(povorot.isLightsEnabled());
            Assert.False(light.enabled);
            UnityHost.Frames(36);
            Assert.False(povorot.isLightsEnabled());
            Assert.True(light.enabled);
            UnityHost.Frames(30);
            Assert.True(povorot.isLightsEnabled());
            Assert.False(light.enabled);
            bool sawOff = false, sawOn = false;
            for (int i = 0; i < 400; i++)
            {
                UnityHost.Frame();
                sawOff |= !bulb.activeSelf;
                sawOn |= sawOff && bulb.activeSelf;
            }
            Assert.True(sawOff && sawOn);
            NoExceptions();
        }

        static VehicleCameraController CameraRig(GameObject car, params CameraType[] types)
        {
            GameObject cam = Off("Camera");
            cam.AddComponent<Camera>();
            VehicleCameraController rig = cam.AddComponent<VehicleCameraController>();
            rig.modes = System.Array.ConvertAll(types, t => (CameraMode)new CameraAttachTo { type = t, cameraSmooth = 0.05f });
            rig.target = car.transform;
            VehicleViewConfig view = car.AddComponent<VehicleViewConfig>();
            view.driverView = At("Driver", car, new Vector3(-0.4f, 1.2f, 0f)).transform;
            view.hoodView = At("Hood", car, new Vector3(0f, 1f, 1.5f)).transform;
            rig.SetViewConfig(view);
            cam.SetActive(true);
            return rig;
        }

        // Job 4: the camera sits at the car's anchor of its mode, turns with the car and switches modes.
        [Fact]
        public void CameraFollowsTheCarInItsModes()
        {
            GameObject car = Off("Car");
            car.SetActive(true);
            VehicleCameraController rig = CameraRig(car, CameraType.FIRST_PERSON, CameraType.HOOD);
            car.transform.position = new Vector3(5f, 0f, 5f);
            car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            UnityHost.Frames(10);
            AssertNear(car.transform.TransformPoint(new Vector3(-0.4f, 1.2f, 0f)), rig.transform.position);
            Assert.InRange(Quaternion.Angle(car.transform.rotation, rig.transform.rotation), 0f, 0.5f);
            rig.NextCameraMode();
            UnityHost.Frame();
            Assert.Equal(1, rig.mode);
            AssertNear(car.transform.TransformPoint(new Vector3(0f, 1f, 1.5f)), rig.transform.position);
            rig.NextCameraMode();
            car.transform.position += Vector3.forward * 10f;
            UnityHost.Frame();
            Assert.Equal(0, rig.mode);
            AssertNear(car.transform.TransformPoint(new Vector3(-0.4f, 1.2f, 0f)), rig.transform.position);
            NoExceptions();
        }

        // A drag turns the first-person view within its limits; once the car has moved long enough after it, the view comes back.
        [Fact]
        public void SwipeTurnsTheViewUntilTheCarMovesOn()
        {
            GameObject ui = Off("UI");
            ui.AddComponent<GestureDetector>();
            ui.SetActive(true);
            GameObject car = Off("Car");
            car.SetActive(true);
            VehicleCameraController rig = CameraRig(car, CameraType.FIRST_PERSON);
            UnityHost.Frame();
            Drag(new Vector3(100f, 100f), new Vector3(110f, 300f));
            UnityHost.Frames(20);
            Assert.InRange(Quaternion.Angle(Quaternion.Euler(120f, -10f, 0f), rig.transform.rotation), 0f, 0.5f);
            UnityHost.Frames(330);
            for (int i = 0; i < 200; i++) rig.OnCarMoved();
            UnityHost.Frames(20);
            Assert.InRange(Quaternion.Angle(car.transform.rotation, rig.transform.rotation), 0f, 0.5f);
        }

        // The orbit camera spins round its target by itself; a touch drag turns it and a pinch changes its distance.
        [Fact]
        public void OrbitCameraSpinsAndZooms()
        {
            GameObject target = Off("Target");
            target.transform.position = new Vector3(1f, 0f, 1f);
            target.SetActive(true);
            GameObject cam = Off("Orbit");
            cam.AddComponent<Camera>();
            MouseOrbitImproved orbit = cam.AddComponent<MouseOrbitImproved>();
            orbit.target = target.transform;
            orbit.useTouch = true;
            orbit.pinchSpeed = 1f;
            cam.SetActive(true);
            UnityHost.Frames(10);
            Assert.Equal(3.5f, cam.transform.eulerAngles.y, 3);
            Assert.Equal(10f, cam.transform.eulerAngles.x, 3);
            Assert.Equal(1.5f, Vector3.Distance(cam.transform.position, target.transform.position), 3);

            Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(2f, 0f) });
            UnityHost.Frame();
            Assert.Equal(3.85f + 7f, cam.transform.eulerAngles.y, 3);
            UnityHost.Frame();
            Assert.Equal(3.85f + 14f, cam.transform.eulerAngles.y, 3);
            Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(0f, 0f), deltaPosition = new Vector2(-3f, 0f) },
                new Touch { phase = TouchPhase.Moved, position = new Vector2(300f, 0f), deltaPosition = new Vector2(3f, 0f) });
            UnityHost.Frame();
            Assert.Equal(1.5f + 0.6f, Vector3.Distance(cam.transform.position, target.transform.position), 3);
            NoExceptions();
        }

        // WallClip pulls the camera in front of the nearest solid wall, but not for triggers or the player's own body.
        [Theory]
        [InlineData(false, false, -3.9f)]
        [InlineData(true, false, -10f)]
        [InlineData(false, true, -10f)]
        public void WallClipKeepsTheCameraOutOfWalls(bool trigger, bool playerBody, float z)
        {
            GameObject wall = Off("Wall");
            wall.transform.position = new Vector3(0f, 0f, -4f);
            BoxCollider box = wall.AddComponent<BoxCollider>();
            box.size = new Vector3(10f, 10f, 0.2f);
            box.isTrigger = trigger;
            if (playerBody)
            {
                wall.tag = "Player";
                wall.AddComponent<Rigidbody>();
            }
            wall.SetActive(true);
            GameObject cam = Off("Camera");
            cam.transform.position = new Vector3(0f, 0f, -10f);
            cam.AddComponent<WallClip>().target = new GameObject("Target").transform;
            cam.SetActive(true);
            UnityHost.Frame();
            Assert.Equal(z, cam.transform.position.z, 3);
        }

        // The mirror camera flips its projection around each render; StaticCamera reports the camera that renders.
        [Fact]
        public void InverterFlipsTheViewAndStaticCameraFindsTheCurrentCamera()
        {
            GameObject cam = Off("Mirror");
            cam.transform.position = new Vector3(1f, 2f, 3f);
            Camera camera = cam.AddComponent<Camera>();
            cam.AddComponent<CameraInverter>();
            cam.SetActive(true);
            UnityHost.Frame();
            float m00 = camera.projectionMatrix.m00;
            cam.SendMessage("OnPreCull");
            cam.SendMessage("OnPreRender");
            Assert.Equal(-m00, camera.projectionMatrix.m00, 5);
            Assert.True(GL.invertCulling);
            cam.SendMessage("OnPostRender");
            Assert.False(GL.invertCulling);
            Assert.Equal(new Vector3(1f, 2f, 3f), StaticCamera.Position);
            GameObject other = new GameObject("Other", typeof(Camera));
            other.transform.position = Vector3.one;
            cam.SetActive(false);
            Assert.Equal(Vector3.one, StaticCamera.Position);
        }

        // Job 4: in water the picture greys and time stops; the reset button and leaving the water give everything back.
        [Fact]
        public void DrowningFadesColourAndResetGivesTheCameraBack()
        {
            GameObject go = Off("Car");
            VehicleController car = Car(go);
            VehicleStandardInput input = go.AddComponent<VehicleStandardInput>();
            GameObject body = Off("Body", go);
            body.layer = 4;
            Collider bodyCollider = body.AddComponent<BoxCollider>();
            go.SetActive(true);
            VehicleCameraController rig = CameraRig(go, CameraType.FIRST_PERSON, CameraType.HOOD);
            GameObject water = Off("Water");
            DrownController drown = water.AddComponent<DrownController>();
            drown.cameraController = rig;
            drown.cameraModeIndex = 1;
            drown.colorCorrection = rig.gameObject.AddComponent<ColorCorrectionCurves>();
            drown.wastedGUI = new GameObject("Wasted");
            drown.restartGui = new GameObject("Restart");
            drown.collisionMask = 1 << 4;
            drown.time = 0.5f;
            water.SetActive(true);
            UnityHost.Frame();
            Assert.False(drown.wastedGUI.activeSelf || drown.restartGui.activeSelf);

            water.SendMessage("OnTriggerEnter", bodyCollider);
            Assert.True(drown.wastedGUI.activeSelf);
            Assert.Equal(1, rig.mode);
            PhysicsStay stay = water.AddComponent<PhysicsStay>();
            stay.other = bodyCollider;
            for (int i = 0; i < 3000 && Time.timeScale > 0f; i++) UnityHost.Frame();
            stay.enabled = false;
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, drown.colorCorrection.saturation);
            Assert.True(drown.restartGui.activeSelf && !drown.wastedGUI.activeSelf && AudioListener.pause);

            go.transform.rotation = Quaternion.Euler(0f, 0f, 120f);
            input.ResetCar();
            water.SendMessage("OnTriggerExit", bodyCollider);
            UnityHost.Frames(2);
            Assert.Equal(0, rig.mode);
            Assert.Equal(1f, drown.colorCorrection.saturation);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, AudioListener.volume);
            Assert.False(drown.restartGui.activeSelf || AudioListener.pause);
            Assert.InRange(Vector3.Angle(go.transform.up, Vector3.up), 0f, 0.01f);
            NoExceptions();
        }

        static GPSNavigator Map(GameObject ui, GPSNavigator.MapType type, Transform player)
        {
            GameObject world = new GameObject("World");
            GPSNavigator map = Off("Map", ui).AddComponent<GPSNavigator>();
            map.type = type;
            map.target = player;
            map.bottomLeft = new GPSNavigator.GPSPoint { pos3d = At("BL", world, new Vector3(-100f, 0f, -100f)).transform, pos2d = new Vector3(-50f, -50f) };
            map.bottomRight = new GPSNavigator.GPSPoint { pos3d = At("BR", world, new Vector3(100f, 0f, -100f)).transform, pos2d = new Vector3(50f, -50f) };
            map.topRight = new GPSNavigator.GPSPoint { pos3d = At("TR", world, new Vector3(100f, 0f, 100f)).transform, pos2d = new Vector3(50f, 50f) };
            map.minimapRect = new GameObject("Minimap", typeof(RectTransform)).transform as RectTransform;
            map.positionRect = new GameObject("Player", typeof(RectTransform)).transform as RectTransform;
            map.targetTransform = new GameObject("TargetMark", typeof(RectTransform)).transform as RectTransform;
            map.legendIcons = new[] { new GameObject("Icon", typeof(RectTransform)).transform as RectTransform };
            map.gesture = ui.GetComponent<GestureDetector>();
            map.maxZoomFactor = 4f;
            return map;
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.InRange(Vector3.Distance(expected, actual), 0f, 0.01f);
        }

        // Job 5: the map places the player and the target from their world positions, pans with a drag and zooms with its buttons.
        [Fact]
        public void MapPlacesPlayerAndTargetPansAndZooms()
        {
            GameObject player = new GameObject("Player");
            player.transform.SetPositionAndRotation(new Vector3(50f, 3f, 50f), Quaternion.Euler(0f, 30f, 0f));
            GameObject ui = Off("UI");
            ui.AddComponent<GestureDetector>();
            GPSNavigator map = Map(ui, GPSNavigator.MapType.STATIC, player.transform);
            ui.SetActive(true);
            UnityHost.Frames(2);
            AssertNear(new Vector3(25f, 25f), map.positionRect.localPosition);
            AssertNear(new Vector3(-100f, -100f), map.minimapRect.localPosition);
            AssertNear(new Vector3(0f, 0f, 330f), map.positionRect.localEulerAngles);
            Assert.Equal(new Vector3(4f, 4f, 4f), map.minimapRect.localScale);
            Assert.False(map.targetTransform.gameObject.activeSelf);

            GameObject goal = new GameObject("Goal");
            goal.transform.position = new Vector3(-100f, 0f, 100f);
            map.SetTarget(goal.transform);
            Assert.True(map.targetTransform.gameObject.activeSelf);
            AssertNear(new Vector3(-50f, 50f), map.targetTransform.localPosition);

            Drag(new Vector3(0f, 0f), new Vector3(40f, -20f));
            UnityHost.Frame();
            AssertNear(new Vector3(-100f + 40f, -100f - 20f), map.minimapRect.localPosition);

            map.ZoomOut();
            map.ZoomOut();
            UnityHost.Frames(30);
            Assert.Equal(2f, map.ZoomFactor, 3);
            AssertNear(new Vector3(2f, 2f, 2f), map.minimapRect.localScale);
            AssertNear(new Vector3(0.5f, 0.5f, 0.5f), map.legendIcons[0].localScale);
            map.ZoomIn();
            UnityHost.Frames(30);
            Assert.Equal(3f, map.ZoomFactor, 3);
            map.SetTarget(null);
            Assert.False(map.targetTransform.gameObject.activeSelf);
            NoExceptions();
        }

        // The dynamic map moves under the player; the minimap follows its target and can trace it.
        [Fact]
        public void DynamicMapAndMinimapFollowTheTarget()
        {
            GameObject player = new GameObject("Player");
            player.transform.position = new Vector3(50f, 0f, 50f);
            GameObject ui = Off("UI");
            GPSNavigator map = Map(ui, GPSNavigator.MapType.DYNAMIC, player.transform);
            MinimapController mini = Off("Mini", ui).AddComponent<MinimapController>();
            mini.target = player.transform;
            mini.mapType = MinimapController.MapType.DYNAMIC_MAP;
            mini.minimapRect = new GameObject("MiniMap", typeof(Image)).transform as RectTransform;
            mini.positionRect = new GameObject("MiniPlayer", typeof(RectTransform)).transform as RectTransform;
            mini.positionOffset = new Vector3(1f, 2f, 0f);
            mini.scaleFactor = 0.5f;
            mini.drawPath = true;
            mini.pathGraphic = new GameObject("Path").AddComponent<MinimapPathGraphic>();
            ui.SetActive(true);
            UnityHost.Frames(2);
            AssertNear(new Vector3(-100f, -100f), map.minimapRect.localPosition);
            AssertNear(new Vector3(26f, 25f, 2f), mini.minimapRect.localPosition);
            Assert.True(mini.minimapRect.GetComponent<Image>().preserveAspect);

            player.transform.position = new Vector3(10f, 0f, 20f);
            mini.mapType = MinimapController.MapType.STATIC_MAP;
            UnityHost.Frame();
            AssertNear(new Vector3(6f, 10f, 2f), mini.positionRect.localPosition);
            mini.pathGraphic.SetVerticesDirty();
            UnityHost.Frame();
            UIVertex v = new UIVertex();
            mini.pathGraphic.builtMesh.PopulateUIVertex(ref v, mini.pathGraphic.builtMesh.currentVertCount - 1);
            AssertNear(new Vector3(6f, 10f, 2f), v.position);
            NoExceptions();
        }

        // Job 5: the arrow points at the navigator's target and tells its distance; without a target it hides.
        [Theory]
        [InlineData(100f, 0f, 270f, "100m")]
        [InlineData(0f, 1500f, 0f, "1.5km")]
        [InlineData(-30f, 0f, 90f, "30m")]
        public void ArrowPointsAtTheTarget(float x, float z, float angle, string text)
        {
            GameObject go = Off("Navigator");
            NavigationTransform nav = go.AddComponent<NavigationTransform>();
            nav.navigatorObject = Off("Arrow", go);
            nav.navigatorRect = nav.navigatorObject.AddComponent<RectTransform>();
            nav.distanceText = Off("Distance", go).AddComponent<Text>();
            nav.selfTransform = new GameObject("Car").transform;
            nav.Target = new GameObject("Goal").transform;
            nav.Target.position = new Vector3(x, 0f, z);
            go.SetActive(true);
            UnityHost.Frames(2);
            Assert.True(nav.navigatorObject.activeSelf);
            Assert.Equal(angle, nav.navigatorRect.localEulerAngles.z, 2);
            Assert.Equal(text, nav.distanceText.text);
            nav.ClearTarget();
            Assert.False(nav.navigatorObject.activeSelf);
        }
    }
}
