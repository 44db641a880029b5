/*
 * Runs one networked race over Photon as a state machine. Entering shows the nickname step, and
 * confirming it connects and joins a room sized for opponentsCount plus one; a full room makes
 * every client enter READY through OnRoomReady. Each client pays the fee and spawns its networked
 * car, then the master client closes the room and starts the countdown everywhere, and the first
 * StartRace RPC to arrive starts the race. FixedUpdate drives the HUD and detects the local
 * finish, while UpdateLeaderboard ranks racers by distance and sets playerPosition, which decides
 * the reward. Disconnecting returns to NONE, restores the sun and offline car, and may start an
 * entry cooldown.
 */
using DG.Tweening;
using OG.OGResources;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVP;
using Analytics;
using UnityEngine.UI;

[RequireComponent(typeof(PhotonView))]
public class RaceControllerMultiplayer : PhotonMatchmakerBehaviour
{
    private static readonly string[] RandomNames = new string[]
    {
        "Alex",
        "Ben",
        "Dominik",
        "John",
        "Anny",
        "Robert",
        "Lili",
        "Brian",
    };

    [System.Serializable]
    public class StringEvent : UnityEngine.Events.UnityEvent<string>
    {
    }

    [System.Serializable]
    public class RaceInfo
    {
        public Sprite preview;

        [Space]

        public bool free = false;
        public string raceName = "Race";
        public int laps = 1;
        public int winReward = 500;
        public int failReward = 125;
        public int rateCost = 250;
    }

    [System.Serializable]
    public class Events
    {
        public UnityEngine.Events.UnityEvent onRaceInitialized;
        public UnityEngine.Events.UnityEvent onRaceEnter;
        public UnityEngine.Events.UnityEvent onRaceStart;
        public UnityEngine.Events.UnityEvent onRaceEnd;
        public UnityEngine.Events.UnityEvent onRaceExit;
    }

    [System.Serializable]
    public class MultiplayerEvents
    {
        public UnityEngine.Events.UnityEvent onRaceEntered;
        public UnityEngine.Events.UnityEvent onNicknameEntered;
        public UnityEngine.Events.UnityEvent onConnected;
        public UnityEngine.Events.UnityEvent onRoomJoined;
        public UnityEngine.Events.UnityEvent onRoomReady;
        public UnityEngine.Events.UnityEvent onRaceStart;
        public UnityEngine.Events.UnityEvent onRaceEnd;
        public UnityEngine.Events.UnityEvent onRaceFailed;
        public UnityEngine.Events.UnityEvent onDisconnected;
        public UnityEngine.Events.UnityEvent onRaceExit;
    }

    public enum GameState
    {
        NONE,
        ENTERED,
        PREPARE,
        READY,
        COUNTDOWN,
        STARTED,
        FINISHED,
        ENDED,
    }

    public enum AIRandomType
    {
        ALL_CARS,
        EXCLUDE_PLAYER_CAR,
        ONLY_PLAYER_CAR,
    }

    public RaceInfo info;

    public GameController3 gameController;

    public PlayerMoney money;

    public Transform sunTransform;

    [Space]

    public bool freezeSunPosition = true;

    public bool customSunPosition = false;

    public Vector3 sunPosition;

    [Header("Game")]

    public RoomType raceType;

    [Space]

    public int opponentsCount = 1;

    [Space]

    public float resetSeconds = 60;

    [Space]

    public int countDownSeconds = 5;

    public float hideCountDownSeconds = 1;

    /// <summary>
    /// Distance the local car may fall behind its own best distance before the wrong-way warning
    /// shows.
    /// </summary>
    public float wrongWayOffset = 10;

    public float leaderboardUpdateTime = 0.2f;

    [Range(0, 1)]
    public float accelerationMod = 1;

    [Range(0, 1)]
    public float brakeMod = 1;

    /// <summary>
    /// Pass radius given to cars initialised as user-controlled; cars initialised otherwise get
    /// waypointPassRangeOpponent.
    /// </summary>
    public int waypointPassRangePlayer = 30;

    public int waypointPassRangeOpponent = 5;

    [Space]

    public Transform spawnPoints;

    public GameObject finishPlane;

    [Space]

    public VehicleCameraController cameraController;

