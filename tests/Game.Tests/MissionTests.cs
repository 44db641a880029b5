/*
 * Drives mission controllers through whole play-throughs in an in-memory scene. SceneTest builds
 * each level's objects under one inactive root and fills component references by reflection, and
 * Play switches the root on and runs a frame. Each mission test builds its controller, wires its
 * trigger and UnityEvent listeners, then feeds collider messages with SendMessage and moves time
 * on with UnityHost frames. Listeners append event names to a shared log, so the order in which a
 * mission raised its events is checked by comparing that list. The car collider, main controller
 * and GUI are shared fields that the builders set before the tests use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EVP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // A level's objects, built under an inactive root that is switched on as a loaded scene wakes.
    public abstract class SceneTest : HostTest
    {
        /// <summary>
        /// Parent of every object made by Go. It stays inactive from construction until Play, and
        /// objects made with Off keep their own active flag false even after that.
        /// </summary>
        protected readonly GameObject scene;
        /// <summary>
        /// Names appended by Note listeners in the order the events fire. Tests compare the whole
        /// list with Assert.Equal, so an extra, missing or reordered event fails them.
        /// </summary>
        protected readonly List<string> log = new List<string>();
        /// <summary>
        /// main, gui and car are set only by BuildMain; carCollider is set by BuildMain and also by
        /// Freight, which makes its own Player-tagged body.
        /// </summary>
        protected GameController3 main;
        protected GuiController3 gui;
        protected CarBehaviour car;
        protected Collider carCollider;

        protected SceneTest()
        {
            // Because the root is created inactive here, every object from Go, Off and Add sits
            // below an inactive parent until Play.
            scene = new GameObject("Scene");
            scene.SetActive(false);
        }

        protected GameObject Go(string name, Transform parent = null)
        {
            GameObject g = new GameObject(name);
            // With no parent given (or a destroyed one, since Unity's bool test is used), the
            // object goes under the scene root. Passing false keeps its local pose as the identity
            // rather than adjusting it to world space.
            g.transform.SetParent(parent ? parent : scene.transform, false);
            return g;
        }

        // Adds a component with what the scene sets in the inspector: its events, and blank objects for its GUI references.
        protected T Add<T>(GameObject g) where T : Component
        {
            T c = g.AddComponent<T>();
            // Walks T's public fields and fills only those still null, so values the component set
            // itself are kept. Events and gradients get fresh instances; GameObject and Transform
            // fields get a new child named after the field; UI fields get a child carrying that
            // component, with Image used for the abstract Graphic type. Fields of any other type
            // stay null, which is why builders set navigators and controllers by hand.
            foreach (FieldInfo f in typeof(T).GetFields())
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null)
                    continue;
                if (typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(Gradient))
                    f.SetValue(c, Activator.CreateInstance(t));
                else if (t == typeof(GameObject) || t == typeof(Transform))
                    f.SetValue(c, t == typeof(Transform) ? (object)Go(f.Name, g.transform).transform : Go(f.Name, g.transform));
                else if (t == typeof(Text) || t == typeof(Image) || t == typeof(Button) || t == typeof(RectTransform) || t == typeof(Graphic))
                    f.SetValue(c, Go(f.Name, g.transform).AddComponent(t == typeof(Graphic) ? typeof(Image) : t));
            }
            return c;
        }

        protected void Note(UnityEvent e, string name)
        {
            // One listener per call, so noting the same event twice would log its name twice.
            e.AddListener(() => log.Add(name));
        }

        protected void Trigger(GameObject g, UnityAction enter, UnityAction exit = null)
        {
            // The enter and exit events on TriggerInvoker are created by Add before the mission's
            // handlers are hung on them. Trigger messages sent to this object with Send are then
            // expected to reach those handlers.
            TriggerInvoker t = Add<TriggerInvoker>(g);
            t.enter.AddListener(enter);
            if (exit != null)
                t.exit.AddListener(exit);
        }

        protected static void Send(GameObject g, object c, string message = "OnTriggerEnter")
        {
            // DontRequireReceiver lets a message go to an object with no handler for it without a
            // Unity error. c is passed as the message argument, usually a collider or a Collision.
            g.SendMessage(message, c, SendMessageOptions.DontRequireReceiver);
        }

        protected static Collider Body(GameObject g, string tag = "Player")
        {
            // The tag defaults to Player, the tag the missions react to. Tests pass Untagged for
            // bodies that are not the player, such as a pedestrian or a truck.
            g.tag = tag;
            return g.AddComponent<BoxCollider>();
        }

        protected static Sprite Picture(string name)
        {
            // A one-pixel texture is enough, because the tests only compare the sprite by
            // reference, for example that the GUI shows the help image the mission was given.
            return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
        }

        // The level's controller on the "MAIN" object and the player's car, parked at the origin.
        protected void BuildMain()
        {
            // GuiController3 is added before GameController3, and both go through Add so their GUI
            // and object fields are filled. The garage, camera and map controllers sit on Off
            // objects, so they stay inactive when the scene starts. The car gets its collider
            // first, then its helper components, then CarBehaviour, and it is the only entry in
            // interactiveCars.
            GameObject m = Go("Main");
            m.tag = Constants.MAIN_TAG;
            gui = Add<GuiController3>(m);
            m.AddComponent<InputManager3>();
            m.AddComponent<PlayerMoney>();
            main = Add<GameController3>(m);
            main.garageController = Off("Garage").AddComponent<GarageController>();
            main.cameraController = Off("Camera").AddComponent<VehicleCameraController>();
            main.mapController = Off("Map").AddComponent<GPSNavigator>();
            main.navigator = Add<NavigationTransform>(Go("Navigator"));
            GameObject c = Go("Car");
            carCollider = Body(c);
            foreach (Type t in new[] { typeof(VehicleStandardInput), typeof(Gasoline), typeof(VehicleDamage), typeof(GarageHolder), typeof(CarDataHolder), typeof(PickupHolder) })
                c.AddComponent(t);
            Add<SpawnPlacesHolder>(c);
            car = Add<CarBehaviour>(c);
            // One clip is enough: the intruder test checks that starting the mission puts
            // policeHornClip[0] on the car's audio source.
            car.policeHornClip = new[] { AudioClip.Create("police", 100, 1, 44100, false) };
            main.interactiveCars = new[] { c };
        }

        protected GameObject Off(string name)
        {
            // Used for objects whose components must not run with the scene. Their own active flag
            // stays false after Play turns the root on.
            GameObject g = Go(name);
            g.SetActive(false);
            return g;
        }

        protected void Play()
        {
            // One UnityHost frame runs right after the root is switched on, so checks made
            // straight after Play already see one frame's work.
            scene.SetActive(true);
            UnityHost.Frame();
        }
    }

    /// <summary>
    /// Each test builds one mission with a private builder and calls Play. It then drives the
    /// mission through messages, public handlers, input axes and frames, and ends with
    /// NoExceptions.
    /// </summary>
    public class MissionTests : SceneTest
    {
        FreightMissionController Freight(bool host = true)
        {
            // When host is false the Missions parent gets no CoroutineHost, which the timer test
            // uses to show that the mission cannot come back after OnMakeMissionInactive. This
            // builder does not call BuildMain, so the mission gets its own navigator and a fresh
            // Player body as carCollider.
            GameObject missions = Go("Missions");
            if (host)
                missions.AddComponent<CoroutineHost>();
            FreightMissionController f = Add<FreightMissionController>(Go("Freight", missions.transform));
            f.navigator = Add<NavigationTransform>(Go("Navigator"));
            // The first test sees this delay as the mission returning between 115 and 125 frames
            // after OnMakeMissionInactive.
            f.resetMissionTime = 2;
            Trigger(f.startTrigger, f.OnMissionStart);
            Trigger(f.endTrigger, f.OnMissionSuccess);
            Note(f.onMissionStarted, "started");
            Note(f.onMissionFinished, "finished");
            Note(f.onMissionComplete, "complete");
            Note(f.onMissionFail, "fail");
            carCollider = Body(Go("Car"));
            return f;
        }

        /// <summary>
        /// With the default mission time, the clock reads 0:58 after 90 frames. Reaching the end
        /// trigger logs started, finished and complete in that order, shows success and brings the
        /// start trigger back.
        /// </summary>
        [Fact]
        public void FreightIsDeliveredInTimeAndTheMissionComesBack()
        {
            FreightMissionController f = Freight();
            Play();
            Assert.False(f.endTrigger.activeSelf || f.missionUI.activeSelf);

            Send(f.startTrigger, carCollider);
            Assert.True(f.endTrigger.activeSelf && f.missionUI.activeSelf && !f.startTrigger.activeSelf);
            Assert.Same(f.endTrigger.transform, f.navigator.Target);
            UnityHost.Frames(90);
            Assert.Equal("0:58", f.timerText.text);

            Send(f.endTrigger, carCollider);
            Assert.True(f.successUI.activeSelf && f.startTrigger.activeSelf);
            Assert.False(f.missionUI.activeSelf || f.endTrigger.activeSelf || f.navigator.Target);
            Assert.Equal(new[] { "started", "finished", "complete" }, log);

            // Hides the whole mission at once. The frame counts that follow bracket its return:
            // still off after 115 frames, and back after 10 more with only the start trigger
            // showing.
            f.OnMakeMissionInactive();
            Assert.False(f.gameObject.activeSelf || f.successUI.activeSelf);
            UnityHost.Frames(115);
            Assert.False(f.gameObject.activeSelf);
            UnityHost.Frames(10);
            Assert.True(f.gameObject.activeSelf && f.startTrigger.activeSelf && !f.endTrigger.activeSelf);
            NoExceptions();
        }

        /// <summary>
        /// With missionTime 12, the clock shows 0:11 in white after 30 frames and 0:09 in red after
        /// 150 frames. After 750 frames time is up, and fail is logged after finished instead of
        /// complete.
        /// </summary>
        [Fact]
        public void FreightTimerTurnsRedAndRunsOut()
        {
            FreightMissionController f = Freight(false);
            f.missionTime = 12;
            Play();
            // Starting through the handler itself needs no car in the start trigger.
            f.OnMissionStart();
            UnityHost.Frames(30);
            Assert.Equal("0:11", f.timerText.text);
            Assert.Equal(Color.white, f.timerText.color);
            UnityHost.Frames(120);
            Assert.Equal("0:09", f.timerText.text);
            Assert.Equal(Color.red, f.timerText.color);
            UnityHost.Frames(600);
            Assert.True(f.failUI.activeSelf && f.startTrigger.activeSelf && !f.successUI.activeSelf);
            Assert.Equal(new[] { "started", "finished", "fail" }, log);

            // Without a CoroutineHost above it nothing brings the mission back.
            Assert.Contains("HAVE TO BE A CHILD OF CoroutineHost", Logged(f.OnMakeMissionInactive));
            // This is longer than the 125 frames after which the first test sees the mission back,
            // yet the mission stays inactive.
            UnityHost.Frames(200);
            Assert.False(f.gameObject.activeSelf);
            NoExceptions();
        }

        GirlController Girl()
        {
            // Two places at x=100 and x=200 give SetRandomPlace two distinct start positions. The
            // girl shares main's navigator, so her target shows on main.navigator. The start
            // trigger handles car entry and exit, and the end trigger is read by a
            // GirlFinishController tied back to this girl.
            BuildMain();
            GameObject g = Go("Girl");
            GirlController girl = Add<GirlController>(g);
            girl.gameController = main;
            girl.navigator = main.navigator;
            // The Animator goes on the child that Add made for girlTransform, so tests can read
            // its stage integer: 1 while she rides and 0 after she gets out.
            girl.girlAnimator = girl.girlTransform.gameObject.AddComponent<Animator>();
            girl.resetDuration = 2;
            girl.girls = new GirlMissionData[2];
            for (int i = 0; i < 2; i++)
            {
                girl.girls[i] = Add<GirlMissionData>(Go("Place" + i, g.transform));
                girl.girls[i].transform.position = new Vector3(100 * (i + 1), 0, 0);
            }
            Trigger(girl.startTrigger, girl.OnCarEnter, girl.OnCarExit);
            girl.endTrigger.AddComponent<GirlFinishController>().girl = girl;
            Note(girl.onMissionReset, "reset");
            Note(girl.onGirlPickup, "pickup");
            Note(girl.onGirlExit, "exit");
            return girl;
        }

        [Fact]
        public void TaxiGirlRidesToHerPlaceAndGetsOutWhenTheCarStops()
        {
            GirlController girl = Girl();
            Play();
            GirlMissionData place = girl.girls[0];
            // girls_viewed has not been set in this test, and the start trigger stands at the
            // first place's start position. The second test sets it and accepts either place.
            Assert.Equal(place.startTriggerPosition.position, girl.startTrigger.transform.position);
            Assert.Same(girl.startTransform, girl.girlTransform.parent);

            Send(girl.startTrigger, carCollider);
            Assert.True(car.steeringWheelIndicator.activeSelf);
            // The sit request comes from the car after it has entered the start trigger. It moves
            // the girl onto the car's sit place, sets stage 1 and points the navigator at her
            // place's end position.
            car.ShareBehaviourEvent(BehaviourEvent.GIRL_SIT_REQUEST);
            Assert.Same(car.GetComponent<SpawnPlacesHolder>().girlSitPlace, girl.girlTransform.parent);
            Assert.Equal(1, girl.girlAnimator.GetInteger("stage"));
            Assert.Same(place.endTriggerPosition, main.navigator.Target);

            // While the car still drives forward, a stay in the end trigger does not let her out,
            // so only reset and pickup are logged. After 60 frames of reverse input, the next stay
            // puts her at targetTransform, clears the navigator target and sets girls_viewed.
            Input.SetAxis("Vertical", 1);
            UnityHost.Frames(30);
            Send(girl.endTrigger, carCollider, "OnTriggerStay");
            Assert.Equal(new[] { "reset", "pickup" }, log);
            Input.SetAxis("Vertical", -1);
            UnityHost.Frames(60);
            Send(girl.endTrigger, carCollider, "OnTriggerStay");
            Assert.Same(girl.targetTransform, girl.girlTransform.parent);
            Assert.Equal(0, girl.girlAnimator.GetInteger("stage"));
            Assert.Null(main.navigator.Target);
            Assert.True(ExtendedPrefs.GetBool("girls_viewed"));

            // Within 125 frames, exit and a second reset are logged and she is back at
            // startTransform.
            UnityHost.Frames(125);
            Assert.Equal(new[] { "reset", "pickup", "exit", "reset" }, log);
            Assert.Same(girl.startTransform, girl.girlTransform.parent);
            NoExceptions();
        }

        /// <summary>
        /// A sit request counts only while the car is inside the start trigger: before entering and
        /// after leaving, nothing but the initial reset is logged. A stay from a body not tagged
        /// Player does not drop her off.
        /// </summary>
        [Fact]
        public void TaxiGirlSitsOnlyInACarThatStoppedByHerAndLaterWaitsAtARandomPlace()
        {
            GirlController girl = Girl();
            // With girls_viewed already set, the start place need not be the first one, so the
            // check below accepts either place.
            ExtendedPrefs.SetBool("girls_viewed", true);
            Play();
            Assert.Contains(girl.girls, p => p.startTriggerPosition.position == girl.startTrigger.transform.position);

            car.ShareBehaviourEvent(BehaviourEvent.GIRL_SIT_REQUEST);
            Send(girl.startTrigger, carCollider);
            Send(girl.startTrigger, carCollider, "OnTriggerExit");
            car.ShareBehaviourEvent(BehaviourEvent.GIRL_SIT_REQUEST);
            Send(girl.endTrigger, carCollider, "OnTriggerStay");
            Assert.Same(girl.startTransform, girl.girlTransform.parent);
            Assert.Equal(new[] { "reset" }, log);

            Send(girl.startTrigger, carCollider);
            car.ShareBehaviourEvent(BehaviourEvent.GIRL_SIT_REQUEST);
            Send(girl.endTrigger, Body(Go("Pedestrian"), "Untagged"), "OnTriggerStay");
            Assert.Equal(new[] { "reset", "pickup" }, log);

            // Thirty calls must land on both places, so the start trigger takes exactly two
            // distinct positions.
            Assert.Equal(2, Enumerable.Range(0, 30).Select(i => { girl.SetRandomPlace(); return girl.startTrigger.transform.position; }).Distinct().Count());
            NoExceptions();
        }

        StopIntruderMission Intruder()
        {
            // The intruder starts at z=100, ahead of the car at the origin. availableMinutes 0.25
            // is 15 seconds, which the timer shows as 14.00 after 60 frames. No route is set here;
            // each test adds one only where the intruder must drive.
            BuildMain();
            GameObject i = Go("Intruder");
            i.transform.position = new Vector3(0, 0, 100);
            StopIntruderMission m = Add<StopIntruderMission>(Go("StopIntruder"));
            m.intruder = i.AddComponent<EVPSmartAICarController>();
            m.availableMinutes = 0.25f;
            return m;
        }

        /// <summary>
        /// A single far waypoint at z=5000 sends the intruder forward. The capture counter appears
        /// only once the player's car keeps colliding with the intruder.
        /// </summary>
        [Fact]
        public void IntruderIsStoppedByStayingCloseWithTheSiren()
        {
            StopIntruderMission m = Intruder();
            m.intruder.waypointsContainer = Go("Route").AddComponent<SAICWaypointsContainer>();
            m.intruder.waypointsContainer.waypoints.Add(Go("Far").transform);
            m.intruder.waypointsContainer.waypoints[0].position = new Vector3(0, 0, 5000);
            Play();
            m.StartMission();
            Assert.True(gui.sirenBtn.activeSelf && car.sirenGO.activeSelf && m.objctivesGUI.activeSelf);
            Assert.Same(car.policeHornClip[0], car.audioSource.clip);
            UnityHost.Frames(60);
            Assert.Equal("14.00", m.timerText.text);
            Assert.False(m.progressBar.activeSelf);

            // The intruder drove on; the player's car stays across its way, and physics sends OnCollisionStay each step.
            Vector3 at = m.intruder.transform.position;
            Assert.True(at.z > 101);
            car.transform.position = at + Vector3.forward * 4;
            // Each iteration sends one OnCollisionStay from the car's collider and then advances
            // one frame, so n counts both messages and frames. After 120 the intruder is held in
            // place and the counter reads 3. After 200 more the mission ends in success, with the
            // intruder disabled and braking fully.
            Action<int> blocked = n => { for (int f = 0; f < n; f++) { Send(m.intruder.gameObject, new Collision(carCollider), "OnCollisionStay"); UnityHost.Frame(); } };
            blocked(120);
            Assert.True(m.progressBar.activeSelf && m.intruder.transform.position == at);
            Assert.Equal("3", m.progressText.text);
            blocked(200);
            Assert.True(m.finishGUI.activeSelf && m.successGUI.activeSelf);
            Assert.False(m.objctivesGUI.activeSelf || m.failureGUI.activeSelf);
            Assert.Equal("14.0 seconds", m.finalTimeText.text);
            Assert.True(!m.intruder.enabled && m.intruder.controller.brakeInput == 1);

            // Moving the intruder away first shows that deactivating the mission puts it back at
            // its start z of 100 and enables its controller again.
            m.intruder.transform.position = new Vector3(40, 0, 40);
            m.SetMissionActive(false);
            Assert.True(m.intruder.enabled && m.intruder.transform.position.z == 100);
            NoExceptions();
        }

        /// <summary>
        /// Here the intruder has no route and stands at z=100, while the car waits 20 units behind
        /// it at z=80. The counter runs down without any collision messages. After the car is moved
        /// away for one frame, the counter shows 5 two frames later instead of continuing down from
        /// 3.
        /// </summary>
        [Fact]
        public void IntruderEscapesWhileMovingOrWhenTheCaptureBreaks()
        {
            StopIntruderMission m = Intruder();
            Play();
            m.StartMission();
            car.transform.position = new Vector3(0, 0, 80);
            UnityHost.Frames(120);
            Assert.Equal("3", m.progressText.text);
            car.transform.position = Vector3.zero;
            UnityHost.Frames(1);
            car.transform.position = new Vector3(0, 0, 80);
            UnityHost.Frames(2);
            Assert.Equal("5", m.progressText.text);

            // Once the intruder has a route and drives, the counter disappears within 5 frames.
            // Later the timer turns red, pausing hides the timer text, and when time runs out the
            // failure GUI shows and the intruder brakes fully.
            SAICWaypointsContainer route = Go("Route").AddComponent<SAICWaypointsContainer>();
            route.waypoints.Add(Go("Far").transform);
            route.waypoints[0].position = new Vector3(0, 0, 5000);
            m.intruder.waypointsContainer = route;
            UnityHost.Frames(5);
            Assert.False(m.progressBar.activeSelf);
            UnityHost.Frames(300);
            Assert.Equal(Color.red, m.timerText.color);
            m.SetMissionPaused(true);
            Assert.False(m.timerText.enabled);
            UnityHost.Frames(600);
            Assert.True(m.failureGUI.activeSelf && !m.successGUI.activeSelf);
            Assert.Equal(1f, m.intruder.controller.brakeInput);
            NoExceptions();
        }

        TupleMissionController Cortege()
        {
            // Two escort cars stand at x=5, at z=0 and z=10, each with an AI controller and a
            // bumper CollisionDetector; the end trigger sits 1340 units ahead. The zone is a
            // ColliderGroup with a MeshRenderer and one child detector, Area, which Zone returns.
            // outOfCortageMaxTime 3 sets the countdown that the failing test reads as 2 s.
            BuildMain();
            GameObject missions = Go("Missions");
            missions.AddComponent<CoroutineHost>();
            TupleMissionController t = Add<TupleMissionController>(Go("Cortege", missions.transform));
            t.gameController = main;
            t.resetMissionTime = 2;
            t.outOfCortageMaxTime = 3;
            t.endTrigger.AddComponent<CollisionDetector>();
            t.endTrigger.transform.position = new Vector3(0, 0, 1340);
            t.colliderGroup = Go("Zone", t.transform).AddComponent<ColliderGroup>();
            t.colliderGroup.gameObject.AddComponent<MeshRenderer>();
            Go("Area", t.colliderGroup.transform).AddComponent<CollisionDetector>();
            t.cars = new CarBehaviour[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject c = Go("Escort" + i);
                c.transform.position = new Vector3(5, 0, 10 * i);
                c.AddComponent<EVPSmartAICarController>();
                Go("Bumper", c.transform).AddComponent<CollisionDetector>();
                t.cars[i] = Add<CarBehaviour>(c);
            }
            Trigger(t.startTrigger, t.OnMissionStart);
            return t;
        }

        GameObject Zone(TupleMissionController t)
        {
            // The zone's first child is the Area object, so trigger messages meant for the zone go
            // to its detector.
            return t.colliderGroup.transform.GetChild(0).gameObject;
        }

        /// <summary>
        /// Before the start, the escorts' AI is off and the first car's EmergencyActive is set;
        /// starting turns the AI on and clears it. Inside the zone, the 1340 m to the end trigger
        /// reads as 1.3 km. Reaching the end succeeds, stores gasoline 100 and brakes the AI, and
        /// the reset puts the moved escort back at its built place (5, 0, 10).
        /// </summary>
        [Fact]
        public void CortegeIsEscortedToItsEndAndResets()
        {
            TupleMissionController t = Cortege();
            EVPSmartAICarController ai = t.cars[0].GetComponent<EVPSmartAICarController>();
            Play();
            Assert.False(t.missionUI.activeSelf || t.endTrigger.activeSelf || t.colliderGroup.gameObject.activeSelf || ai.enabled);
            Assert.True(t.cars[0].EmergencyActive);

            Send(t.startTrigger, carCollider);
            Assert.True(t.missionUI.activeSelf && t.colliderGroup.gameObject.activeSelf && ai.enabled);
            Assert.False(t.startTrigger.activeSelf || t.cars[0].EmergencyActive);
            Send(Zone(t), carCollider);
            UnityHost.Frames(2);
            Assert.True(t.distanceGUI.activeSelf && t.endTrigger.activeSelf);
            Assert.False(t.targetIndicator.activeSelf);
            Assert.Equal("1.3 km", t.distanceText.text);

            Send(t.endTrigger, carCollider);
            UnityHost.Frames(2);
            Assert.True(t.successUI.activeSelf && t.startTrigger.activeSelf);
            Assert.False(t.missionUI.activeSelf || t.failUI.activeSelf || t.colliderGroup.gameObject.activeSelf || ai.enabled);
            Assert.Equal(100f, PlayerPrefs.GetFloat("gasoline"));
            Assert.Equal(1f, ai.controller.brakeInput);

            t.cars[1].transform.position = new Vector3(50, 0, 50);
            t.OnMakeMissionInactive();
            UnityHost.Frames(125);
            Assert.True(t.gameObject.activeSelf && t.cars[0].EmergencyActive);
            Assert.False(t.successUI.activeSelf || t.endTrigger.activeSelf);
            Assert.Equal(new Vector3(5, 0, 10), t.cars[1].transform.position);
            NoExceptions();
        }

        /// <summary>
        /// With the end trigger at 432.7 the distance reads 432 m, so metres below a kilometre are
        /// cut down rather than rounded. A bumper hit before the start does nothing; during the
        /// mission it fails with failedByCrashText and brakes the player's car.
        /// </summary>
        [Fact]
        public void CortegeFailsWhenLeftTooLongOrHit()
        {
            TupleMissionController t = Cortege();
            t.endTrigger.transform.position = new Vector3(0, 0, 432.7f);
            // Passing true includes inactive children, which is needed because the bumper is
            // looked up before Play activates the scene.
            GameObject bumper = t.cars[1].GetComponentInChildren<CollisionDetector>(true).gameObject;
            Collision truck = new Collision(Body(Go("Truck"), "Untagged"));
            Play();
            Send(bumper, truck, "OnCollisionEnter");
            Assert.False(t.failUI.activeSelf);

            t.OnMissionStart();
            Send(Zone(t), carCollider);
            UnityHost.Frames(2);
            Assert.Equal("432 m", t.distanceText.text);
            Input.SetAxis("Vertical", 1);
            UnityHost.Frames(30);
            Send(t.endTrigger, carCollider);
            UnityHost.Frames(2);
            Assert.False(t.successUI.activeSelf);
            Input.SetAxis("Vertical", 0);

            // Leaving the zone hides the distance and the end trigger, and shows the target
            // indicator and the zone's renderer. With outOfCortageMaxTime 3 the countdown reads 2
            // s after 2 frames, and after 200 more the mission fails with failedByTimeText.
            Send(Zone(t), carCollider, "OnTriggerExit");
            UnityHost.Frames(2);
            Assert.True(t.targetIndicator.activeSelf && t.targetIndicatorGUI.activeSelf && t.colliderGroup.GetComponent<Renderer>().enabled);
            Assert.False(t.distanceGUI.activeSelf || t.endTrigger.activeSelf);
            Assert.Equal("2 s", t.outOfCortageText.text);
            UnityHost.Frames(200);
            Assert.True(t.failUI.activeSelf);
            Assert.Equal(t.failedByTimeText, t.failReasonText.text);

            // Hiding the fail UI by hand before restarting lets the next assertion show that the
            // crash brought it back.
            t.failUI.SetActive(false);
            t.OnMissionStart();
            Send(bumper, truck, "OnCollisionEnter");
            Assert.True(t.failUI.activeSelf && t.startTrigger.activeSelf);
            Assert.Equal(t.failedByCrashText, t.failReasonText.text);
            Assert.Equal(1f, car.GetComponent<VehicleController>().brakeInput);
            NoExceptions();
        }

        HomelessGuyController Homeless(out FPSController fps, out Collider body)
        {
            // The FPS controller sits on an Off object. Its body is the Player-tagged collider
            // that enters the guy's trigger, and it gets one weapon so PickupWeapon(0) has
            // something to pick. resetTime 1 shows up as a reset within 65 frames of a hit.
            BuildMain();
            fps = Off("FPS").AddComponent<FPSController>();
            fps.FPSmain = Go("Body", fps.transform);
            body = Body(fps.FPSmain);
            fps.weapons = new[] { Go("Bat", fps.transform) };
            main.fpsPlayer = fps;
            HomelessGuyController h = Add<HomelessGuyController>(Go("Homeless"));
            h.gameController = main;
            h.guiController = gui;
            h.helpImage = Picture("help");
            h.resetTime = 1;
            Trigger(h.gameObject, h.OnPlayerEnter, h.OnPlayerExit);
            Note(h.onMissionReset, "reset");
            Note(h.onHit, "hit");
            Note(h.onGiveMoney, "give");
            Note(h.onGetMoney, "get");
            return h;
        }

        [Fact]
        public void HomelessGuyIsHitWithAWeaponAndHelpedOrRobbed()
        {
            FPSController fps;
            Collider body;
            HomelessGuyController h = Homeless(out fps, out body);
            Play();
            // On foot and unarmed, entering shows only the help panel with the guy's sprite, and
            // no hit button.
            main.SetPlayerInCar(false);
            Send(h.gameObject, body);
            Assert.False(h.hitButton.activeSelf);
            Assert.True(gui.helpPanel.activeSelf);
            Assert.Same(h.helpImage, gui.helpImage.sprite);
            Send(h.gameObject, body, "OnTriggerExit");

            // The weapon zone and PickupWeapon(0) arm the player. After that the hit button
            // appears, and a hit logs hit.
            main.OnPlayerEnterWeaponZone();
            car.GetComponent<PickupHolder>().PickupWeapon(0);
            Send(h.gameObject, body);
            Assert.True(h.hitButton.activeSelf);
            fps.OnBtnHit();
            Assert.False(h.hitButton.activeSelf);
            Assert.Equal(new[] { "reset", "hit" }, log);
            UnityHost.Frames(65);
            Assert.Equal(new[] { "reset", "hit", "reset" }, log);

            // Logged collects what the two handlers write out, which must contain both tracking
            // names; give and get are logged in call order.
            string tracked = Logged(() => { h.OnGiveMoney(); h.OnGetMoney(); });
            Assert.Contains("HOMELESS_GUY_HELP", tracked);
            Assert.Contains("HOMELESS_GUY_GANGED", tracked);
            Assert.Equal(new[] { "reset", "hit", "reset", "give", "get" }, log);

            // Once the player has left the trigger, pressing hit raises no event, so the log keeps
            // its five entries.
            Send(h.gameObject, body, "OnTriggerExit");
            fps.OnBtnHit();
            Assert.Equal(5, log.Count);
            NoExceptions();
        }
    }
}
