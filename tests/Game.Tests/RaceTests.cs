/*
 * Race tests that run on UnityHost, which steps frames and registers assets and scenes.
 * RaceFixture builds car prefabs, a race point with its UI, a straight route and a player car held
 * by a GameController3, and sends Console output to log. RaceTests plays a single race against the
 * AI, the separate AI race scene with its scene changes, and a checkpoint course. Buttons and
 * triggers are pressed by calling their handlers directly. The player's car is moved by setting
 * its position at each waypoint, and checks read UI text, the money in PlayerPrefs and which
 * components are enabled.
 */
using System;
using System.IO;
using System.Reflection;
using EVP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    // Fixtures shared by the race tests: car prefabs in Resources "Cars", race UI, a route.
    public abstract class RaceFixture : HostTest
    {
        /// <summary>
        /// Receives everything written to Console during a test, because the constructor redirects
        /// output here.
        /// </summary>
        protected StringWriter log = new StringWriter();

        protected RaceFixture()
        {
            // Each test starts with 1000 money. The fee and prize amounts asserted in RaceTests
            // are counted from this value.
            Console.SetOut(log);
            PlayerPrefs.SetInt("money", 1000);
        }

        /// <summary>
        /// Parents with worldPositionStays false, so a new child sits at the parent's local origin.
        /// </summary>
        protected static GameObject Go(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent)
                go.transform.SetParent(parent, false);
            return go;
        }

        // Null fields as a scene holds them: events and serializable classes made, UI parts and GameObjects as children.
        protected static T Fill<T>(T o, Transform parent = null)
        {
            // Fields that already hold a value are skipped, and value-type fields box to a
            // non-null object, so they are skipped too. Strings and arrays stay null for the test
            // to set. For example, a Text field becomes a child GameObject named after the field
            // carrying a Text component, while a UnityEvent or plain serializable class is created
            // and filled recursively under the same parent.
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || t == typeof(string) || t.IsArray)
                    continue;
                if (t == typeof(GameObject))
                    f.SetValue(o, Go(f.Name, parent));
                else if (typeof(Component).IsAssignableFrom(t) && t.Namespace == "UnityEngine.UI")
                    f.SetValue(o, Go(f.Name, parent).AddComponent(t));
                else if (typeof(UnityEventBase).IsAssignableFrom(t) || t.IsSerializable && t.IsClass && !typeof(Object).IsAssignableFrom(t))
                    f.SetValue(o, Fill(Activator.CreateInstance(t), parent));
            }
            return o;
        }

        protected static Material Mat() => new Material(Shader.Find("Standard"));

        /// <summary>
        /// The car stays inactive while its components are added, so Awake and OnEnable run only
        /// once it is complete. It is activated after being registered as the asset
        /// Cars/&lt;name&gt;.
        /// </summary>
        protected static GameObject Car(string name, int id, bool tuned = true)
        {
            GameObject car = new GameObject(name);
            car.SetActive(false);
            foreach (Type t in new[] { typeof(Rigidbody), typeof(VehicleController), typeof(VehicleStandardInput), typeof(VehicleDamage), typeof(EVPSmartAICarController),
                typeof(CarDataHolder), typeof(Gasoline), typeof(InteractiveHolder), typeof(PhotonView), typeof(NetworkCar), typeof(MultiplayerSpawnController) })
                car.AddComponent(t);
            // AI driving starts switched off. The tests expect race code to enable it only on
            // opponents, and only at the start signal.
            car.GetComponent<EVPSmartAICarController>().enabled = false;
            car.GetComponent<CarDataHolder>().ID = id;
            CarBehaviour behaviour = Fill(car.AddComponent<CarBehaviour>(), car.transform);
            GameObject music = Go("Music", car.transform);
            music.AddComponent<AudioSource>();
            behaviour.musicPlayer = Fill(music.AddComponent<MusicPlayer>());
            car.AddComponent<CarPainter>().renderers = new Renderer[] { Go("Body", car.transform).AddComponent<MeshRenderer>() };
            car.AddComponent<AvailableColors>().colors = new[] { new AvailableColors.ColorState { material = Mat(), color = Color.green }, new AvailableColors.ColorState { material = Mat(), color = Color.yellow } };
            // Cars built with tuned false have no CarTuningController, as in the AI race scene
            // test.
            if (tuned)
            {
                CarTuningController tuning = car.AddComponent<CarTuningController>();
                tuning.toner.material = Mat();
                tuning.numberController = car.AddComponent<CarNumberController>();
                tuning.customizeColor = true;
                tuning.colors = new[] { new CarTuningController.ColorState { material = Mat(), color = Color.red }, new CarTuningController.ColorState { material = Mat(), color = Color.blue } };
            }
            UnityHost.RegisterAsset("Cars/" + name, car);
            car.SetActive(true);
            return car;
        }

        /// <summary>
        /// Adds one child "P" per position, placed in world space. Callers iterate these children
        /// in order as spawn points or waypoints.
        /// </summary>
        protected static Transform Points(string name, Transform parent, params Vector3[] positions)
        {
            Transform t = Go(name, parent).transform;
            foreach (Vector3 p in positions)
                Go("P", t).transform.position = p;
            return t;
        }

        // A straight route of four waypoints ahead of the start line: one lap passes them all.
        protected static SAICWaypointsContainer Route(Transform parent)
        {
            SAICWaypointsContainer route = Go("Route", parent).AddComponent<SAICWaypointsContainer>();
            foreach (Transform p in Points("Waypoints", route.transform, new Vector3(0, 0, 40), new Vector3(0, 0, 80), new Vector3(0, 0, 120), new Vector3(0, 0, 160)))
                route.waypoints.Add(p);
            return route;
        }

        /// <summary>
        /// Creates the leaderboard rows before filling the RaceGUI, so row i is child i of
        /// leaderboardContainer, which is how Place finds it.
        /// </summary>
        protected static RaceGUI RaceUi(Transform parent, int places)
        {
            GameObject ui = Go("RaceUI", parent);
            RaceGUI gui = ui.AddComponent<RaceGUI>();
            gui.leaderboardContainer = Go("Leaderboard", ui.transform).transform;
            for (int i = 0; i < places; i++)
            {
                GameObject place = Go("Place" + i, gui.leaderboardContainer);
                Fill(place.AddComponent<LeaderboardPlayerHolder>(), place.transform);
            }
            return Fill(gui, ui.transform);
        }

        /// <summary>
        /// Assumes 60 frames per second and rounds up, so 0.5 s is 30 frames and 1 s is 60.
        /// </summary>
        protected static void Seconds(float s) => UnityHost.Frames(Mathf.CeilToInt(s * 60));

        // The player drives the route: the car is at each waypoint in turn.
        protected static void Drive(Transform car, SAICWaypointsContainer route)
        {
            foreach (Transform wp in route.waypoints)
            {
                car.position = wp.position;
                // Each waypoint is held for 20 frames, a third of a second at the rate Seconds
                // assumes, before the car moves on.
                UnityHost.Frames(20);
            }
        }

        /// <summary>
        /// BuildRacePoint sets these fields: the instanced player car, the world controller holding
        /// it, and a counter raised on onRaceStart.
        /// </summary>
        protected GameObject playerCar;
        protected GameController3 world;
        protected int starts;

        // A level's race point (RaceController, RaceControllerMultiplayer or TimeTrialControllerMultiplayer: same fields) and the
        // world's GameController3 holding the player's car (inactive: its own Start belongs to the world job).
        protected T BuildRacePoint<T>(bool sun = true) where T : PhotonMatchmakerBehaviour
        {
            // Both prefabs are registered before Car0 is loaded, because the player car is an
            // instance of the registered Car0.
            Car("Car0", 0);
            Car("Car1", 1);
            // The multiplayer version is set while the object is inactive, so BuildBehaviour
            // already has it when activation runs its setup.
            GameObject build = Go("Build");
            build.SetActive(false);
            build.AddComponent<BuildBehaviour>().multiplayerVersion = "mp-7";
            build.SetActive(true);
            playerCar = Object.Instantiate(Resources.Load<GameObject>("Cars/Car0"));
            GameObject main = Go("Main");
            main.SetActive(false);
            world = main.AddComponent<GameController3>();
            world.cameraController = Go("Camera").AddComponent<VehicleCameraController>();
            world.navigator = Go("Navigator", main.transform).AddComponent<NavigationTransform>();
            world.mapController = Go("Map", main.transform).AddComponent<GPSNavigator>();
            world.interactiveCars = new[] { playerCar };
            world.SetPlayerCar(playerCar);
            GameObject level = Go("Level");
            level.SetActive(false);
            level.AddComponent<CoroutineHost>();
            GameObject go = Go("Race", level.transform);
            go.AddComponent<PhotonView>();
            // dynamic lets one body set the shared fields on whichever type T is. A field that T
            // lacks fails only at run time, through the runtime binder.
            dynamic race = Fill(go.AddComponent<T>(), go.transform);
            race.info.raceName = "Downtown";
            race.raceType = RoomType.RACE;
            race.gameController = world;
            race.money = Go("Money", level.transform).AddComponent<PlayerMoney>();
            // The sun is optional, and RaceWithoutASunStarts builds without one. The sun's
            // DayTimeCycle is disabled so it does not move during the race.
            if (sun)
            {
                race.sunTransform = Go("Sun", level.transform).transform;
                race.sunTransform.gameObject.AddComponent<DayTimeCycle>().enabled = false;
            }
            race.freezeSunPosition = false;
            race.spawnPoints = Points("Spawns", level.transform, new Vector3(0, 0, 0), new Vector3(4, 0, 0));
            race.cameraController = world.cameraController;
            race.finishCamera = Go("FinishCamera", level.transform).AddComponent<MouseOrbitImproved>();
            race.finishCamera.enabled = false;
            // The start button gets a PaymentButton whose success calls OnStartButtonClick, so
            // only a successful payment starts the race.
            RaceInfoHolder holder = Go("RacePoint", level.transform).AddComponent<RaceInfoHolder>();
            race.holder = Fill(holder, holder.transform);
            holder.paymentButton = Fill(holder.startButton.AddComponent<PaymentButton>());
            holder.paymentButton.money = race.money;
            holder.paymentButton.success.AddListener(new UnityAction(holder.OnStartButtonClick));
            race.raceUI = RaceUi(level.transform, 2);
            // With these settings RaceTests reads "2" one second after paying and "GO" after
            // three. A finished race locks the point for 5 s, shown as 00:05.
            race.countDownSeconds = 2;
            race.preloaderSeconds = 0.5f;
            race.resetSeconds = 5;
            race.mainEvents.onRaceStart.AddListener(new UnityAction(() => starts++));
            // Activating the level runs the race's own setup, and one frame lets Start run before
            // the race is returned.
            level.SetActive(true);
            UnityHost.Frame();
            return (T)race;
        }

        protected static int Money => PlayerPrefs.GetInt("money");

        protected static LeaderboardPlayerHolder Place(RaceGUI ui, int i) => ui.leaderboardContainer.GetChild(i).GetComponent<LeaderboardPlayerHolder>();
    }

    public class RaceTests : RaceFixture
    {
        RaceController race;

        void BuildRace()
        {
            race = BuildRacePoint<RaceController>();
            race.waypoints = Route(null);
        }

        /// <summary>
        /// Finds the AI controller on any car other than the player's, or null when no opponent was
        /// spawned.
        /// </summary>
        EVPSmartAICarController Opponent() => Array.Find(Object.FindObjectsOfType<EVPSmartAICarController>(), r => r.gameObject != playerCar);

        [Fact]
        public void RaceAgainstTheAiPaysTheWinAndLocksTheRace()
        {
            BuildRace();
            // Entering fills the holder. Paying then takes 250 from 1000 to leave 750, and winning
            // adds 500 for 1250.
            race.OnCarEnter();
            RaceInfoHolder holder = race.holder;
            Assert.Equal(new[] { "Downtown", "500", "1", "250" }, new[] { holder.raceNameText.text, holder.costText.text, holder.lapsText.text, holder.rateCostText.text });
            Assert.True(holder.startButton.activeSelf && !holder.lockedObject.activeSelf);

            // Paying locks the player's input for the countdown, and it comes back on at GO.
            holder.paymentButton.OnClick();
            VehicleStandardInput input = playerCar.GetComponent<VehicleStandardInput>();
            Assert.False(input.enabled);
            Assert.Equal(750, Money);
            Seconds(1);
            Assert.Equal("2", race.raceUI.countDownText.text);
            Seconds(2);
            Assert.Equal("GO", race.raceUI.countDownText.text);
            Assert.True(input.enabled);
            float atStart = playerCar.GetComponent<EVPSmartAICarController>().totalDistancePassed;
            Assert.Equal(2, Object.FindObjectsOfType<EVPSmartAICarController>().Length);
            EVPSmartAICarController opponent = Opponent();
            // The spawned rival is driven by the AI alone: it has no standard input, and its
            // tuning is not saved to prefs.
            Assert.True(opponent.enabled && !opponent.controlledByUser && opponent.GetComponent<VehicleStandardInput>() == null);
            Assert.False(opponent.GetComponent<CarTuningController>().saveInPrefs);

            // Passing all four waypoints finishes the single lap. The player is expected in first
            // place, and the rival's name comes from a fixed list.
            Drive(playerCar.transform, race.waypoints);
            Assert.Equal(PlayerInfo.Nickname, Place(race.raceUI, 0).nameText.text);
            Assert.Contains(Place(race.raceUI, 1).nameText.text, new[] { "Alex", "Ben", "Dominik", "John", "Anny", "Robert", "Lili", "Brian" });
            Assert.True(race.raceUI.successUI.activeSelf && !race.raceUI.failUI.activeSelf);
            Assert.Equal(1250, Money);

            race.raceUI.OnExitButtonClick();
            // Destroy takes effect at the end of the frame, so one frame passes before the
            // destroyed opponent tests false through Unity's object bool.
            UnityHost.Frame();
            Assert.False(opponent);
            Assert.True(input.enabled && playerCar.GetComponent<Gasoline>().enabled);
            // Re-entering right after a race shows the lock with five seconds left, and six
            // seconds later the start button is back.
            race.OnCarEnter();
            Assert.True(holder.lockedObject.activeSelf && !holder.startButton.activeSelf);
            Assert.Equal("00:05", holder.lockTimerText.text);
            Seconds(6);
            Assert.True(holder.startButton.activeSelf && !holder.lockedObject.activeSelf);
            // The next race counts the player's distance afresh.
            holder.paymentButton.OnClick();
            Seconds(3);
            Assert.Equal(atStart, playerCar.GetComponent<EVPSmartAICarController>().totalDistancePassed);
            NoExceptions();
        }

        [Fact]
        public void RaceNeedsTheFeeUnlessFree()
        {
            BuildRace();
            // With 100 money the 250 payment fails, so input stays on and only the player's AI
            // controller exists. Marking the race free lets it start without charging, which
            // leaves 100.
            PlayerPrefs.SetInt("money", 100);
            race.OnCarEnter();
            race.holder.paymentButton.OnClick();
            Assert.True(playerCar.GetComponent<VehicleStandardInput>().enabled);
            Assert.Single(Object.FindObjectsOfType<EVPSmartAICarController>());
            race.info.free = true;
            race.OnCarEnter();
            race.holder.paymentButton.OnClick();
            Assert.False(playerCar.GetComponent<VehicleStandardInput>().enabled);
            Assert.Equal(100, Money);
            NoExceptions();
        }

        [Fact]
        public void RaceWithoutASunStarts()
        {
            race = BuildRacePoint<RaceController>(false);
            race.waypoints = Route(null);
            race.OnCarEnter();
            race.holder.paymentButton.OnClick();
            Seconds(3);
            Assert.True(Opponent().enabled);
            NoExceptions();
        }

        GameController aiRace;

        /// <summary>
        /// Registered as the builder for scene index 5. GameController is configured while
        /// inactive, so activation sets up the race with every field in place. selfScene matches
        /// that index, and the restart press is expected to reload it.
        /// </summary>
        void BuildAiRaceScene()
        {
            GameObject main = Go("GameController");
            main.SetActive(false);
            // The route is left unparented, and the test finds it later with FindObjectOfType.
            Route(null);
            GameController gc = Fill(main.AddComponent<GameController>(), main.transform);
            main.AddComponent<Leaderboard>().positionText = Go("Position", main.transform).AddComponent<Text>();
            main.AddComponent<ReflectionManager>().reflection = new Texture2D(1, 1);
            main.AddComponent<GuiController3>().pausePanel = Go("PausePanel", main.transform);
            gc.spawnPointContainer = Points("Spawns", main.transform, new Vector3(-4, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 0, -6));
            gc.cameraController = Go("Camera").AddComponent<VehicleCameraController>();
            gc.randomType = RaceController.AIRandomType.EXCLUDE_PLAYER_CAR;
            gc.countDownSeconds = 2;
            gc.selfScene = (OG.OGScene)5;
            main.SetActive(true);
            aiRace = gc;
        }

        [Fact]
        public void AiRaceSceneCountsDownRacesAndShowsTheWin()
        {
            Car("Car0", 0, false);
            Car("Car1", 1, false);
            // Scenes 1, 4 and 5 are the expected exit targets. Scene 3 builds a SceneLoader when
            // loaded.
            UnityHost.RegisterScene(1, "Menu", () => { });
            UnityHost.RegisterScene(3, "Preloader", () => Go("Loader").AddComponent<OG.SceneLoader>());
            UnityHost.RegisterScene(4, "Level1", () => { });
            UnityHost.RegisterScene(5, "AIRace", BuildAiRaceScene);
            SceneManager.LoadScene(5);
            // Two frames let the load finish and the scene's GameController run its setup.
            UnityHost.Frames(2);

            GameObject[] cars = aiRace.carsInLevel;
            // Three spawn points give three cars. The two rivals are Car1 because
            // EXCLUDE_PLAYER_CAR leaves out the player's Car0, which comes last, at the third
            // spawn point.
            Assert.Equal(new[] { 1, 1, 0 }, Array.ConvertAll(cars, c => c.GetComponent<CarDataHolder>().ID));
            Assert.Equal(new Vector3(0, 0, -6), cars[2].transform.position);
            Assert.Null(cars[0].GetComponent<VehicleStandardInput>());
            // Each car is painted with one of its AvailableColors and given the ReflectionManager
            // texture as _Cube. AI driving stays off until the countdown ends.
            foreach (GameObject car in cars)
            {
                Material paint = car.GetComponent<CarPainter>().renderers[0].sharedMaterial;
                Assert.Contains(paint.GetColor("_RedColor"), new[] { Color.green, Color.yellow });
                Assert.Same(aiRace.GetComponent<ReflectionManager>().reflection, paint.GetTexture("_Cube"));
                Assert.False(car.GetComponent<EVPSmartAICarController>().enabled);
            }

            // After a frame the countdown shows "2", and two seconds later it shows "GO!",
            // enabling both AI and player input.
            aiRace.StartCountDown();
            UnityHost.Frame();
            Assert.Equal("2", aiRace.countDownText.text);
            Seconds(2);
            Assert.Equal("GO!", aiRace.countDownText.text);
            Assert.True(cars[0].GetComponent<EVPSmartAICarController>().enabled && cars[2].GetComponent<VehicleStandardInput>().enabled);
            Seconds(1);
            Assert.StartsWith("00:1.0", aiRace.raceTimerText.text);
            Assert.EndsWith(" / 3", aiRace.GetComponent<Leaderboard>().positionText.text);
            // Driving the player through the route finishes the race with the win screen and takes
            // input away.
            Drive(cars[2].transform, Object.FindObjectOfType<SAICWaypointsContainer>());
            Assert.True(aiRace.finishedUI.activeSelf && aiRace.winUI.activeSelf && !aiRace.looseUI.activeSelf && !aiRace.gameUI.activeSelf);
            Assert.False(cars[2].GetComponent<VehicleStandardInput>().enabled);

            // Pause toggles: the first call stops time and audio and shows the panel, and the
            // second restores both.
            aiRace.Pause();
            Assert.True(Time.timeScale == 0f && AudioListener.pause && aiRace.GetComponent<GuiController3>().pausePanel.activeSelf);
            aiRace.Pause();
            Assert.True(Time.timeScale == 1f && !AudioListener.pause);

            // The restart entry binds to the current controller when the array is built. The other
            // two are lambdas that read aiRace when called, and BuildAiRaceScene has reassigned it
            // to the reloaded scene's controller by then. Each press starts from pause while a
            // controller still exists, and it must leave time and audio running.
            foreach (var (press, scene) in new (Action, int)[] { (aiRace.OnRestartButtonClick, 5), (() => aiRace.OnExitButtonClick(), 4), (() => aiRace.OnGarageButtonClick(), 1) })
            {
                if (aiRace) aiRace.Pause();
                press();
                UnityHost.Frames(3);
                Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
                Assert.True(Time.timeScale == 1f && !AudioListener.pause);
                // Only the reloaded race scene holds cars, three of them, and the menu and level
                // scenes hold none.
                Assert.Equal(scene == 5 ? 3 : 0, Object.FindObjectsOfType<CarDataHolder>().Length);
            }
            NoExceptions();
        }

        // The object tagged MAIN in a checkpoint level: records what the checkpoints send it.
        class MainRecorder : MonoBehaviour
        {
            public string got = "";
            /// <summary>
            /// SendMessage finds these handlers by name, so they must match the message names the
            /// checkpoint code sends.
            /// </summary>
            void CheckpointTriggered(string count) { got += "cp" + count + " "; }
            void FinishLineTriggered(string count) { got += "finish" + count; }
        }

        [Fact]
        public void CheckpointsLeadThePlayerToTheFinish()
        {
            GameObject main = Go("Main");
            // The checkpoint code reports to an object tagged MAIN, which here is the recorder.
            main.tag = "MAIN";
            MainRecorder recorder = main.AddComponent<MainRecorder>();
            CpController cp = Go("CpController").AddComponent<CpController>();
            GameObject levelButtons = Go("LevelButtons", cp.transform);
            // Each of the two levels holds three inactive trigger checkpoints.
            cp.levels = new GameObject[2];
            for (int l = 0; l < 2; l++)
            {
                cp.levels[l] = Go("Level" + l);
                Checkpoints points = Go("Checkpoints", cp.levels[l].transform).AddComponent<Checkpoints>();
                points.checkpoints = new Transform[3];
                for (int i = 0; i < 3; i++)
                {
                    points.checkpoints[i] = Go("Checkpoint" + i, points.transform).transform;
                    points.checkpoints[i].gameObject.AddComponent<BoxCollider>().isTrigger = true;
                    points.checkpoints[i].gameObject.AddComponent<Checkpoint>();
                    points.checkpoints[i].gameObject.SetActive(false);
                }
                cp.levels[l].SetActive(false);
            }
            // SetLevel(1) should show only level 1, hide the level buttons and activate just the
            // first checkpoint.
            cp.SetLevel(1);
            UnityHost.Frame();
            Transform[] route = cp.levels[1].GetComponentInChildren<Checkpoints>().checkpoints;
            Assert.True(cp.levels[1].activeSelf && !cp.levels[0].activeSelf && !levelButtons.activeSelf);
            Assert.True(route[0].gameObject.activeSelf && !route[1].gameObject.activeSelf);

            Collider car = Go("Car").AddComponent<BoxCollider>();
            Collider other = Go("Traffic").AddComponent<BoxCollider>();
            car.gameObject.tag = "Player";
            // OnTriggerEnter is sent directly instead of through physics. A collider not tagged
            // Player must be ignored.
            route[0].SendMessage("OnTriggerEnter", other);
            Assert.True(route[0].gameObject.activeSelf);
            route[0].SendMessage("OnTriggerEnter", car);
            Assert.True(!route[0].gameObject.activeSelf && route[0].GetComponent<Checkpoint>().isTriggered && route[1].gameObject.activeSelf);
            // CheckpointTriggered is sent to the controller without the second checkpoint being
            // entered, and the third checkpoint then becomes active. The final string shows main
            // was told of checkpoints 1 and 2 and of the finish with 3.
            cp.SendMessage("CheckpointTriggered");
            Assert.True(route[2].gameObject.activeSelf);
            route[2].SendMessage("OnTriggerEnter", car);
            Assert.Equal("cp1 cp2 finish3", recorder.got);
            NoExceptions();
        }
    }
}