    public MouseOrbitImproved finishCamera;

    [Header("AI")]

    public AIRandomType randomType;

    public SAICWaypointsContainer waypoints;

    [Space]

    public Events mainEvents;

    public Events customEvents;

    [Space]

    public MultiplayerEvents multiplayerEvents;

    [Header("UI")]

    public RaceInfoHolder holder;

    [Space]

    public RaceGUI raceUI;

    [Space]

    public Image preloaderImage;

    [Space]

    public float preloaderSeconds = 2;

    [Space]

    public Color oppponentsTextColor = Color.white;

    public Color playerTextColor = Color.green;

    [Space]

    public UnityEngine.Events.UnityEvent onRaceWin;

    public UnityEngine.Events.UnityEvent onRaceFailed;

    /// <summary>
    /// Written only at the end of OnGameStateChanged, so inside that method it still holds the
    /// state being left.
    /// </summary>
    private GameState state;

    /// <summary>
    /// Rebuilt on each leaderboard tick; it maps a racer's distance, nudged on ties, back to its
    /// holder after the distances are sorted.
    /// </summary>
    private Dictionary<float, PlayerHolder> distantions = new Dictionary<float, PlayerHolder>();

    private Vector3 worldSunPosition;

    private DayTimeCycle timeCycle;

    private LeaderboardPlayerHolder[] leaderboardPlayers = new LeaderboardPlayerHolder[0];

    /// <summary>
    /// Racers in the current room: the local one added at READY, remote ones added as their cars
    /// are instantiated until COUNTDOWN.
    /// </summary>
    private List<PlayerHolder> players = new List<PlayerHolder>();

    private Dictionary<PhotonPlayer, EVPSmartAICarController> playerControllers = new Dictionary<PhotonPlayer, EVPSmartAICarController>();

    private Transform playerCar;

    private VehicleStandardInput mobileInput;

    private PlayerHolder playerRacer;
    /// <summary>
    /// Zero-based leaderboard rank of the local racer; 0 when FINISHED is entered means a win.
    /// </summary>
    private int playerPosition;

    private int countDown;
    private int spawnPosition;

    // Cooldown
    private float unlockTime;

    /// <summary>
    /// Coroutine host found among the parents; ResetDelayed runs on it rather than on this
    /// component.
    /// </summary>
    private CoroutineHost host;

    private IEnumerator updateLeaderboardCoroutine;

    private IEnumerator lockTimerCoroutine;

    private IEnumerator countDownCoroutine;

    /// <summary>
    /// One racer's data; connected turns false when its Photon player leaves, which shows the
    /// disconnected mark on its leaderboard row.
    /// </summary>
    public class PlayerHolder
    {
        public string name;
        public Sprite avatar;

        public PhotonPlayerHolder player;
        public EVPSmartAICarController aiController;
        public CarBehaviour behaviour;
        public bool connected = true;
    }

    /// <summary>
    /// Caches one leaderboard row per child of the container and creates initial iterators, so
    /// StopCoroutine in OnCarExit and the ENTERED step gets a non-null argument even before
    /// anything was started.
    /// </summary>
    private void Awake()
    {
        host = GetComponentInParent<CoroutineHost>();

        if (sunTransform)
        {
            timeCycle = sunTransform.GetComponent<DayTimeCycle>();
        }

        if (raceUI.leaderboardContainer)
        {
            leaderboardPlayers = new LeaderboardPlayerHolder[raceUI.leaderboardContainer.childCount];
            for (int i = 0; i < raceUI.leaderboardContainer.childCount; i++)
            {
                leaderboardPlayers[i] = raceUI.leaderboardContainer.GetChild(i).GetComponent<LeaderboardPlayerHolder>();
            }
        }

        updateLeaderboardCoroutine = UpdateLeaderboard();
        lockTimerCoroutine = UpdateLockTimer();
    }

    private void Start()
    {
        Reset();
    }

