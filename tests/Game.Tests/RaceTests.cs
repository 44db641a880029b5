using System;
using System.IO;
using System.Reflection;
using EVP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Fixtures shared by the race tests: car prefabs in Resources "Cars", race UI, a route.
    public abstract class RaceFixture : HostTest
    {
        protected StringWriter log = new StringWriter();

        protected RaceFixture()
        {
            Console.SetOut(log);
            PlayerPrefs.SetInt("money", 1000);
        }

        protected static GameObject Go(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent)
                go.transform.SetParent(parent, false);
            return go;
        }

        // Fills null fields as a scene would hold them: UnityEvents and serializable classes made, UI texts,
        // images, buttons and plain GameObjects given as children.
        protected static T Fill<T>(T o, Transform parent = null)
        {
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || t == typeof(string) || t.IsArray)
                    continue;
                if (t == typeof(GameObject))
                    f.SetValue(o, Go(f.Name, parent));
                else if (typeof(Component).IsAssignableFrom(t) && t.Namespace == "UnityEngine.UI")
                    f.SetValue(o, Go(f.Name, parent).AddComponent(t));
                else if (typeof(UnityEventBase).IsAssignableFrom(t) || t.IsSerializable && t.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(t))
                    f.SetValue(o, Fill(Activator.CreateInstance(t), parent));
            }
            return o;
        }

        protected static Material Mat()
        {
            return new Material(Shader.Find("Standard"));
        }

        protected static GameObject Car(string name, int id, bool tuned = true)
        {
            GameObject car = new GameObject(name);
            car.SetActive(false);
            car.AddComponent<Rigidbody>();
            car.AddComponent<VehicleController>();
            car.AddComponent<VehicleStandardInput>();
            car.AddComponent<VehicleDamage>();
            car.AddComponent<EVPSmartAICarController>().enabled = false;
            car.AddComponent<CarDataHolder>().ID = id;
            car.AddComponent<Gasoline>();
            car.AddComponent<InteractiveHolder>();
            car.AddComponent<PhotonView>();
            car.AddComponent<NetworkCar>();
            car.AddComponent<MultiplayerSpawnController>();
            CarBehaviour behaviour = Fill(car.AddComponent<CarBehaviour>(), car.transform);
            GameObject music = Go("Music", car.transform);
            music.AddComponent<AudioSource>();
            behaviour.musicPlayer = Fill(music.AddComponent<MusicPlayer>());
            car.AddComponent<CarPainter>().renderers = new Renderer[] { Go("Body", car.transform).AddComponent<MeshRenderer>() };
            car.AddComponent<AvailableColors>().colors = new[] { new AvailableColors.ColorState { material = Mat(), color = Color.green }, new AvailableColors.ColorState { material = Mat(), color = Color.yellow } };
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

        protected static RaceInfoHolder Holder(Transform parent, PlayerMoney money)
        {
            GameObject go = Go("RacePoint", parent);
            RaceInfoHolder holder = Fill(go.AddComponent<RaceInfoHolder>(), go.transform);
            holder.paymentButton = Fill(holder.startButton.AddComponent<PaymentButton>());
            holder.paymentButton.money = money;
            holder.paymentButton.success.AddListener(holder.OnStartButtonClick);
            return holder;
        }

        // The world's host: GameController3 holds the player's car (its own Start belongs to the world job).
        protected static GameController3 World(GameObject playerCar)
        {
            GameObject main = Go("Main");
            main.SetActive(false);
            GameController3 gc = main.AddComponent<GameController3>();
            gc.cameraController = Go("Camera").AddComponent<VehicleCameraController>();
            gc.navigator = Go("Navigator", main.transform).AddComponent<NavigationTransform>();
            gc.mapController = Go("Map", main.transform).AddComponent<GPSNavigator>();
            gc.interactiveCars = new[] { playerCar };
            gc.SetPlayerCar(playerCar);
            return gc;
        }

        protected static Transform Sun(Transform parent)
        {
            Transform sun = Go("Sun", parent).transform;
            sun.gameObject.AddComponent<DayTimeCycle>().enabled = false;
            return sun;
        }

        protected static void Seconds(float s)
        {
            UnityHost.Frames(Mathf.CeilToInt(s * 60));
        }

        // The player drives the route: the car is at each waypoint in turn.
        protected static void Drive(Transform car, SAICWaypointsContainer route)
        {
            foreach (Transform wp in route.waypoints)
            {
                car.position = wp.position;
                UnityHost.Frames(20);
            }
        }

        protected static int Money { get { return PlayerPrefs.GetInt("money"); } }
    }

    public class RaceTests : RaceFixture
    {
        GameObject playerCar;
        RaceController race;

        void BuildRace()
        {
            Car("Car0", 0);
            Car("Car1", 1);
            playerCar = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Cars/Car0"));
            GameController3 gc = World(playerCar);
            GameObject level = Go("Level");
            level.SetActive(false);
            level.AddComponent<CoroutineHost>();
            PlayerMoney money = Go("Money", level.transform).AddComponent<PlayerMoney>();
            GameObject go = Go("Race", level.transform);
            race = Fill(go.AddComponent<RaceController>(), go.transform);
            race.info.raceName = "Downtown";
            race.gameController = gc;
            race.money = money;
            race.sunTransform = Sun(level.transform);
            race.spawnPoints = Points("Spawns", level.transform, new Vector3(0, 0, 0), new Vector3(4, 0, 0));
            race.cameraController = gc.cameraController;
            race.finishCamera = Go("FinishCamera", level.transform).AddComponent<MouseOrbitImproved>();
            race.finishCamera.enabled = false;
            race.waypoints = Route(level.transform);
            race.holder = Holder(level.transform, money);
            race.raceUI = RaceUi(level.transform, 2);
            race.preloaderSeconds = 0.5f;
            race.countDownSeconds = 2;
            race.resetSeconds = 5;
            level.SetActive(true);
            UnityHost.Frame();
        }

        [Fact]
        public void RaceAgainstTheAiPaysTheWinAndLocksTheRace()
        {
            BuildRace();
            race.OnCarEnter();
            RaceInfoHolder holder = race.holder;
            Assert.Equal(new[] { "Downtown", "500", "1", "250" }, new[] { holder.raceNameText.text, holder.costText.text, holder.lapsText.text, holder.rateCostText.text });
            Assert.True(holder.startButton.activeSelf && !holder.lockedObject.activeSelf);

            holder.paymentButton.OnClick();
            VehicleStandardInput input = playerCar.GetComponent<VehicleStandardInput>();
            Assert.False(input.enabled);
            Assert.Equal(750, Money);
            Seconds(1);
            Assert.Equal("2", race.raceUI.countDownText.text);
            Seconds(2);
            Assert.Equal("GO", race.raceUI.countDownText.text);
            Assert.True(input.enabled);
            EVPSmartAICarController[] racers = UnityEngine.Object.FindObjectsOfType<EVPSmartAICarController>();
            Assert.Equal(2, racers.Length);
            EVPSmartAICarController opponent = Array.Find(racers, r => r.gameObject != playerCar);
            Assert.True(opponent.enabled && !opponent.controlledByUser && opponent.GetComponent<VehicleStandardInput>() == null);
            Assert.False(opponent.GetComponent<CarTuningController>().saveInPrefs);
            Seconds(1);
            Assert.True(opponent.transform.position.z > 5);

            Drive(playerCar.transform, race.waypoints);
            LeaderboardPlayerHolder first = race.raceUI.leaderboardContainer.GetChild(0).GetComponent<LeaderboardPlayerHolder>();
            LeaderboardPlayerHolder second = race.raceUI.leaderboardContainer.GetChild(1).GetComponent<LeaderboardPlayerHolder>();
            Assert.Equal(PlayerInfo.Nickname, first.nameText.text);
            Assert.Contains(second.nameText.text, new[] { "Alex", "Ben", "Dominik", "John", "Anny", "Robert", "Lili", "Brian" });
            Assert.True(race.raceUI.successUI.activeSelf && !race.raceUI.failUI.activeSelf);
            Assert.Equal(1250, Money);

            race.raceUI.OnExitButtonClick();
            UnityHost.Frame();
            Assert.False(opponent);
            Assert.True(input.enabled && playerCar.GetComponent<Gasoline>().enabled);
            race.OnCarEnter();
            Assert.True(holder.lockedObject.activeSelf && !holder.startButton.activeSelf);
            Assert.Equal("00:05", holder.lockTimerText.text);
            Seconds(6);
            Assert.True(holder.startButton.activeSelf && !holder.lockedObject.activeSelf);
            NoExceptions();
        }

        GameController aiRace;

        void BuildAiRaceScene()
        {
            GameObject main = Go("GameController");
            main.SetActive(false);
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
            UnityHost.RegisterScene(1, "Menu", () => { });
            UnityHost.RegisterScene(3, "Preloader", () => Go("Loader").AddComponent<OG.SceneLoader>());
            UnityHost.RegisterScene(4, "Level1", () => { });
            UnityHost.RegisterScene(5, "AIRace", BuildAiRaceScene);
            UnityEngine.SceneManagement.SceneManager.LoadScene(5);
            UnityHost.Frames(2);

            GameObject[] cars = aiRace.carsInLevel;
            Assert.Equal(new[] { 1, 1, 0 }, Array.ConvertAll(cars, c => c.GetComponent<CarDataHolder>().ID));
            Assert.Equal(new Vector3(0, 0, -6), cars[2].transform.position);
            Assert.Null(cars[0].GetComponent<VehicleStandardInput>());
            foreach (GameObject car in cars)
            {
                Material paint = car.GetComponent<CarPainter>().renderers[0].sharedMaterial;
                Assert.Contains(paint.GetColor("_RedColor"), new[] { Color.green, Color.yellow });
                Assert.Same(aiRace.GetComponent<ReflectionManager>().reflection, paint.GetTexture("_Cube"));
                Assert.False(car.GetComponent<EVPSmartAICarController>().enabled);
            }

            aiRace.StartCountDown();
            UnityHost.Frame();
            Assert.Equal("2", aiRace.countDownText.text);
            Seconds(2);
            Assert.Equal("GO!", aiRace.countDownText.text);
            Assert.True(cars[0].GetComponent<EVPSmartAICarController>().enabled && cars[2].GetComponent<VehicleStandardInput>().enabled);
            Seconds(1);
            Assert.StartsWith("00:1.0", aiRace.raceTimerText.text);
            Assert.EndsWith(" / 3", aiRace.GetComponent<Leaderboard>().positionText.text);
            Drive(cars[2].transform, UnityEngine.Object.FindObjectOfType<SAICWaypointsContainer>());
            Assert.True(aiRace.finishedUI.activeSelf && aiRace.winUI.activeSelf && !aiRace.looseUI.activeSelf && !aiRace.gameUI.activeSelf);
            Assert.False(cars[2].GetComponent<VehicleStandardInput>().enabled);

            aiRace.Pause();
            Assert.True(Time.timeScale == 0f && AudioListener.pause && aiRace.GetComponent<GuiController3>().pausePanel.activeSelf);
            aiRace.Pause();
            Assert.True(Time.timeScale == 1f && !AudioListener.pause);

            foreach (var (press, scene) in new (Action, int)[] { (aiRace.OnRestartButtonClick, 5), (() => aiRace.OnExitButtonClick(), 4), (() => aiRace.OnGarageButtonClick(), 1) })
            {
                press();
                UnityHost.Frames(3);
                Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
                Assert.Equal(scene == 5 ? 3 : 0, UnityEngine.Object.FindObjectsOfType<CarDataHolder>().Length);
            }
            NoExceptions();
        }

        // The object tagged MAIN in a checkpoint level: records what the checkpoints send it.
        class MainRecorder : MonoBehaviour
        {
            public string got = "";
            void CheckpointTriggered(string count) { got += "cp" + count + " "; }
            void FinishLineTriggered(string count) { got += "finish" + count; }
        }

        [Fact]
        public void CheckpointsLeadThePlayerToTheFinish()
        {
            GameObject main = Go("Main");
            main.tag = "MAIN";
            MainRecorder recorder = main.AddComponent<MainRecorder>();
            CpController cp = Go("CpController").AddComponent<CpController>();
            GameObject levelButtons = Go("LevelButtons", cp.transform);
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
            cp.SetLevel(1);
            UnityHost.Frame();
            Transform[] route = cp.levels[1].GetComponentInChildren<Checkpoints>().checkpoints;
            Assert.True(cp.levels[1].activeSelf && !cp.levels[0].activeSelf && !levelButtons.activeSelf);
            Assert.True(route[0].gameObject.activeSelf && !route[1].gameObject.activeSelf);

            Collider car = Go("Car").AddComponent<BoxCollider>();
            Collider other = Go("Traffic").AddComponent<BoxCollider>();
            car.gameObject.tag = "Player";
            route[0].SendMessage("OnTriggerEnter", other);
            Assert.True(route[0].gameObject.activeSelf);
            route[0].SendMessage("OnTriggerEnter", car);
            Assert.True(!route[0].gameObject.activeSelf && route[0].GetComponent<Checkpoint>().isTriggered && route[1].gameObject.activeSelf);
            cp.SendMessage("CheckpointTriggered");
            Assert.True(route[2].gameObject.activeSelf);
            route[2].SendMessage("OnTriggerEnter", car);
            Assert.Equal("cp1 cp2 finish3", recorder.got);
            NoExceptions();
        }
    }
}
