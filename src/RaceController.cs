/*
 * Runs a single-player race against AI cars as a state machine in OnGameStateChanged: EnterRace
 * goes from NONE to PREPARE, a preloader delay and a countdown lead to STARTED, FixedUpdate moves
 * to FINISHED when the player completes the laps, and ExitRace returns to NONE. PREPARE places the
 * player's car plus opponentsCount opponents on the spawn points, all driven by
 * EVPSmartAICarController along shared waypoints. While racing, a coroutine ranks racers by
 * distance into leaderboard rows, and the player's rank picks the reward. Exit destroys the
 * opponents, restores the sun and locks the start button for resetSeconds before a delayed Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using Analytics;
using OG;
using OGResources = OG.OGResources;

public class RaceController : PhotonMatchmakerBehaviour {

	public RaceInfo		info;

	public GameController3	gameController;
	public PlayerMoney		money;
	public Transform		sunTransform;
	[Space]
	public bool				freezeSunPosition;
	/// <summary>
	/// When set, the sun is turned to the sunPosition Euler angles for the race, and its earlier
	/// angles come back on exit.
	/// </summary>
	public bool				customSunPosition;
	public Vector3			sunPosition;

	/// Race

	[Header ("Game")]
	public GameType			gameType;
	public RoomType			raceType;
	[Space]
	public Transform		spawnPoints;
	public GameObject		finishPlane;
	[Space]
	public EVP.VehicleCameraController	cameraController;
	public MouseOrbitImproved			finishCamera;
	[Header ("AI")]
	public AIRandomType		randomType;
	public SAICWaypointsContainer   waypoints;
	[Space]

	public Events			mainEvents;
	public Events			customEvents;

	[Header	("UI")]
	public RaceInfoHolder	holder;
	[Space]
	public RaceGUI			raceUI;
	[Space]
	public Sprite			racePreview;


	[Space]
	public UnityEvent	onRaceWin;
	public UnityEvent	onRaceFailed;


	[Space]
	public int		opponentsCount = 1;
	/// <summary>
	/// Used twice on exit: as the delay before Reset and as the time the start button stays locked.
	/// </summary>
	public float	resetSeconds = 60;

	[Space]
	public int		countDownSeconds = 5;
	public float    hideCountDownSeconds = 1;
	/// <summary>
	/// How far the player may drop below their best distance before the wrong-way UI shows.
	/// </summary>
	public float	wrongWayOffset = 10.0f;
	public float	leaderboardUpdateTime = 0.2f;

	[Range(0.0f, 1.0f)]
	public float	accelerationMod = 1.0f;
	[Range(0.0f, 1.0f)]
	public float	brakeMod = 1.0f;

	public int     waypointPassRangePlayer = 30;
	public int		waypointPassRangeOpponent = 5;

	[Space]
	public float	preloaderSeconds = 2;     

	public Color	oppponentsTextColor = Color.white;
	public Color	playerTextColor = Color.green;

	/// Private

	private GameState			state;

	/// <summary>
	/// Sun angles saved at PREPARE so NONE can restore them.
	/// </summary>
	private Vector3				worldSunPosition;

	private DayTimeCycle		timeCycle;

	private Transform			playerCar;
	private EVP.VehicleStandardInput	mobileInput;

	/// <summary>
	/// Rebuilt on every leaderboard pass, mapping each racer's distance (made unique) to its
	/// holder.
	/// </summary>
	private Dictionary < float, PlayerHolder>	distantions = new Dictionary<float, PlayerHolder>();
	/// <summary>
	/// Leaderboard row components in child order; row i shows rank i + 1.
	/// </summary>
	private LeaderboardPlayerHolder[]			leaderboardPlayers = new LeaderboardPlayerHolder[0];

	/// <summary>
	/// Slot 0 is the player's own car and the rest are opponents; the array is empty outside a
	/// race.
	/// </summary>
	private PlayerHolder[]						players = new PlayerHolder[0];
	/// <summary>
	/// Copy of players[0]; PlayerHolder is a struct, but the component references it holds are
	/// shared with the array element.
	/// </summary>
	private PlayerHolder						playerRacer;
	/// <summary>
	/// Zero-based rank written by UpdateLeaderboard; 0 means the player is winning.
	/// </summary>
	private int									playerPosition;
	private int									countDown;
	/// <summary>
	/// Unscaled time before which the start button stays locked; it is 0 until the first exit.
	/// </summary>
	private float								unlockTime;


	private Dictionary<PhotonPlayer, EVPSmartAICarController>	playerControllers = new Dictionary<PhotonPlayer, EVPSmartAICarController>();

	private CoroutineHost ch;

	/// <summary>
	/// Opponent names are drawn at random from here, so two opponents can share a name.
	/// </summary>
	private static string [] RandomNames = new string [] {
		"Alex", "Ben", "Dominik", "John", "Anny", "Robert", "Lili", "Brian"
	};

	/// <summary>
	/// Stored so FINISHED stops the same instance that STARTED launched.
	/// </summary>
	IEnumerator					updateLeaderboardCoroutine;
	IEnumerator					lockTimerCoroutine;

	// Use this for initialization
	void Awake () 
	{
		// The countdown coroutines run on this parent host rather than on this component.
		ch = GetComponentInParent<CoroutineHost>();

		if (sunTransform) {
			timeCycle = sunTransform.GetComponent<DayTimeCycle> ();
		}

		if (raceUI.leaderboardContainer) {
			// Sized to the child count; a child without a LeaderboardPlayerHolder leaves a null
			// row.
			leaderboardPlayers = new LeaderboardPlayerHolder [raceUI.leaderboardContainer.childCount];

			for (int i = 0; i < raceUI.leaderboardContainer.childCount; i++) {
				leaderboardPlayers [i] = raceUI.leaderboardContainer.GetChild (i).GetComponent < LeaderboardPlayerHolder> ();
			}
		}

		// Created unstarted so the stop calls have an instance even before anything is launched.
		updateLeaderboardCoroutine = UpdateLeaderboard ();
		lockTimerCoroutine = UpdateLockTimer ();
	}

	void Start()
	{
		Reset ();
	}

    public void OnCarEnter()
    {
        // Fills the entry panel from info; a free race is charged 0 and hides its rate cost.
        holder.raceNameText.text            = info.raceName;
        holder.previewImage.sprite          = info.preview;
        holder.costText.text                = info.winReward.ToString();
        holder.lapsObject.SetActive(info.laps > 1);
        holder.lapsText.text                = info.laps.ToString();
        holder.rateCostText.text            = info.rateCost.ToString();
        holder.rateCostObject.SetActive(!info.free);
        holder.paymentButton.cost           = info.free ? 0 : info.rateCost;

        // Listeners are cleared first so repeated entries do not stack duplicate EnterRace or
        // ExitRace calls.
        holder.onStartButtonClick.RemoveAllListeners();
        holder.onStartButtonClick.AddListener(EnterRace);

        raceUI.onExitButtonClick.RemoveAllListeners();
        raceUI.onExitButtonClick.AddListener(ExitRace);

        // While the lock from the last exit runs, the start button is swapped for a countdown to
        // unlockTime.
        if (unlockTime < Time.unscaledTime)
        {
            holder.startButton.SetActive(true);
            holder.lockedObject.SetActive(false);
        }
        else
        {
            holder.startButton.SetActive(false);
            holder.lockedObject.SetActive(true);
            // The new instance is stored before it starts so OnCarExit stops this one.
            StartCoroutine(lockTimerCoroutine = UpdateLockTimer());
        }
    }

    public void OnCarExit()
    {
        StopCoroutine(lockTimerCoroutine);
    }

    IEnumerator UpdateLockTimer()
    {
        float                   lockTimer = 0;
        holder.lockTimerText.text = string.Empty;

        // Ticks once a second until unlockTime passes, then swaps the lock back to the start
        // button.
        while (unlockTime >= Time.unscaledTime)
        {
            
            lockTimer = unlockTime - Time.unscaledTime;
            // Shown as mm:ss, e.g. 125.4 s rounds to 125, giving 02:05.
            holder.lockTimerText.text = string.Format("{0:00}:{1:00}", Mathf.RoundToInt(lockTimer) / 60, Mathf.RoundToInt(lockTimer) % 60);
            Debug.Log("Seconds " + Time.unscaledTime + " unlock " + unlockTime + " timer " + lockTimer);
            yield return new WaitForSeconds(1);
        }
        holder.lockedObject.SetActive(false);
        holder.startButton.SetActive(true);
    }

	/// Race

	private void CreateOpponents()
	{
        // Fills every racer slot: slot 0 reuses the player's car, the others come from
        // InstantiateOpponent, and each car is placed on spawnPoints child i.
        var cars                = OGResources.Cars.GetAll();

        for (int i = 0; i < players.Length; i++) 
		{
			GameObject      instance = i == 0 ? playerCar.gameObject : InstantiateOpponent(cars);
			Transform       instanceTransform = instance.transform;

			if (instance.GetComponent < PhotonView >()) 
			{
				instance.GetComponent < PhotonView >().enabled = false;
				instance.GetComponent < NetworkCar >().enabled = false;
			}

			instance.GetComponent<InteractiveHolder>().ForceTranslate(true);

            // Fuel is off for every racer and damage only for opponents; NONE turns the player's
            // fuel back on.
            instance.GetComponent<Gasoline>().enabled = false;
			if (i > 0)
				instance.GetComponent<EVP.VehicleDamage>().enabled = false;

            // Passed by ref because PlayerHolder is a struct; without ref only a copy would be
            // filled.
            InitializePlayerHolder(ref players[i], instance, i == 0);

            players[i].name             = i > 0 ? RandomNames[Random.Range(0, RandomNames.Length)] : PlayerInfo.Nickname;
            players[i].player           = null;

            CarTuningController       controller = instance.GetComponent<CarTuningController>();

            // Opponents get random tuning that is not saved to prefs; the player's tuning is left
            // as it is.
            if (controller && i > 0)
            {
                controller.saveInPrefs = false;
                controller.Randomize();
            }

            Transform   spawnPoint = spawnPoints.GetChild(i);
            instanceTransform.position = spawnPoint.position;
            instanceTransform.rotation = spawnPoint.rotation;
        }
        playerRacer         = players[0];
    }

    /// <summary>
    /// Sets up a racer's AI controller for this track: shared waypoints and speed mods, user
    /// control only for the real player, and pass radius waypointPassRangePlayer (30 by default)
    /// for the player against waypointPassRangeOpponent (5) for opponents.
    /// </summary>
    private void InitializePlayerHolder(ref PlayerHolder racer, GameObject car, bool isRealPlayer)
    {
        racer.aiController          = car.GetComponent<EVPSmartAICarController>();
        racer.behaviour             = car.GetComponent<CarBehaviour >();

        racer.aiController.accelerationMod = accelerationMod;
        racer.aiController.brakeMod = brakeMod;
        racer.aiController.waypointsContainer = waypoints;
        racer.aiController.controlledByUser = isRealPlayer;
        racer.aiController.nextWaypointPassRadius = isRealPlayer ? waypointPassRangePlayer : waypointPassRangeOpponent;
        racer.aiController.Reset();
        racer.aiController.controller.Reset();
        // Music is muted for the race; NONE turns the player's back on.
        racer.behaviour.musicPlayer.gameObject.SetActive(false);
        // Headlights start on only when a day cycle exists and it is night; later changes arrive
        // through TimeCycle_onDayStateChanged.
        racer.behaviour.FrontLight(timeCycle && timeCycle.currentState == DayTimeCycle.DayState.NIGHT);
    }

	private GameObject InstantiateOpponent(GameObject [] cars)
	{
		GameObject      result = null;

		// Only ALL_CARS instantiates a car, choosing any prefab at random; every other mode
		// returns null.
		switch (randomType) 
		{
		case AIRandomType.ALL_CARS:
			result = Instantiate(cars[Random.Range(0, cars.Length)]);
			break;

		case AIRandomType.EXCLUDE_PLAYER_CAR:
		case AIRandomType.ONLY_PLAYER_CAR:
		default:

			return null;
		}

		// Removes the user input and player-car components the prefab carries, leaving the AI
		// controller to drive it.
		if (result) 
		{
			if (result.GetComponent < EVP.VehicleStandardInput >())
				Destroy (result.GetComponent < EVP.VehicleStandardInput >());

			if (result.GetComponent < QuestPart > ())
				Destroy(result.GetComponent < QuestPart > ());

			if (result.GetComponent < InteractiveHolder > ())
				Destroy(result.GetComponent < InteractiveHolder > ());

			if (result.GetComponent < SpawnPlacesHolder > ())
				Destroy(result.GetComponent < SpawnPlacesHolder > ());

			if (result.GetComponent < EVP.VehicleVisuals > ())
				Destroy(result.GetComponent < EVP.VehicleVisuals > ());

			if (result.GetComponent < EVP.VehicleViewConfig > ())
				Destroy(result.GetComponent < EVP.VehicleViewConfig > ());
		}

		return result;
	}

    /// <summary>
    /// Each physics step updates the HUD while STARTED and moves to FINISHED once the player's
    /// controller has completed the laps.
    /// </summary>
    void FixedUpdate()
	{
		switch (state) 
		{
			case GameState.COUNTDOWN:
				break;

			case GameState.STARTED:

				if (!IsRacerFinished(playerRacer.aiController))
				{
					// Lap and rank are shown one-based, e.g. lap index 0 of 3 shows as 1 / 3.
					raceUI.lapsText.text        = string.Format("{0} / {1}", playerRacer.aiController.lap + 1, info.laps);
					raceUI.positionText.text    = string.Format("{0} / {1}", playerPosition + 1, players.Length);
					// Shown when the player drops more than wrongWayOffset below their best
					// distance, e.g. best 120, now 105, offset 10 gives 105 < 110, so it shows.
					raceUI.wrongWayUI.SetActive(playerRacer.aiController.totalDistancePassed         < (playerRacer.aiController.maxDistancePassed - wrongWayOffset) && playerRacer.aiController.maxDistancePassed > 0 );
					// Appears only on the last lap past half the waypoints, e.g. 3 laps and 40
					// waypoints need lap index 2 and a waypoint above 20.
					finishPlane.SetActive(playerRacer.aiController.lap == info.laps - 1 && playerRacer.aiController.currentWaypoint > waypoints.waypoints.Count / 2 );
				}
				else
					OnGameStateChanged(GameState.FINISHED);

				break;
		}

		// A finished racer is stopped once: its AI is disabled and it is held on full brake, and
		// the enabled check keeps this from repeating.
		if (state == GameState.STARTED || state == GameState.FINISHED) 
		{
			foreach (PlayerHolder r in players)
			{
				if (IsRacerFinished(r.aiController) && r.aiController.enabled) 
				{
					r.aiController.enabled						= false;
					r.aiController.controller.throttleInput     = 0;
					r.aiController.controller.steerInput 		= 0;
					r.aiController.controller.brakeInput 		= 1;
				}
			}
		}
	}

	bool IsRacerFinished(EVPSmartAICarController racer)
	{
		// Groups as (laps > 0 and lap >= laps) or (laps == 0 and lap > 0); with 3 laps a racer is
		// done when its zero-based lap reaches 3.
		return (info.laps > 0) && (racer.lap >= info.laps) || (info.laps == 0) && (racer.lap > info.laps);
	}

	[System.Serializable]
	public class StringEvent : UnityEvent < string >
	{
	}

	[System.Serializable]
	public class RaceInfo
	{
		public string		raceName = "Race";
		[Space]
		public bool			free;
		public int			laps = 1;
		public int			winReward = 500;
		public int			failReward = 125;
		public int			rateCost = 250;
		public Sprite		preview;
	}

	[System.Serializable]
	public class Events
	{
		public UnityEvent	onRaceInitialized;
		public UnityEvent	onRaceEnter;
		public UnityEvent	onRaceStart;
		public UnityEvent	onRaceEnd;
		public UnityEvent	onRaceExit;
	}

	[System.Serializable]
	public class MultiplayerEvents
	{
		public UnityEvent	onRaceEntered;
		public UnityEvent	onNicknameEntered;
		public UnityEvent	onConnected;
		public UnityEvent	onRoomJoined;
		public UnityEvent	onRoomReady;
		public UnityEvent	onRaceStart;
		public UnityEvent	onRaceEnd;

		public UnityEvent	onRaceFailed;
		public UnityEvent	onDisconnected;
		public UnityEvent	onRaceExit;
	}

	/// <summary>
	/// A value type: foreach and assignment make copies that share the component references but not
	/// the fields.
	/// </summary>
	public struct PlayerHolder
	{
		public string						name;
		public Sprite						avatar;
		public PhotonPlayerHolder			player;
		public EVPSmartAICarController		aiController;
		public CarBehaviour					behaviour;
	}

	public enum AIRandomType
	{
		ALL_CARS,
		EXCLUDE_PLAYER_CAR,
		ONLY_PLAYER_CAR,
	}

	/// <summary>
	/// The shown transitions run NONE, PREPARE, COUNTDOWN, STARTED, FINISHED and back to NONE, and
	/// StartRace can jump from PREPARE to STARTED.
	/// </summary>
	public enum GameState
	{
		NONE,
		PREPARE,
		COUNTDOWN,
		STARTED,
		FINISHED,
		ENDED
	}

	public enum GameType
	{
		AI,
		MULTIPLAYER
	}

	/// <summary>
	/// Runs the entry actions for newState and only then stores it, so state still holds the old
	/// value inside each case.
	/// </summary>
	private void OnGameStateChanged(GameState newState)
	{
		Debug.Log ( gameObject.name + " : Race state changed : " + newState.ToString());

		switch (newState) 
		{
			case GameState.PREPARE:

                mainEvents.onRaceEnter.Invoke();
                customEvents.onRaceEnter.Invoke();

                players         = new PlayerHolder[opponentsCount + 1];

                playerCar = gameController.GetPlayerCar();
                mobileInput = playerCar.GetComponent <EVP.VehicleStandardInput>();
                // User input stays off through the preloader and the countdown; STARTED turns it
                // on.
                mobileInput.enabled = false;
                
				if (sunTransform && customSunPosition) 
				{
					worldSunPosition    = sunTransform.rotation.eulerAngles;
                    sunTransform.rotation = Quaternion.Euler(sunPosition);
                }

                if (timeCycle) {
					if (freezeSunPosition)
						timeCycle.enabled = false;
					
					// Subscribed only for the race so headlights follow day changes; NONE removes
					// the handler.
					timeCycle.onDayStateChanged += TimeCycle_onDayStateChanged;
				}

                finishCamera.target                 = cameraController.target;

                // Only as many rows as there are racers are shown.
                for (int i = 0; i < raceUI.leaderboardContainer.childCount; i++)
                    leaderboardPlayers[i].gameObject.SetActive(i < opponentsCount + 1);

                raceUI.preloaderImage.sprite        = racePreview;
                raceUI.preloaderUI.SetActive(true);

                // The countdown waits preloaderSeconds first, so the opponents created next are in
                // place before it.
                StartCountDown();
                CreateOpponents();

                AnalyticsEventTracker.Track(FlurryEvent.SINGPLEPLAYER_RACE_ENTER, new KeyValuePair<string, string>("name", info.raceName));
                break;

		case GameState.COUNTDOWN:

            countDown                               = countDownSeconds;
			ch.StartCoroutine (UpdateCountDown ());      
                
			raceUI.preloaderUI.SetActive            (false);
			raceUI.countDownUI.SetActive            (true);

			finishPlane.SetActive					(false);

			MultiplayerSpawnController.onPlayerInstantiated		-= MultiplayerSpawnController_onPlayerInstantiated;
                
			break;

		case GameState.STARTED:

            mainEvents.onRaceStart.Invoke();
            customEvents.onRaceStart.Invoke();

			if (raceUI.countDownText) 
				raceUI.countDownText.text = "GO";

			// GO stays on screen for hideCountDownSeconds before the countdown UI hides.
			ch.StartCoroutine (HideCountDown ());

			// Turns on every controller, including the player's, which is marked as
			// user-controlled.
			foreach (PlayerHolder r in players)
				r.aiController.enabled = true;

            mobileInput.enabled                     = true;
            raceUI.lapsUI.SetActive(info.laps > 1);
            // A fresh enumerator starts the ranking from scratch each race.
            updateLeaderboardCoroutine = UpdateLeaderboard ();
            StartCoroutine (updateLeaderboardCoroutine);
            break;

        case GameState.FINISHED:

            mainEvents.onRaceEnd.Invoke();
            customEvents.onRaceEnd.Invoke();

            finishPlane.SetActive						     (false);

            raceUI.rewardCostText.text                       = info.winReward.ToString();
            raceUI.failRewardCostText.text                   = info.failReward.ToString();
            // Only first place counts as a win; any other rank shows the fail panel.
            raceUI.failUI.SetActive                         (playerPosition != 0);
            raceUI.successUI.SetActive                      (playerPosition == 0);
                                    
            // Without a money component no reward is paid.
            if (money && playerPosition == 0)
                money.AddMoney                              (info.winReward);
            else if (money)
                money.AddMoney                              (info.failReward);

            mobileInput.enabled                             = false;
                    
            StopCoroutine (updateLeaderboardCoroutine);

				AnalyticsEventTracker.Track(FlurryEvent.SINGPLEPLAYER_RACE_FINISH, new KeyValuePair<string, string>("name", info.raceName), new KeyValuePair<string, string>("win", playerPosition == 0 ? "yes" : "no"));
                break;

		case GameState.NONE:

            mainEvents.onRaceExit.Invoke();
            customEvents.onRaceExit.Invoke();

            if (sunTransform && customSunPosition)
                sunTransform.rotation                       = Quaternion.Euler(worldSunPosition);

			if (timeCycle) 
			{
				if (freezeSunPosition)
					timeCycle.enabled = true;

				timeCycle.onDayStateChanged                     -= TimeCycle_onDayStateChanged;
			}

			// Opponents from slot 1 on are destroyed; the player's car in slot 0 is kept and
			// handed back to normal driving.
			for (int i = 1; i < players.Length; i++) 
				Destroy (players [i].behaviour.gameObject);

			players [0].behaviour.enabled = false;
			players [0].behaviour.musicPlayer.gameObject.SetActive(true);
            playerRacer.behaviour.GetComponent<Gasoline>().enabled = true;

            mobileInput.enabled                             = true;
                    
			players					= new PlayerHolder[0];
                
            ch.StartCoroutine       (ResetDelayed ());

            // Locks the start button for the same span, e.g. exiting at 100 s with resetSeconds 60
            // unlocks it at 160 s.
            unlockTime              = Time.unscaledTime + resetSeconds;
            break;
        }

		state = newState;
    }

    private void MultiplayerSpawnController_onPlayerInstantiated(GameObject gameObject, PhotonMessageInfo infoo)
    {
    }

	/// <summary>
	/// Stores the typed nickname, then connects through the inherited Connect with the multiplayer
	/// build version.
	/// </summary>
	public void OnNicknameEntered()
    {
        PlayerInfo.Nickname         = raceUI.nicknameField.text;
        Connect(Build.MultiplayerVersion);
    }

	/// <summary>
	/// Keeps the preloader on screen for preloaderSeconds, then enters COUNTDOWN.
	/// </summary>
	private IEnumerator StartCountDownDelayed()
	{
		yield return new WaitForSeconds(preloaderSeconds);

		OnGameStateChanged (GameState.COUNTDOWN);
	}

    private IEnumerator UpdateCountDown()
    {
        // Counts countDownSeconds down to 1 once a second, e.g. 5 shows 5 4 3 2 1 over five
        // seconds.
        for (int i = countDownSeconds; i >= 1; i--)
        {
            if (raceUI.countDownText)
                raceUI.countDownText.text               = i.ToString();
            yield return new WaitForSeconds(1);
        }
        OnGameStateChanged(GameState.STARTED);
    }

	private IEnumerator HideCountDown()
	{
		yield return new WaitForSeconds (hideCountDownSeconds);
	
		raceUI.countDownUI.SetActive (false);
	}

    public void EnterRace()
    {
        // Ignored unless idle, so repeated presses cannot restart a running race.
        if (state != GameState.NONE) return;
        else
            OnGameStateChanged(GameState.PREPARE);
    }

	public void StartCountDown()
	{
        StartCoroutine(StartCountDownDelayed());
    }

	/// <summary>
	/// Network-callable start that skips the countdown and is accepted only in PREPARE.
	/// </summary>
	[PunRPC]
    public void StartRace()
    {
        if (state != GameState.PREPARE) return;
        OnGameStateChanged(GameState.STARTED);
    }

    public void FinishRace()
    {
        // Each guard accepts only the single previous state, keeping the state order.
        if (state != GameState.STARTED) return;
        OnGameStateChanged(GameState.FINISHED);
    }

    public void ExitRace()
    {
        if (state != GameState.FINISHED) return;
        OnGameStateChanged(GameState.NONE);
    }
    
	/// <summary>
	/// Returns to idle by raising onRaceInitialized on both event sets and setting NONE directly,
	/// without running the NONE exit actions.
	/// </summary>
	void Reset()
	{
        mainEvents.onRaceInitialized.Invoke();
        customEvents.onRaceInitialized.Invoke();

        state   = GameState.NONE;
	}

    IEnumerator ResetDelayed()
    {
        yield return new WaitForSeconds(resetSeconds);
        Debug.Log(gameObject.name + " : " + name + " : Reset");
        Reset();
    }

    /// <summary>
    /// Every leaderboardUpdateTime seconds until the player finishes, ranks racers by
    /// totalDistancePassed, writes one row per racer and updates playerPosition.
    /// </summary>
    IEnumerator UpdateLeaderboard()
	{
        List<float> dist = new List<float>();
        int i = 0, pos = 0;

        while (!IsRacerFinished(playerRacer.aiController))
        {
            dist.Clear();
            distantions.Clear();

            for (i = 0; i < players.Length; i++)
            {
                float key = players[i].aiController.totalDistancePassed;

                // Dictionary keys must be unique, so a tied distance is nudged down, e.g. two
                // racers at 50 with deltaTime 0.02 give racer 1 the key 50 - 0.04 = 49.96.
                if (distantions.ContainsKey(key))
                    key -= Time.deltaTime * (i + 1);

                dist.Add(key);
                distantions.Add(key, players[i]);
            }

            // The sort is ascending, so the loop reads from the end to give row 0 the longest
            // distance.
            dist.Sort();

            for (i = 0; i < dist.Count; i++)
            {
                // Maps the ranked key back to a slot to learn whether that racer is the player.
                int index = System.Array.IndexOf(players, distantions[dist[players.Length - i - 1]]);
                LeaderboardPlayerHolder lph = leaderboardPlayers[i];
                lph.avatar.sprite = players[index].avatar;
                lph.positionText.text = (i + 1).ToString();
                lph.nameText.text = players[index].name;
                lph.disconnectedImage.gameObject.SetActive(false);
                lph.positionText.color = index > 0 ? oppponentsTextColor : playerTextColor;
                lph.nameText.color = index > 0 ? oppponentsTextColor : playerTextColor;

                // The gap is player minus racer, so a racer ahead shows negative, e.g. player 200
                // and racer 230 give -30.0m; the player's own row stays blank.
                float distance = playerRacer.aiController.totalDistancePassed - dist[players.Length - i - 1];
                bool playerConnected = players[i].player != null && players[i].player.Player != null;
                lph.distantionText.text = index > 0 ? string.Format("{0:0.0}m", distance) : string.Empty;

                if (index == 0) playerPosition = i;
            }

            yield return new WaitForSeconds(leaderboardUpdateTime);
        }
    }

	/// <summary>
	/// Turns on the headlights of every current racer at night and off at any other time.
	/// </summary>
	void TimeCycle_onDayStateChanged (DayTimeCycle.DayState state)
	{
		foreach (PlayerHolder r in players)
			r.behaviour.FrontLight (state == DayTimeCycle.DayState.NIGHT);
	}

}