    /// <summary>
    /// Fills the race info panel and rewires the start and exit buttons, clearing old listeners
    /// first so repeated entries don't stack handlers. The start button shows only if the cooldown
    /// has passed; otherwise the lock panel and its timer run.
    /// </summary>
    public void OnCarEnter()
    {
        holder.raceNameText.text = info.raceName;
        holder.previewImage.sprite = info.preview;
        holder.costText.text = info.winReward.ToString();
        holder.lapsObject.SetActive(info.laps > 1);
        holder.lapsText.text = info.laps.ToString();
        holder.rateCostText.text = info.rateCost.ToString();
        holder.rateCostObject.SetActive(!info.free);

        holder.paymentButton.cost = info.free ? 0 : info.rateCost;

        holder.onStartButtonClick.RemoveAllListeners();
        holder.onStartButtonClick.AddListener(EnterRace);

        raceUI.onExitButtonClick.RemoveAllListeners();
        raceUI.onExitButtonClick.AddListener(() => ExitRace(false));

        // unlockTime starts at 0, so the start button stays available until a race past READY is
        // left (see the NONE case).
        if (unlockTime < Time.unscaledTime)
        {
            holder.startButton.SetActive(true);
            holder.lockedObject.SetActive(false);
        }
        else
        {
            holder.startButton.SetActive(false);
            holder.lockedObject.SetActive(true);

            StartCoroutine(lockTimerCoroutine = UpdateLockTimer());
        }
    }

    public void OnCarExit()
    {
        StopCoroutine(lockTimerCoroutine);
    }

    /// <summary>
    /// Ticks once per second until unlockTime passes, showing the rest as mm:ss; for example 75.4 s
    /// left rounds to 75 and shows 01:15. Then the lock panel is swapped back for the start button.
    /// </summary>
    private IEnumerator UpdateLockTimer()
    {
        float lockTimer = 0;
        holder.lockTimerText.text = string.Empty;

        while (unlockTime >= Time.unscaledTime)
        {
            lockTimer = unlockTime - Time.unscaledTime;
            holder.lockTimerText.text = string.Format("{0:00}:{1:00}", Mathf.RoundToInt(lockTimer) / 60, Mathf.RoundToInt(lockTimer) % 60);
            yield return new WaitForSeconds(1);
        }

        holder.lockedObject.SetActive(false);
        holder.startButton.SetActive(true);
    }

    /// <summary>
    /// Configures the car's waypoint controller, whose lap, waypoint and distance counters are what
    /// the finish check and the leaderboard read, even for human-driven cars. Both controllers are
    /// reset for the new race, headlights follow the current day state, and the car's music player
    /// is switched off.
    /// </summary>
    private void InitializePlayerHolder(ref PlayerHolder racer, GameObject car, bool isRealPlayer)
    {
        racer.aiController = car.GetComponent<EVPSmartAICarController>();
        racer.behaviour = car.GetComponent<CarBehaviour>();
        racer.aiController.accelerationMod = accelerationMod;
        racer.aiController.brakeMod = brakeMod;
        racer.aiController.waypointsContainer = waypoints;
        racer.aiController.controlledByUser = isRealPlayer;
        racer.aiController.nextWaypointPassRadius = isRealPlayer ? waypointPassRangePlayer : waypointPassRangeOpponent;
        racer.aiController.Reset();
        racer.aiController.controller.Reset();

        racer.behaviour.musicPlayer.gameObject.SetActive(false);
        racer.behaviour.FrontLight(timeCycle && timeCycle.currentState == DayTimeCycle.DayState.NIGHT);
    }

