/*
 * Runs one race scene. On Start it collects the spawn points and spawns one car per point, with
 * the player at the last point and AI cars at the rest. It paints the cars and hands them to the
 * leaderboard, with AI and player input switched off. StartCountDown, called from outside, chains
 * one-second coroutines and then enables every car's smart controller and the player's input and
 * zeroes the race timer. Update shows speed and time, and ends the race once the player car's lap
 * counter reaches laps, choosing the win or lose panel from the leaderboard position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EVP;
using System.Collections.Generic;
using OG;
using OGResources = OG.OGResources;
using AIRandomType = RaceController.AIRandomType;
using GameState = RaceController.GameState;

public class GameController : MonoBehaviour
{
	[Space]
	public bool enableLights;
	[Range(0f, 1f)]
	public float accelerationMod = 1f;
	[Range(0f, 1f)]
	public float brakeMod = 1f;
    public LightType mapLightType;
    [Space]
    public OGScene parentScene = OGScene.LEVEL_1;
    public OGScene selfScene = OGScene.MENU;
    [Space]
    public Transform spawnPointContainer;
    public VehicleCameraController cameraController;
    [Space]
    public Text speedText;

    [Header("AI")]
    public AIRandomType randomType;

    [Header("Game")]
    public GameObject finishPlane;

    [Space]
    public int countDownSeconds = 5;
    public int laps = 1;
    public string goText = "GO!";

    [Header("UI")]
    public Text countDownText;
    [Space]
    public Text raceTimerText;
    [Space]
    public GameObject commonUI;
    public GameObject gameUI;
    public GameObject finishedUI;

    [Space]
    public GameObject winUI;
	public GameObject looseUI;

    private bool isPaused;

	private void Start ()
    {
        // Time.timeScale is global, so a 0 left by Pause would otherwise carry into this scene;
        // OnRestartButtonClick relies on this reset.
        Time.timeScale = 1;
        // Spawn points are the container's direct children in hierarchy order, and their count
        // fixes how many cars race.
        spawnPoints = new Transform[spawnPointContainer.childCount];
        for (int i = 0; i < spawnPointContainer.childCount; i++)
        {
            spawnPoints[i] = spawnPointContainer.GetChild(i);
        }

        leaderboard = GetComponent<Leaderboard>();

        guiController = GetComponent<GuiController3>();

        allCars = OGResources.Cars.GetAll();

        InitScene();
	}

    protected Leaderboard leaderboard;
    Leaderboard.PositionHolder playerPosition;

    private GuiController3 guiController;

    // The array of spawn points.
    protected Transform[] spawnPoints = new Transform[]{};

    // All available cars
    protected GameObject[] allCars;

    // Cars spawned in the level
    [HideInInspector]
    public GameObject[] carsInLevel = new GameObject[]{};

    // Array index representation of the specified start position
    protected int startPosition;

    // Countdown
    protected int countDownTimer;

    // Timer
    private float raceTimer;

    // We keep this variable for when we want to reference our player vehicleController
    protected GameObject playerCar;

    // A handler to the VehicleController attached to the cache user controlled vehicleController
    protected VehicleController vehicleController;

    // A handler to the SmartAIController attached to the cache user controlled vehicleController
    protected EVPSmartAICarController smartAIController;

    // A handler on the InputController attached to the cache user controlled vehicleController
    protected MonoBehaviour mobileInput;

    GameState gameState;

    private void InitScene()
    {
        // One slot per spawn point; CreateCars fills every slot, player included.
        carsInLevel = new GameObject[spawnPoints.Length];

        // Must run before CreateCars, which compares each index against startPosition.
        ReadPlayerConfig();

        // Create cars
        CreateCars();
        
        leaderboard.SetCars(carsInLevel);


        commonUI.SetActive(true);
        gameUI.SetActive(true);
        finishedUI.SetActive(false);

        // Create count down timer
        countDownText.enabled = false;
        countDownTimer = countDownSeconds;

        // playerCar is only set by CreateCars, so this needs at least one spawn point.
        playerPosition = playerCar.GetComponent<Leaderboard.PositionHolder>();

        // SpawnPlayer enabled the input and the smart controller, and this step switches them off
        // again. Every car stays still until StartRace re-enables them.
        mobileInput.enabled = false;

        ReflectionManager refManager = GetComponent<ReflectionManager>();
        foreach (var car in carsInLevel)
        {
            car.GetComponent<EVPSmartAICarController>().enabled = false;
            refManager.ApplyReflection(car);
        }
    }

    private void ReadPlayerConfig()
    {
        // The player always starts at the last spawn point; with 6 points that is index 5.
        startPosition = spawnPoints.Length - 1;
    }

    // Loop through the available cars and dynamically create the player and non-player vehicles
    private void CreateCars()
    {
        for(int i = 0; i < spawnPoints.Length; i++)
        {
            if(i != startPosition)
            {
                GameObject car = SpawnAI(spawnPoints[i]);
                AvailableColors carColors = car.GetComponent<AvailableColors>();
                // The integer Random.Range excludes the upper bound, so the index lies in 0 to
                // Length - 1.
                int index = UnityEngine.Random.Range(0, carColors.colors.Length);
                print(index);
                AvailableColors.ColorState color = carColors.colors[index];
                PaintCar(car, color);
                carsInLevel[i] = car;
            }
            else
            {
                playerCar = SpawnPlayer(spawnPoints[i]);
                AvailableColors colors = playerCar.GetComponent<AvailableColors>();

                int colorIndex = PlayerInfo.CurrentCarColorIndex;
                // A stored color index that is out of range or not available is reset to 0 for the
                // current car; the index is then read again below.
                if (colorIndex < 0 || colorIndex >= colors.colors.Length || !colors.colors[colorIndex].IsAvailable())
                {
                    PlayerInfo.SetCarColorIndex(PlayerInfo.CurrentCarID, 0);
                }

                PaintCar(playerCar, colors.colors[PlayerInfo.CurrentCarColorIndex]);
                carsInLevel[i] = playerCar;
            }
        }
    }

    // Spawning player
    private GameObject SpawnPlayer(Transform position)
    {
        GameObject player = allCars[PlayerInfo.CurrentCarID];

        // Uses spawnPoints[startPosition] rather than the parameter; CreateCars passes that same
        // transform.
        GameObject go = Instantiate(player, spawnPoints[startPosition].position, spawnPoints[startPosition].rotation) as GameObject;
        vehicleController = go.GetComponent<VehicleController>();

        mobileInput = go.GetComponent<VehicleStandardInput>();
        go.GetComponent<Gasoline>().enabled = false;

        // Associate cameras target
        cameraController.target = go.transform;

        mobileInput.enabled = true;

        // Left enabled on the player's car because Update reads its lap counter to detect the
        // finish.
        smartAIController = go.GetComponent<EVPSmartAICarController>();
        if (smartAIController)
        {
            smartAIController.enabled = true;
            smartAIController.controlledByUser = true;
        }

        CarBehaviour carBehaviour = go.GetComponent<CarBehaviour>();
        if (enableLights)
        {
            carBehaviour.FrontLight();
        }

        return go;
    }

    // Spawning AI
    private GameObject SpawnAI(Transform position)
    {
        GameObject car = null;
        // This local array shadows the field filled in Start.
        GameObject[] allCars = OGResources.Cars.GetAll();

        int carIndex = PlayerInfo.CurrentCarID;

        switch (randomType)
        {
            case AIRandomType.ALL_CARS:
                {
                    car = allCars[Random.Range(0, allCars.Length)];
                    break;
                }

            case AIRandomType.EXCLUDE_PLAYER_CAR:
                {
                    // Keeps drawing until the index differs from the player's car ID.
                    while (true)
                    {
                        int index = Random.Range(0, allCars.Length);
                        if (index != carIndex)
                        {
                            car = allCars[index];
                            break;
                        }
                    }
                    break;
                }

            case AIRandomType.ONLY_PLAYER_CAR:
                {
                    car = allCars[carIndex];
                    break;
                }
        }

        GameObject go = Instantiate(car, position.position, position.rotation) as GameObject;
        go.GetComponent<Gasoline>().enabled = false;

        // Remove input controller
        Destroy(go.GetComponent<VehicleStandardInput>());

        // Set this car to run with AI
        EVPSmartAICarController smartAI = go.GetComponent<EVPSmartAICarController>();
        if (smartAI)
        {
            smartAI.enabled = true;
            smartAI.controlledByUser = false;
            smartAI.accelerationMod = accelerationMod;
            smartAI.brakeMod = brakeMod;
        }

        CarBehaviour carBehaviour = go.GetComponent<CarBehaviour>();
        if (enableLights)
        {
            carBehaviour.FrontLight();
        }

        return go;
    }

    private void PaintCar(GameObject car, AvailableColors.ColorState color)
    {
        CarPainter carPainter = car.GetComponent<CarPainter>();
        carPainter.SetColor(color);
    }

    public void OnRestartButtonClick()
    {
        AudioListener.pause = false;
        SceneLoader.LoadScene(selfScene);
    }

    public void OnGarageButtonClick()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
        SceneLoader.LoadScene(OGScene.MENU);
    }

    public void OnExitButtonClick()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
        SceneLoader.LoadScene(parentScene);
    }

    private void Update()
    {
        if(speedText)
        {
            // The factor 3.6 turns metres per second into km/h; a speed of 10 shows "36.0 km/h".
            speedText.text = string.Format("{0:0.0} km/h", vehicleController.speed * 3.6f);
        }

        // The finish check comes before the STARTED branch. The FINISHED guard makes StopGame run
        // only once, even though the lap count stays at or above laps.
        if (smartAIController && smartAIController.lap >= laps && gameState != GameState.FINISHED)
        {
            StopGame();
        }
        else if(gameState == GameState.STARTED)
        {
            leaderboard.UpdateUI(playerCar);
            raceTimer += Time.deltaTime;
            // 75.5 seconds gives minutes Floor(1.258) = 1 and seconds 15.5, shown as "01:15.500".
            // Seconds under ten have one digit, as in "00:5.200".
            raceTimerText.text = string.Format("{0:00}:{1:0.000}", Mathf.Floor(raceTimer / 60f), raceTimer % 60f);
        }
        else if(gameState == GameState.NONE)
        {
            raceTimerText.text = string.Empty;
        }

        if(finishPlane)
        {
            // The plane is active only on the final lap: with laps = 3 it shows while lap is 2.
            finishPlane.SetActive(smartAIController.lap == laps - 1);
        }
    }

    // Counting gameplay
    public void StartCountDown()
    {
        // Called from outside; Start does not begin the race on its own.
        gameState = GameState.COUNTDOWN;
        countDownText.enabled = true;

        StartCoroutine(CountDown());
    }

    private void StartRace()
    {
        gameState = GameState.STARTED;

        foreach (var car in carsInLevel)
        {
            // Also enables the player's own smart controller, which InitScene disabled.
            car.GetComponent<EVPSmartAICarController>().enabled = true;
        }
        mobileInput.enabled = true;

        raceTimer = 0f;
    }

    private void StopGame()
    {
        // The ad is requested before the end-of-race panels are switched on.
        if (AdsManager.Instance && AdsManager.AdsEnabled)
        {
            AdsManager.Instance.ShowAds(Location.MissionEnd);
        }

        gameState = GameState.FINISHED;
        commonUI.SetActive(false);
        gameUI.SetActive(false);
        finishedUI.SetActive(true);

        // Position 1 shows win and anything higher shows lose; any other value shows neither.
        winUI.SetActive(playerPosition.Position == 1);
        looseUI.SetActive(playerPosition.Position > 1);

        mobileInput.enabled = false;
        // The player's smart controller stays enabled but is no longer marked as user controlled.
        smartAIController.controlledByUser = false;
    }

    private void OnCountDownFinished()
    {
        StartRace();
        // The race has already started when "GO!" appears, and HideCountDown clears it a second
        // later.
        countDownText.text = goText;
        StartCoroutine(HideCountDown());
    }

    public void Pause()
    {
        // Each call flips the state, so the same button both pauses and resumes.
        isPaused = !isPaused;
        gameUI.SetActive(!isPaused);
        guiController.Pause(isPaused);
        // WaitForSeconds uses scaled time, so a running countdown also halts while timeScale is 0.
        Time.timeScale = isPaused ? 0f : 1f;
        AudioListener.pause = isPaused;
    }

    // Coroutines

    IEnumerator CountDown()
    {
        // Each run shows the value, waits one second, decrements, and then starts a new coroutine
        // instead of looping. With countDownSeconds = 0 it shows "0", and after a second the count
        // drops to -1 and the race starts.
        countDownText.text = countDownTimer.ToString();
        yield return new WaitForSeconds(1);
        countDownTimer--;
        if (countDownTimer <= 0)
        {
            OnCountDownFinished();
        }
        else {
            StartCoroutine(CountDown());
        }
    }

    IEnumerator HideCountDown()
    {
        // Waits one second after "GO!" and then clears the countdown text.
        yield return new WaitForSeconds(1);
        countDownText.text = string.Empty;
    }
}
