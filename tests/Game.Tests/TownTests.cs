using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TownTests : HostTest
    {
        static GameObject Off(string name, GameObject parent = null)
        {
            return DrivingTests.Off(name, parent);
        }

        static Collider Body(string name, int layer, string tag = "Untagged", GameObject parent = null)
        {
            GameObject g = parent ? Off(name, parent) : new GameObject(name);
            g.layer = layer;
            g.tag = tag;
            return g.AddComponent<BoxCollider>();
        }

        // Job 6: a traffic car on its path stops while something stays in front of it and drives on 2.1 s after it has gone.
        [Fact]
        public void TrafficWaitsWhileSomethingIsInFront()
        {
            SWS.PathManager path = new GameObject("Path").AddComponent<SWS.PathManager>();
            path.waypoints = new[] { new GameObject("A").transform, new GameObject("B").transform };
            path.waypoints[1].position = new Vector3(0f, 0f, 100f);
            GameObject car = Off("TrafficCar");
            SWS.splineMove move = car.AddComponent<SWS.splineMove>();
            move.pathContainer = path;
            move.speed = 10f;
            TrafficWheel wheel = Off("Wheel", car).AddComponent<TrafficWheel>();
            wheel.wheelDirection = Vector3.right;
            GameObject sensor = Off("Sensor", car);
            TrafficCollision collision = sensor.AddComponent<TrafficCollision>();
            collision.collisionMask = 1 << 8;
            collision.trafficWheels = new[] { wheel };
            car.SetActive(true);
            UnityHost.Frames(30);
            Assert.Equal(5f, car.transform.position.z, 1);
            Assert.NotEqual(Quaternion.identity, wheel.transform.localRotation);

            sensor.SendMessage("OnTriggerStay", Body("Pedestrian", 0));
            Assert.False(move.Paused);
            Collider blocker = Body("Blocker", 8);
            sensor.SendMessage("OnTriggerStay", blocker);
            Assert.True(move.Paused && wheel.Stoped);
            Vector3 stoppedAt = car.transform.position;
            Quaternion wheelAt = wheel.transform.localRotation;
            UnityHost.Frames(30);
            sensor.SendMessage("OnTriggerExit", blocker);
            UnityHost.Frames(120);
            Assert.Equal(stoppedAt, car.transform.position);
            Assert.Equal(wheelAt, wheel.transform.localRotation);
            UnityHost.Frames(10);
            Assert.False(move.Paused || wheel.Stoped);
            Assert.True(car.transform.position.z > stoppedAt.z);
            NoExceptions();
        }

        // Job 6: a traffic light falls (gets a body) when the player's car hits it, once; other hits leave it standing.
        [Fact]
        public void TrafficLightHitByThePlayerFalls()
        {
            GameObject light = new GameObject("Svetofor", typeof(svetofor));
            light.SendMessage("OnCollisionEnter", new Collision(Body("Bus", 0), Vector3.forward));
            Assert.Null(light.GetComponent<Rigidbody>());
            Collider player = Body("Player", 0, "Player");
            light.SendMessage("OnCollisionEnter", new Collision(player, Vector3.forward));
            light.SendMessage("OnCollisionEnter", new Collision(player, Vector3.forward));
            Assert.Single(light.GetComponents<Rigidbody>());
        }

        // Job 6: road triggers switch the blinkers of the car whose body enters on their layers, and switch them off on leaving.
        [Fact]
        public void RoadTriggersSwitchTheCarsBlinkers()
        {
            GameObject car = Off("Car");
            CarBehaviour behaviour = car.AddComponent<CarBehaviour>();
            behaviour.leftLight = Off("Left", car);
            behaviour.rightLight = Off("Right", car);
            behaviour.frontLights = Off("Front", car);
            Collider body = Body("Body", 9, "Untagged", car);
            car.SetActive(true);
            GameObject left = Off("TurnLeft");
            BlinkerEnabler enabler = left.AddComponent<BlinkerEnabler>();
            enabler.collisionMask = 1 << 9;
            left.SetActive(true);
            GameObject right = Off("TurnRight");
            BlinkerEnabler rightEnabler = right.AddComponent<BlinkerEnabler>();
            rightEnabler.collisionMask = 1 << 9;
            rightEnabler.direction = BlinkerDirection.RIGHT;
            right.SetActive(true);
            UnityHost.Frame();

            left.SendMessage("OnTriggerEnter", Body("Other", 0, "Untagged", car));
            Assert.False(behaviour.LeftLightActive);
            left.SendMessage("OnTriggerEnter", body);
            Assert.True(behaviour.LeftLightActive && behaviour.leftLight.activeSelf);
            right.SendMessage("OnTriggerEnter", body);
            Assert.True(behaviour.RightLightActive && behaviour.rightLight.activeSelf);
            Assert.False(behaviour.LeftLightActive || behaviour.leftLight.activeSelf);
            right.SendMessage("OnTriggerExit", body);
            Assert.False(behaviour.RightLightActive || behaviour.rightLight.activeSelf || behaviour.leftLight.activeSelf);
            NoExceptions();
        }

        static int[] Count(UnityEvent[] events)
        {
            int[] n = new int[events.Length];
            for (int i = 0; i < events.Length; i++)
            {
                int k = i;
                events[i].AddListener(() => n[k]++);
            }
            return n;
        }

        static T Invoker<T>(GameObject g) where T : TriggerInvoker
        {
            T t = g.AddComponent<T>();
            t.enter = new UnityEvent();
            t.stay = new UnityEvent();
            t.exit = new UnityEvent();
            return t;
        }

        // Job 6: trigger invokers raise their events for the tags and layers they filter (the speed breakers dance on entry);
        // the second one raises its Excluded events for its listed children; a triggered object swaps its sets while the player is inside.
        [Fact]
        public void TriggerInvokersRaiseTheirEventsForTheirFilters()
        {
            TextWriter stdout = System.Console.Out;
            StringWriter log = new StringWriter();
            System.Console.SetOut(log);
            GameObject road = new GameObject("Breakers");
            BrakersController brakers = road.AddComponent<BrakersController>();
            brakers.dancingTime = 1f;
            brakers.onBrakersStartDancing = new UnityEvent();
            brakers.onBrakersStopDancing = new UnityEvent();
            int[] dancing = Count(new[] { brakers.onBrakersStartDancing, brakers.onBrakersStopDancing });
            TriggerInvoker byTag = Invoker<TriggerInvoker>(road);
            byTag.enter.AddListener(brakers.OnBrakersActivated);
            int[] tagged = Count(new[] { byTag.enter, byTag.stay, byTag.exit });
            Collider player = Body("Player", 0, "Player"), other = Body("Other", 8);
            foreach (string m in new[] { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" })
            {
                road.SendMessage(m, other);
                road.SendMessage(m, player);
            }
            Assert.Equal(new[] { 1, 1, 1 }, tagged);
            Assert.Equal(new[] { 1, 0 }, dancing);
            Assert.Contains("Flurry event: BRAKERS_HELP", log.ToString());
            System.Console.SetOut(stdout);
            UnityHost.Frames(65);
            Assert.Equal(new[] { 1, 1 }, dancing);

            GameObject zone = new GameObject("Zone");
            TriggerInvoker2 byLayer = Invoker<TriggerInvoker2>(zone);
            byLayer.type = TriggerInvoker.Type.LAYER;
            byLayer.mask = 1 << 8;
            byLayer.enterExcluded = new UnityEvent();
            byLayer.stayExcluded = new UnityEvent();
            byLayer.exitExcluded = new UnityEvent();
            GameObject own = new GameObject("OwnCar");
            byLayer.excludeChildrens.Add(own.transform);
            int[] counts = Count(new[] { byLayer.enter, byLayer.stay, byLayer.exit, byLayer.enterExcluded, byLayer.stayExcluded, byLayer.exitExcluded });
            Collider ownBody = Body("OwnBody", 8, "Untagged", own);
            foreach (string m in new[] { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" })
            {
                zone.SendMessage(m, other);
                zone.SendMessage(m, player);
                zone.SendMessage(m, ownBody);
            }
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, counts);

            GameObject house = Off("House");
            TriggeredObject triggered = house.AddComponent<TriggeredObject>();
            triggered.triggeredObjects = new[] { new GameObject("Inside") };
            triggered.triggeredObjectsToDisable = new[] { new GameObject("Roof") };
            triggered.triggeredObjectsToDisable[0].SetActive(false);
            house.SetActive(true);
            UnityHost.Frame();
            Assert.False(triggered.triggeredObjects[0].activeSelf);
            Assert.True(triggered.triggeredObjectsToDisable[0].activeSelf);
            house.SendMessage("OnTriggerEnter", other);
            Assert.False(triggered.triggeredObjects[0].activeSelf);
            house.SendMessage("OnTriggerEnter", player);
            Assert.True(triggered.triggeredObjects[0].activeSelf);
            Assert.False(triggered.triggeredObjectsToDisable[0].activeSelf);
            house.SendMessage("OnTriggerExit", player);
            Assert.False(triggered.triggeredObjects[0].activeSelf);
            Assert.True(triggered.triggeredObjectsToDisable[0].activeSelf);
            NoExceptions();
        }

        // Job 6: a tap on a door (mouse through the gesture detector, or a finished touch) swings it open and the next one closes it;
        // a locked car hides its doors from taps.
        [Fact]
        public void DoorsOpenAndCloseOnInteraction()
        {
            GameObject ui = new GameObject("UI", typeof(OG.GestureDetector));
            GameObject cam = Off("Camera");
            cam.transform.position = new Vector3(0f, 1f, -1.5f);
            cam.AddComponent<InteractiveObjectsActivator>();
            cam.SetActive(true);
            GameObject car = Off("Car");
            GameObject door = Off("Door", car);
            door.transform.localPosition = new Vector3(0f, 1f, 0f);
            door.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
            InteractiveTransform hinge = door.AddComponent<InteractiveTransform>();
            hinge.targetRotation = new Vector3(0f, 90f, 0f);
            hinge.interactInDefault = new UnityEvent();
            hinge.interactInTarget = new UnityEvent();
            InteractiveObject handle = door.AddComponent<InteractiveObject>();
            handle.interaction = new InteractiveObject.Interaction();
            handle.interaction.AddListener(hinge.Interact);
            DoorLocker locker = car.AddComponent<DoorLocker>();
            locker.interactiveObjects = new[] { door };
            car.SetActive(true);
            UnityHost.Frame();

            Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f);
            Input.SetMousePosition(centre);
            Input.SetMouseButton(0, true);
            UnityHost.Frame();
            Input.SetMouseButton(0, false);
            UnityHost.Frames(60);
            Assert.Equal(90f, door.transform.localEulerAngles.y, 2);
            Assert.False(hinge.IsInDefaultPosition);

            Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(centre.x, 100f) });
            UnityHost.Frames(2);
            Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = centre });
            UnityHost.Frames(2);
            Input.SetTouches();
            UnityHost.Frames(60);
            Assert.Equal(0f, door.transform.localEulerAngles.y, 2);
            Assert.True(hinge.IsInDefaultPosition);

            locker.enabled = false;
            Assert.False(door.activeSelf);
            Input.SetMouseButton(0, true);
            UnityHost.Frame();
            Input.SetMouseButton(0, false);
            locker.enabled = true;
            UnityHost.Frames(60);
            Assert.Equal(0f, door.transform.localEulerAngles.y, 2);
            NoExceptions();
        }

        static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 60, 1, 60, false);
        }

        // Job 6: the radio plays its playlist track after track and the car's radio button switches it; the static music
        // player goes on to its next track when one stops, and a later scene's player hands its loop to the first one.
        [Fact]
        public void MusicPlaysThroughItsPlaylistAndTheRadioSwitches()
        {
            GameObject radio = Off("Radio");
            MusicPlayer player = radio.AddComponent<MusicPlayer>();
            player.playlist = new[] { Clip("A"), Clip("B") };
            player.enableEvent = new BoolEvent();
            bool on = false;
            player.enableEvent.AddListener(v => on = v);
            radio.SetActive(true);
            AudioSource source = radio.GetComponent<AudioSource>();
            UnityHost.Frame();
            Assert.True(on && source.isPlaying);
            Assert.Equal("A", source.clip.name);
            UnityHost.Frames(65);
            Assert.Equal("B", source.clip.name);
            UnityHost.Frames(60);
            Assert.Equal("A", source.clip.name);
            player.SwitchEnableState();
            player.SwitchEnableState();
            Assert.False(on || player.enabled || source.enabled);
            UnityHost.Frames(40);
            player.SwitchEnableState();
            Assert.True(on && player.enabled && source.enabled);

            GameObject music = Off("Music");
            StaticSoundManager manager = music.AddComponent<StaticSoundManager>();
            manager.musicLoop = new[] { Clip("M1"), Clip("M2") };
            music.SetActive(true);
            UnityHost.Frame();
            Assert.Same(manager, StaticSoundManager.Instance);
            Assert.True(manager.Audio.isPlaying && manager.Audio.loop);
            Assert.Equal("M1", manager.Audio.clip.name);
            manager.Stop();
            UnityHost.Frame();
            Assert.Equal("M2", manager.Audio.clip.name);

            GameObject next = Off("NextSceneMusic");
            StaticSoundManager second = next.AddComponent<StaticSoundManager>();
            second.overrideLoop = true;
            second.musicLoop = new[] { Clip("M3") };
            next.SetActive(true);
            UnityHost.Frame();
            Assert.True(next == null);
            Assert.Same(manager, StaticSoundManager.Instance);
            manager.Stop();
            UnityHost.Frame();
            Assert.Equal("M3", manager.Audio.clip.name);
            NoExceptions();
        }

        static CanvasGroup Group<T>(GameObject ui, string name) where T : Component
        {
            GameObject g = Off(name, ui);
            g.AddComponent<T>();
            return g.GetComponent<CanvasGroup>();
        }

        // Job 6: faders, pop-ups and sliding panels reach their targets; the time-scale fader slows time and resets it.
        [Fact]
        public void FadersAndPanelsReachTheirTargets()
        {
            GameObject ui = Off("UI");
            CanvasGroup fader = Group<CanvasGroupFader>(ui, "Fader");
            fader.GetComponent<CanvasGroupFader>().fadeDuration = 0.5f;
            CanvasGroup shower = Group<CanvasGroupShower>(ui, "Shower");
            shower.GetComponent<CanvasGroupShower>().durationTime = 0.1f;
            CanvasGroup popup = Group<TimedPopup>(ui, "Popup");
            TimedPopup timed = popup.GetComponent<TimedPopup>();
            timed.durationSeconds = 1f;
            timed.fadeTime = 0.2f;
            TranslatingPanel panel = Off("Panel", ui).AddComponent<TranslatingPanel>();
            panel.movingImmediatly = true;
            panel.speed = 60f;
            panel.delayBeforeHide = 0.2f;
            TimeScaleFader slowMotion = ui.AddComponent<TimeScaleFader>();
            ui.SetActive(true);
            Assert.Equal(0f, fader.alpha);
            Assert.Equal(0f, shower.alpha);
            UnityHost.Frames(20);
            Assert.Equal(1f, popup.alpha, 3);
            Assert.InRange(fader.alpha, 0.2f, 0.9f);
            UnityHost.Frames(60);
            Assert.True(fader.alpha >= 1f);
            Assert.Equal(1f, shower.alpha, 2);
            Assert.Equal(Vector3.zero, panel.transform.localPosition);
            Assert.True(popup.gameObject.activeSelf);
            panel.Show(false);
            UnityHost.Frames(30);
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(0f, popup.alpha, 3);
            UnityHost.Frames(60);
            Assert.Equal(new Vector3(0f, 60f, 0f), panel.transform.localPosition);
            shower.GetComponent<CanvasGroupShower>().enabled = false;
            Assert.Equal(0f, shower.alpha);

            slowMotion.Fade(0.2f);
            for (int i = 0; i < 600 && Time.timeScale != 0.2f; i++) UnityHost.Frame();
            Assert.Equal(0.2f, Time.timeScale);
            slowMotion.Reset();
            Assert.Equal(1f, Time.timeScale);
            NoExceptions();
        }

        // Job 6: the TV screens fade a new picture in, hold it and fade out; light materials follow their components.
        [Fact]
        public void ScreensAndLightMaterialsChange()
        {
            Sprite[] sprites = new Sprite[3];
            for (int i = 0; i < 3; i++) sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            GameObject tvs = Off("TVs");
            TVImageChanger changer = tvs.AddComponent<TVImageChanger>();
            changer.sprites = sprites;
            changer.stage = TVImageChanger.TVStage.FADE_OUT;
            changer.televisors = new[] { new TVImageChanger.TVHolder { image = Off("Screen", tvs).AddComponent<Image>() } };
            CanvasGroup screen = changer.televisors[0].group = changer.televisors[0].image.gameObject.AddComponent<CanvasGroup>();
            screen.alpha = 0f;
            changer.fadeSeconds = 0.5f;
            changer.holdSeconds = 1f;
            tvs.SetActive(true);
            UnityHost.Frames(35);
            Assert.Equal(TVImageChanger.TVStage.HOLD, changer.stage);
            Assert.Equal(1f, screen.alpha);
            Assert.NotSame(sprites[0], changer.televisors[0].image.sprite);
            UnityHost.Frames(75);
            Assert.Equal(TVImageChanger.TVStage.FADE_OUT, changer.stage);
            Assert.InRange(screen.alpha, 0.2f, 0.5f);

            Shader standard = Shader.Find("Standard");
            Material neon = new Material(standard), help = new Material(standard), active = new Material(standard), idle = new Material(standard);
            neon.SetColor("_EmissionColor", Color.black);
            GameObject lights = Off("Lights");
            DynamicMaterials glow = lights.AddComponent<DynamicMaterials>();
            glow.dynamicMaterials = new[] { new DynamicMaterials.DynamicMaterial { material = neon, emissionColor = new DynamicMaterials.DynamicColor { color = Color.red } } };
            DynamicMaterial sign = lights.AddComponent<DynamicMaterial>();
            sign.meshRenderer = lights.AddComponent<MeshRenderer>();
            sign.activeMaterial = active;
            sign.defaultMaterial = idle;
            HelpMaterial pulse = lights.AddComponent<HelpMaterial>();
            pulse.material = help;
            pulse.duration = 1f;
            pulse.maxColor = Color.white;
            lights.SetActive(true);
            UnityHost.Frame();
            Assert.Equal(Color.red, neon.GetColor("_EmissionColor"));
            Assert.Same(active, sign.meshRenderer.sharedMaterial);
            UnityHost.Frames(29);
            Assert.Equal(0.5f, help.color.r, 2);
            UnityHost.Frames(60);
            Assert.InRange(help.color.r, 0.4f, 0.6f);
            glow.enabled = false;
            sign.SwitchEnableState();
            pulse.enabled = false;
            Assert.Equal(Color.black, neon.GetColor("_EmissionColor"));
            Assert.Same(idle, sign.meshRenderer.sharedMaterial);
            Assert.Equal(Color.black, help.color);
            NoExceptions();
        }
    }
}