    private void FixedUpdate()
    {
        switch (state)
        {
            case GameState.COUNTDOWN:

                break;

            case GameState.STARTED:

                // While the local racer is still running, the HUD shows its lap and position as
                // 1-based numbers.
                if (!IsRacerFinished(playerRacer.aiController))
                {
                    raceUI.lapsText.text = string.Format("{0} / {1}", playerRacer.aiController.lap + 1, info.laps);
                    raceUI.positionText.text = string.Format("{0} / {1}", playerPosition + 1, players.Count);
                    // The finish plane appears only on the last lap past the halfway waypoint;
                    // with 3 laps and 40 waypoints it shows when lap is 2 and currentWaypoint
                    // exceeds 20.
                    finishPlane.SetActive(playerRacer.aiController.lap == info.laps - 1 && playerRacer.aiController.currentWaypoint > waypoints.waypoints.Count / 2);
                    // Wrong way means more than wrongWayOffset behind the car's own best distance,
                    // e.g. best 250 and current 239 with offset 10; the maxDistancePassed > 0 test
                    // keeps it hidden before the car has moved.
                    raceUI.wrongWayUI.SetActive(playerRacer.aiController.totalDistancePassed < playerRacer.aiController.maxDistancePassed - wrongWayOffset && playerRacer.aiController.maxDistancePassed > 0);
                }
                else
                {
                    // Reaching the lap threshold moves straight to FINISHED without waiting for
                    // other racers.
                    OnGameStateChanged(GameState.FINISHED);
                }

                break;
        }

        // Also runs in FINISHED, so remote cars that cross the line after the local player are
        // stopped too. Each car is braked only once, since a disabled controller fails the enabled
        // test.
        if (state == GameState.STARTED || state == GameState.FINISHED)
        {
            foreach (var item in players)
            {
                if (item != null && item.aiController && IsRacerFinished(item.aiController) && item.aiController.enabled)
                {
                    item.aiController.enabled = false;
                    item.aiController.controller.throttleInput = 0;
                    item.aiController.controller.steerInput = 0;
                    item.aiController.controller.brakeInput = 1;
                }
            }
        }
    }

    /// <summary>
    /// lap is zero-based: with 3 laps a racer is done when lap reaches 3. A laps value of 0 acts
    /// like 1 (done once lap exceeds 0), and a negative laps value never finishes.
    /// </summary>
    private bool IsRacerFinished(EVPSmartAICarController racer)
    {
        return info.laps > 0 && racer.lap >= info.laps || info.laps == 0 && racer.lap > info.laps;
    }

    protected override void OnMatchmakerEvent<T>(MatchmakerEventType e, T arg)
    {
        // Matchmaker callbacks are ignored while NONE, so they only matter after EnterRace.
        if (state == GameState.NONE)
        {
            return;
        }

        base.OnMatchmakerEvent(e, arg);

        switch (e)
        {
            case MatchmakerEventType.CONNECTED:

                multiplayerEvents.onConnected.Invoke();

                // The cap counts the local player plus opponentsCount; with 1 opponent it is 2.
                JoinRace(raceType, info.raceName, (byte)(opponentsCount + 1));

                break;

            case MatchmakerEventType.ROOM_JOINED:

                // Join order picks the spawn point: the third player in sees playerCount 3 and
                // uses spawn child 2.
                spawnPosition = PhotonNetwork.room.playerCount - 1;

                players.Clear();

                multiplayerEvents.onRoomJoined.Invoke();

                OnGameStateChanged(GameState.PREPARE);

                // Sends the local arrival through the same full-room check as remote joins, so a
                // room filled by this client's own join is also detected when it is master.
                OnMatchmakerEvent(MatchmakerEventType.PLAYER_CONNECTED, PhotonNetwork.player);

                break;

            case MatchmakerEventType.DISCONNECTED:
            case MatchmakerEventType.CONNECTION_LOST:

                multiplayerEvents.onDisconnected.Invoke();

                // The state before the disconnect is passed so the NONE step can choose between a
                // cooldown and an immediate reset.
                OnGameStateChanged(GameState.NONE, state);

                break;

            case MatchmakerEventType.FAIL_TO_JOIN_ROOM:

                break;

            case MatchmakerEventType.PLAYER_DISCONNECTED:
                // The racer stays in the list and on the leaderboard; only its connected flag
                // changes.
                if (arg is PhotonPlayer)
                {
                    var player = arg as PhotonPlayer;

                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i].player.Player.ID == player.ID)
                        {
                            players[i].connected = false;
                        }
                    }
                }

                break;

            case MatchmakerEventType.PLAYER_CONNECTED:

                // Only the master client announces readiness, and only once the room is full;
                // AllViaServer delivers OnRoomReady to every client, the sender included.
                if (PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers && PhotonNetwork.player.isMasterClient)
                {
                    PhotonNetwork.RPC(photonView, "OnRoomReady", PhotonTargets.AllViaServer, false);
                }

                break;
        }
    }

    private void OnGameStateChanged(GameState newState)
    {
        OnGameStateChanged<object>(newState, null);
    }

    /// <summary>
    /// Runs the entry actions of newState and only then stores it. arg is read only by the NONE
    /// case, where it carries the previous state.
    /// </summary>
    private void OnGameStateChanged<T>(GameState newState, T arg)
    {
        Debug.Log(gameObject.name + " : Race state changed : " + newState.ToString() + ", arg : " + arg);

        switch (newState)
        {
            case GameState.ENTERED:

                // Events
                mainEvents.onRaceEnter.Invoke();
                customEvents.onRaceEnter.Invoke();
                // For sound
                multiplayerEvents.onRaceEntered.Invoke();

                raceUI.nicknameField.text = PlayerInfo.Nickname;

                // The race has been entered, so the lobby lock timer is stopped.
                StopCoroutine(lockTimerCoroutine);

                break;

            case GameState.PREPARE:

                // The scene's sun rotation is saved here and restored in the NONE case.
                if (sunTransform && customSunPosition)
                {
                    worldSunPosition = sunTransform.rotation.eulerAngles;
                    sunTransform.rotation = Quaternion.Euler(sunPosition);
                }

                if (timeCycle)
                {
                    if (freezeSunPosition)
                    {
                        timeCycle.enabled = false;
                    }

                    // Headlights follow day and night changes for the whole race; the handler is
                    // removed in NONE.
                    timeCycle.onDayStateChanged += TimeCycle_onDayStateChanged;
                }

                for (int i = 0; i < raceUI.leaderboardContainer.childCount; i++)
                {
                    // Shows one row per room slot and hides the rest, so leaderboardPlayers needs
                    // at least opponentsCount + 1 rows.
                    leaderboardPlayers[i].gameObject.SetActive(i < opponentsCount + 1);
                }

                players.Clear();

                // Remote cars are registered as they are instantiated over the network, until
                // COUNTDOWN removes this handler.
                MultiplayerSpawnController.onPlayerInstantiated += MultiplayerSpawnController_onPlayerInstantiated;

                break;

            case GameState.READY:

                // The entry fee is charged once the room is full, before the car is spawned.
                if (!info.free)
                {
                    money.GetMoney(info.rateCost);
                }

                multiplayerEvents.onRoomReady.Invoke();

                // The networked prefab comes from the Resources path Cars/ plus the name found in
                // Cars.GetAll() at the current car's ID, so that ID indexes the list.
                int index = gameController.GetPlayerCar().GetComponent<CarDataHolder>().ID;
                Transform spawnPoint = spawnPoints.GetChild(spawnPosition);
                GameObject newPlayer = PhotonNetwork.Instantiate("Cars/" + Cars.GetAll()[index].name, spawnPoint.position, spawnPoint.rotation, 0);
                gameController.SetPlayerCar(newPlayer, true);
                playerCar = gameController.GetPlayerCar();


                finishCamera.target = cameraController.target;

                var ph = new PlayerHolder();
                InitializePlayer(ref ph, newPlayer, PhotonNetwork.player);

                players.Add(ph);
                playerRacer = ph;

                // Input stays off until STARTED. Continuous forward and reverse is on unless the
                // input manager selects manual transmission, and defaults to on when there is no
                // input manager.
                mobileInput = playerCar.GetComponent<VehicleStandardInput>();
                mobileInput.enabled = false;
                mobileInput.continuousForwardAndReverse = gameController.inputManager != null ? !gameController.inputManager.ManualTransmission : true;

                // Only the master closes the room to new joins and starts the countdown on every
                // client.
                if (PhotonNetwork.player.isMasterClient)
                {
                    PhotonNetwork.room.open = false;
                    PhotonNetwork.RPC(photonView, "StartCountDown", PhotonTargets.AllViaServer, false);
                }

                break;

            // Entering COUNTDOWN removes the spawn handler, so remote cars instantiated from here
            // on are not added to players.
            case GameState.COUNTDOWN:

                countDown = countDownSeconds;

                StartCoroutine(countDownCoroutine = UpdateCountDown());

                raceUI.countDownUI.SetActive(true);

                finishPlane.SetActive(false);

                // Remove listeners
                MultiplayerSpawnController.onPlayerInstantiated -= MultiplayerSpawnController_onPlayerInstantiated;

                AnalyticsEventTracker.Track(FlurryEvent.MULTIPLAYER_RACE_START, new KeyValuePair<string, string>("name", info.raceName));

                break;

            case GameState.STARTED:

                // Events
                mainEvents.onRaceStart.Invoke();
                customEvents.onRaceStart.Invoke();
                // For sound
                multiplayerEvents.onRaceStart.Invoke();

                // The countdown coroutine is stopped in case StartRace arrived from another client
                // before this one finished counting.
                StopCoroutine(countDownCoroutine);
                StartCoroutine(HideCountDown());

                if (raceUI.countDownText)
                {
                    raceUI.countDownText.text = "GO";
                }

                foreach (var item in players)
                {
                    item.aiController.enabled = true;
                }

                mobileInput.enabled = true;

                raceUI.lapsUI.SetActive(info.laps > 1);

                // A finished iterator can't be restarted, so each race gets a fresh
                // UpdateLeaderboard.
                StopCoroutine(updateLeaderboardCoroutine);
                updateLeaderboardCoroutine = UpdateLeaderboard();
                StartCoroutine(updateLeaderboardCoroutine);

                break;

            case GameState.FINISHED:

                // Events
                mainEvents.onRaceEnd.Invoke();
                customEvents.onRaceEnd.Invoke();
                // For sound
                multiplayerEvents.onRaceEnd.Invoke();

                finishPlane.SetActive(false);

                raceUI.rewardCostText.text = info.winReward.ToString();
                raceUI.failRewardCostText.text = info.failReward.ToString();

                // playerPosition is the last rank UpdateLeaderboard wrote before the local racer
                // finished. Rank 0 shows success and earns winReward; any other rank gets
                // failReward.
                raceUI.failUI.SetActive(playerPosition != 0);
                raceUI.successUI.SetActive(playerPosition == 0);

                if (money && playerPosition == 0)
                {
                    money.AddMoney(info.winReward);
                }
                else
                {
                    money.AddMoney(info.failReward);
                }

                mobileInput.enabled = false;

                StopCoroutine(updateLeaderboardCoroutine);

                AnalyticsEventTracker.Track(FlurryEvent.MULTIPLAYER_RACE_FINISH, new KeyValuePair<string, string>("name", info.raceName), new KeyValuePair<string, string>("win", playerPosition == 0 ? "yes" : "no"));

                break;

            // Reached on disconnect, or from ExitRace and EndRace when not connected; arg holds
            // the state being left.
            case GameState.NONE:

                // Events
                mainEvents.onRaceExit.Invoke();
                customEvents.onRaceExit.Invoke();
                // For sound
                multiplayerEvents.onRaceExit.Invoke();

                if (sunTransform && customSunPosition)
                {
                    sunTransform.rotation = Quaternion.Euler(worldSunPosition);
                }

                if (timeCycle)
                {
                    if (freezeSunPosition)
                    {
                        timeCycle.enabled = true;
                    }

                    timeCycle.onDayStateChanged -= TimeCycle_onDayStateChanged;
                }

                MultiplayerSpawnController.onPlayerInstantiated -= MultiplayerSpawnController_onPlayerInstantiated;

                // The offline car whose ID matches the saved car ID is moved to where the race car
                // stands, and the networked car is destroyed.
                int carID = PlayerInfo.CurrentCarID;
                Transform playerTransform = null;
                for (int i = 0; i < gameController.interactiveCars.Length; i++)
                {
                    var carData = gameController.interactiveCars[i].GetComponent<CarDataHolder>();
                    if (carData.ID == carID)
                    {
                        playerTransform = gameController.interactiveCars[i].transform;
                        break;
                    }
                }

                if (playerTransform && playerCar)
                {
                    playerTransform.position = playerCar.position;
                    playerTransform.rotation = playerCar.rotation;

                    Destroy(playerCar.gameObject);
                }

                gameController.SetPlayerCar(playerTransform.gameObject, false);

                players.Clear();

                // Leaving from READY or later, after the fee was paid, locks re-entry for
                // resetSeconds and delays Reset on the host; leaving earlier resets at once. With
                // resetSeconds 60, leaving at 100 s unlocks at 160 s.
                if (arg is GameState)
                {
                    switch ((GameState)(object)arg)
                    {
                        case GameState.READY:
                        case GameState.COUNTDOWN:
                        case GameState.STARTED:
                        case GameState.FINISHED:

                            host.StartCoroutine(ResetDelayed());

                            unlockTime = Time.unscaledTime + resetSeconds;

                            break;

                        default:

                            Reset();

                            break;
                    }
                }

                break;
        }

        state = newState;
    }

    /// <summary>
    /// Its info parameter is the Photon message, not the race settings. Cars from this client are
    /// skipped because READY registers them, and a player already in players is not added twice.
    /// </summary>
    private void MultiplayerSpawnController_onPlayerInstantiated(GameObject gameObject, PhotonMessageInfo info)
    {
        if (!info.sender.isLocal)
        {
            bool playerExists = false;
            foreach (var item in players)
            {
                if (item.player != null && item.player.Player.ID == info.sender.ID)
                {
                    playerExists = true;
                }
            }

            if (!playerExists)
            {
                var ph = new PlayerHolder();
                InitializePlayer(ref ph, gameObject, info.sender);

                players.Add(ph);
            }
        }
    }

    private void InitializePlayer(ref PlayerHolder racer, GameObject car, PhotonPlayer player)
    {
        InitializePlayerHolder(ref racer, car, true);

        racer.connected = true;

        racer.player = PhotonPlayerHolder.With(player);
        racer.name = racer.player.Nickname;
    }

    /// <summary>
    /// Does nothing in NONE. While connected or connecting it only disconnects, and NONE follows
    /// from the DISCONNECTED event; otherwise it switches to NONE directly.
    /// </summary>
    public void ExitRace(bool reset)
    {
        if (state != GameState.NONE)
        {
            if (PhotonNetwork.connected || PhotonNetwork.connectedAndReady || PhotonNetwork.connecting)
            {
                Disconnect();
            }
            else
            {
                OnGameStateChanged(GameState.NONE, state);
            }
        }
    }

    /// <summary>
    /// Stores the nickname, car ID and serialized tuning on the local Photon player before
    /// connecting; the CONNECTED event then joins the room.
    /// </summary>
    public void OnNicknameEntered()
    {
        multiplayerEvents.onNicknameEntered.Invoke();
        PlayerInfo.Nickname = raceUI.nicknameField.text;

        var playerHolder = PhotonPlayerHolder.With(PhotonNetwork.player);
        playerHolder.Nickname = PlayerInfo.Nickname;
        playerHolder.Car = PlayerInfo.CurrentCarID;
        playerHolder.TuningState = gameController.GetPlayerCar().GetComponent<CarTuningController>().SerrializeTuningState();
        playerHolder.Save();

        AnalyticsEventTracker.Track(FlurryEvent.MULTIPLAYER_RACE_ENTER, new KeyValuePair<string, string>("name", info.raceName));

        Connect(Build.MultiplayerVersion);
    }

    private IEnumerator StartCountDownDelayed()
    {
        yield return new WaitForSeconds(preloaderSeconds);
        OnGameStateChanged(GameState.COUNTDOWN);
    }

    /// <summary>
    /// With countDownSeconds 5 it shows 5, 4, 3, 2, 1 a second apart, then sends StartRace. Every
    /// client sends it, so StartRace checks for COUNTDOWN and the first one to arrive starts the
    /// race.
    /// </summary>
    private IEnumerator UpdateCountDown()
    {
        int curretCountDown = countDownSeconds;

        while (curretCountDown >= 1)
        {
            if (raceUI.countDownText)
            {
                raceUI.countDownText.text = curretCountDown.ToString();
            }

            yield return new WaitForSeconds(1);

            curretCountDown--;
        }

        PhotonNetwork.RPC(photonView, "StartRace", PhotonTargets.AllViaServer, false);
    }

    private IEnumerator HideCountDown()
    {
        yield return new WaitForSeconds(hideCountDownSeconds);
        raceUI.countDownUI.SetActive(false);
    }

    /// <summary>
    /// Works only from NONE; wires the nickname confirm button so its click continues to
    /// OnNicknameEntered.
    /// </summary>
    public void EnterRace()
    {
        Debug.Log("Enter race " + state);

        if (state != GameState.NONE)
            return;

        raceUI.enterNicknameButton.onClick.RemoveAllListeners();
        raceUI.enterNicknameButton.onClick.AddListener(OnNicknameEntered);

        OnGameStateChanged(GameState.ENTERED);
    }

    [PunRPC]
    public void StartCountDown()
    {
        OnGameStateChanged(GameState.COUNTDOWN);
    }

    [PunRPC]
    public void StartRace()
    {
        if (state != GameState.COUNTDOWN)
            return;
        OnGameStateChanged(GameState.STARTED);
    }

    [PunRPC]
    private void OnRoomReady()
    {
        OnGameStateChanged(GameState.READY);
    }

    /// <summary>
    /// A second finish call, or one made outside a running race, is ignored.
    /// </summary>
    public void FinishRace()
    {
        if (state != GameState.STARTED)
            return;

        OnGameStateChanged(GameState.FINISHED);
    }

    /// <summary>
    /// Leaves only from FINISHED, in the same way as ExitRace.
    /// </summary>
    public void EndRace()
    {
        if (state != GameState.FINISHED)
            return;

        if (PhotonNetwork.connected || PhotonNetwork.connectedAndReady || PhotonNetwork.connecting)
        {
            Disconnect();
        }
        else
        {
            OnGameStateChanged(GameState.NONE, state);
        }
    }

    /// <summary>
    /// Fires the initialization events again and returns to NONE, which allows EnterRace.
    /// </summary>
    private void Reset()
    {
        mainEvents.onRaceInitialized.Invoke();
        customEvents.onRaceInitialized.Invoke();

        state = GameState.NONE;
    }

    private IEnumerator ResetDelayed()
    {
        yield return new WaitForSeconds(resetSeconds);
        Debug.Log(gameObject.name + " : " + name + " : Reset");
        Reset();
    }

    /// <summary>
    /// Every leaderboardUpdateTime seconds it ranks racers by totalDistancePassed and fills the
    /// rows. It stops once the local racer finishes, so playerPosition keeps the finishing rank.
    /// </summary>
    private IEnumerator UpdateLeaderboard()
    {
        var dist = new List<float>();

        while (true)
        {
            if (IsRacerFinished(playerRacer.aiController))
                yield break;

            dist.Clear();
            distantions.Clear();

            for (int i = 0; i < players.Count; i++)
            {
                var dis = players[i].aiController.totalDistancePassed;

                // Dictionary keys must be unique, so a tied distance is nudged down by deltaTime
                // times (index + 1), placing that racer just behind.
                if (distantions.ContainsKey(dis))
                {
                    dis -= Time.deltaTime * (i + 1);
                }

                dist.Add(dis);
                distantions.Add(dis, players[i]);
            }

            // Sorted ascending, so reading from the end puts the leader in row 0.
            dist.Sort();

            for (int i = 0; i < dist.Count; i++)
            {
                var tempPLayer = distantions[dist[players.Count - i - 1]];
                bool isLocalPlayer = tempPLayer.player.Player != null && tempPLayer.player.Player.isLocal;

                var lph = leaderboardPlayers[i];

                lph.avatar.sprite = tempPLayer.avatar;
                lph.positionText.text = (i + 1).ToString();
                lph.nameText.text = tempPLayer.name;
                lph.disconnectedImage.gameObject.SetActive(!tempPLayer.connected && !isLocalPlayer);
                lph.positionText.color = isLocalPlayer ? playerTextColor : oppponentsTextColor;
                lph.nameText.color = isLocalPlayer ? playerTextColor : oppponentsTextColor;

                // Gap relative to the local racer: with the local racer at 120, a leader at 150
                // shows -30.0m and a racer at 100 shows 20.0m; the local row shows nothing.
                var distance = playerRacer.aiController.totalDistancePassed - dist[players.Count - i - 1];
                lph.distantionText.text = distance != 0 ? string.Format("{0:0.0}m", distance) : string.Empty;

                if (isLocalPlayer)
                {
                    playerPosition = i;
                }
            }

            yield return new WaitForSeconds(leaderboardUpdateTime);
        }
    }

    /// <summary>
    /// The state parameter is the new day state, not the race state field.
    /// </summary>
    private void TimeCycle_onDayStateChanged(DayTimeCycle.DayState state)
    {
        foreach (var item in players)
        {
            if (item.behaviour)
            {
                item.behaviour.FrontLight(state == DayTimeCycle.DayState.NIGHT);
            }
        }
    }
}
