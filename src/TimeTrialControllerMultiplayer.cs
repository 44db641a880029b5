/*
 * Runs a networked timed race in which racers collect coins, built on a Photon matchmaker. The
 * player enters, types a nickname and connects, then joins a room sized for opponentsCount+1
 * players. When the room fills, RPCs sent through the server move every client through READY,
 * COUNTDOWN, STARTED and FINISHED. OnGameStateChanged is the one switch that runs each
 * transition's side effects and then stores the new state, and the RPC handlers check the current
 * state before advancing. Coroutines drive the lock timer, countdown, race timer and
 * distance-ranked leaderboard. Going back to NONE restores the sun, swaps the networked car for
 * the local one, and resets either at once or after resetSeconds.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

using OG.OGResources;
using Analytics;
using OG;
using EVP;

public class TimeTrialControllerMultiplayer : PhotonMatchmakerBehaviour
{
    /// <summary>
    /// Inspector description of one race. laps sets when a racer counts as finished, winReward only
    /// appears as the upper bound on the entry card, and rateCost is charged on READY unless free
    /// is set.
    /// </summary>
    [Serializable]
    public class RaceInfo
    {
        public string raceName = "Race";
        public int laps = 1;
        public int winReward = 500;
        public int rateCost = 250;
        public Sprite preview;
        [Space]
        public bool free;
    }
    /// <summary>
    /// Two instances, mainEvents and customEvents, are invoked side by side at each lifecycle
    /// point, so listeners can be split between them.
    /// </summary>
    [Serializable]
    public class Events
    {
        public UnityEvent onRaceInitialized;
        public UnityEvent onRaceEnter;
        public UnityEvent onRaceStart;
        public UnityEvent onRaceEnd;
        public UnityEvent onRaceExit;
    }

    /// <summary>
    /// Raised alongside the lifecycle events at the multiplayer-specific points: nickname entry,
    /// connection, room join, room full, start, end, disconnect and exit.
    /// </summary>
    [Serializable]
    public class MultiplayerEvents
    {
        public UnityEvent onRaceEntered;
        public UnityEvent onNicknameEntered;
        public UnityEvent onConnected;
        public UnityEvent onRoomJoined;
        public UnityEvent onRoomReady;
        public UnityEvent onRaceStart;
        public UnityEvent onRaceEnd;
        public UnityEvent onRaceFailed;
        public UnityEvent onDisconnected;
        public UnityEvent onRaceExit;
    }

    [Serializable]
    public class StringEvent : UnityEvent<string> { }

    /// <summary>
    /// Per-racer record used by the leaderboard and headlight updates. connected is cleared on
    /// PLAYER_DISCONNECTED, but the entry stays in the list so the leaderboard can flag it.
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
    /// Normal progression is NONE, ENTERED, PREPARE, READY, COUNTDOWN, STARTED, FINISHED. NONE is
    /// both the idle state and the exit state.
    /// </summary>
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
        ALL_CARS, EXCLUDE_PLAYER_CAR, ONLY_PLAYER_CAR
    }

    private static string[] RandomNames =
    {
        "Alex",
        "Ben",
        "Dominik",
        "John",
        "Anny",
        "Robert",
        "Lili",
        "Brian"
    };
    
    public RaceInfo info;
    public GameController3 gameController;
    public PlayerMoney money;
    public Transform sunTransform;
    [Space]
    public bool freezeSunPosition;
    public bool customSunPosition;
    public Vector3 sunPosition;
    [Header("Game")]
    public RoomType raceType;
    [Space]
    public Transform spawnPoints;
    [Space]
    public Transform coinsSpawnPoints;
    public Transform coinsContainer;
    public GameObject staticCoin;
    public Transform respawnSections;
    [Space]
    public VehicleCameraController cameraController;
    public MouseOrbitImproved finishCamera;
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
    public Gradient timerColorGradient;
    [Space]
    public StringEvent onRewardChanged;
    [Space]
    public UnityEvent onRaceWin;
    public UnityEvent onRaceFailed;

    /// <summary>
    /// Written only at the end of OnGameStateChanged and in Reset. While it is NONE, matchmaker
    /// events are ignored.
    /// </summary>
    private GameState state;

    /// <summary>
    /// Sun euler angles saved in PREPARE before the custom rotation is applied, and restored in
    /// NONE.
    /// </summary>
    private Vector3 worldSunPosition;
    private DayTimeCycle timeCycle;

    private Transform playerCar;
    private VehicleStandardInput mobileInput;
    /// <summary>
    /// Rebuilt on every leaderboard tick, mapping a distance value to its racer. Because distance
    /// is the key, equal distances are nudged apart before insertion.
    /// </summary>
    private Dictionary<float, PlayerHolder> distantions = new Dictionary<float, PlayerHolder>();
    /// <summary>
    /// One entry per child of the leaderboard container, filled in Awake. It stays empty if there
    /// is no container.
    /// </summary>
    private LeaderboardPlayerHolder[] leaderboardPlayers = new LeaderboardPlayerHolder[0];
    private List<PlayerHolder> players = new List<PlayerHolder>();
    private Dictionary<PhotonPlayer, EVPSmartAICarController> playerControllers = new Dictionary<PhotonPlayer, EVPSmartAICarController>();

    private PlayerHolder playerRacer;
    /// <summary>
    /// Zero-based rank of the local racer from the latest leaderboard tick, so 0 means first place.
    /// </summary>
    private int playerPosition;
    [Space]
    public int opponentsCount = 1;
    public int resetSeconds = 60;
    [Space]
    public int defaultCoinReward = 500;
    public int staticCoinReward = 1000;
    [Space]
    public int raceTime = 60;
    private int countDown;
    public int countDownSeconds = 4;
    public float hideCountDownSeconds = 1f;
    /// <summary>
    /// Coins still on the track, counting the static coin. That is why it starts at
    /// coinsContainer.childCount + 1.
    /// </summary>
    private int coinsCount;
    public float leaderboardUpdateTime = 0.2f;
    /// <summary>
    /// Index into spawnPoints, taken from the room's player count at join time.
    /// </summary>
    private int spawnPosition;
    [Space]
    public float preloaderSeconds = 2f;

    private CoroutineHost host;

    public Color oppponentsTextColor = Color.white;
    public Color playerTextColor = Color.green;

    private int reward;

    private float raceEndTime;
    /// <summary>
    /// Unscaled time before which the race stays locked. It is 0 until an active race is left, so
    /// the race starts out unlocked.
    /// </summary>
    private float unlockTime;

    /// <summary>
    /// Resets the local car's controller, then moves the car to the chosen respawn section. An
    /// out-of-range index such as -1 leaves section pointing at the car itself, so the car only
    /// gets the reset and stays where it is.
    /// </summary>
    public void OnCarRespawn(int sectionIndex)
    {
        playerRacer.aiController.controller.Reset();

        var carTransform = playerRacer.aiController.transform;
        var section = carTransform;

        if (sectionIndex >= 0 && sectionIndex < respawnSections.childCount)
        {
            section = respawnSections.GetChild(sectionIndex);
        }

        carTransform.position = section.position;
        carTransform.rotation = section.rotation;
    }

    /// <summary>
    /// Fills the entry card and rebinds the start and exit buttons. RemoveAllListeners keeps
    /// repeated entries from stacking handlers. With winReward 500 the cost text reads "0 - 500".
    /// </summary>
    public void OnCarEnter()
    {
        holder.raceNameText.text = info.raceName;
        holder.previewImage.sprite = info.preview;
        holder.costText.text = string.Format("{0} - {1}", 0, info.winReward);
        holder.lapsObject.SetActive(info.laps > 1);
        holder.lapsText.text = info.laps.ToString();
        holder.rateCostText.text = info.rateCost.ToString();
        holder.rateCostObject.SetActive(!info.free);
        holder.paymentButton.cost = info.free ? 0 : info.rateCost;

        holder.onStartButtonClick.RemoveAllListeners();
        holder.onStartButtonClick.AddListener(EnterRace);

        raceUI.onExitButtonClick.RemoveAllListeners();
        raceUI.onExitButtonClick.AddListener(() => ExitRace(false));

        // The race is locked while the current unscaled time has not passed unlockTime, which is
        // set when an active race is left.
        if (unlockTime < Time.unscaledTime)
        {
            holder.startButton.SetActive(true);
            holder.lockedObject.SetActive(false);
        }
        else
        {
            holder.startButton.SetActive(false);

            holder.lockedObject.SetActive(true);
            // The coroutine is stored in the field so OnCarExit and the COUNTDOWN state can stop
            // it.
            StartCoroutine(this.lockTimerCoroutine = UpdateLockTimer());
        }
    }

    /// <summary>
    /// Awake assigns an enumerator to this field, so there is always an instance to pass here even
    /// if the lock timer never ran.
    /// </summary>
    public void OnCarExit()
    {
        StopCoroutine(this.lockTimerCoroutine);
    }

    private IEnumerator lockTimerCoroutine;
    /// <summary>
    /// Refreshes the remaining lock time once a second as minutes and seconds. For example, 75.4 s
    /// rounds to 75 and shows "01:15". When time runs out, it swaps the lock panel for the start
    /// button.
    /// </summary>
    private IEnumerator UpdateLockTimer()
    {
        float lockTimer = 0f;

        holder.lockTimerText.text = string.Empty;
        while (unlockTime >= Time.unscaledTime)
        {
            lockTimer = unlockTime - Time.unscaledTime;
            holder.lockTimerText.text = string.Format("{0:00}:{1:00}", Mathf.RoundToInt(lockTimer) / 60, Mathf.RoundToInt(lockTimer) % 60);
            yield return new WaitForSeconds(1f);
        }

        holder.lockedObject.SetActive(false);
        holder.startButton.SetActive(true);
    }

    /// <summary>
    /// Caches the car's AI and behaviour components and resets both controllers. It also mutes the
    /// car's music player and turns the headlights on only when a day cycle exists and it is
    /// currently night.
    /// </summary>
    private void InitializePlayerHolder(ref PlayerHolder racer, GameObject car, bool isRealPlayer)
    {
        racer.aiController = car.GetComponent<EVPSmartAICarController>();
        racer.behaviour = car.GetComponent<CarBehaviour>();

        racer.aiController.Reset();
        racer.aiController.controller.Reset();

        racer.behaviour.musicPlayer.gameObject.SetActive(false);
        racer.behaviour.FrontLight(timeCycle && timeCycle.currentState == DayTimeCycle.DayState.NIGHT);
    }

    /// <summary>
    /// Raises the initialized events and puts the controller into NONE before any race input.
    /// </summary>
    private void Start()
    {
        Reset();
    }

    /// <summary>
    /// Caches the coroutine host that ResetDelayed runs on, and the day cycle on the sun. It also
    /// collects one leaderboard row per container child.
    /// </summary>
    private void Awake()
    {
        this.host = GetComponentInParent<CoroutineHost>();

        if (sunTransform)
        {
            this.timeCycle = this.sunTransform.GetComponent<DayTimeCycle>();
        }

        if (raceUI.leaderboardContainer)
        {
            leaderboardPlayers = new LeaderboardPlayerHolder[raceUI.leaderboardContainer.childCount];
            for (int i = 0; i < raceUI.leaderboardContainer.childCount; i++)
            {
                leaderboardPlayers[i] = raceUI.leaderboardContainer.GetChild(i).GetComponent<LeaderboardPlayerHolder>();
            }
        }

        // Assigning enumerators up front gives StopCoroutine a non-null argument even before these
        // coroutines are first started.
        this.updateLeaderboardCoroutine = UpdateLeaderboard();
        this.lockTimerCoroutine = UpdateLockTimer();
    }
    private void FixedUpdate()
    {
        switch (this.state)
        {
            case GameState.STARTED:
                break;
        }
    }

    /// <summary>
    /// Shows coins left over coins total during the race. The total adds 1 to the container count
    /// for the static coin, so with 4 container coins it starts at "5 / 5".
    /// </summary>
    private void OnGUI()
    {
        if (this.state == GameState.STARTED)
            this.raceUI.detailText.text = string.Format("{0} / {1}", this.coinsCount, this.coinsContainer.childCount + 1);
    }

    /// <summary>
    /// With laps &gt; 0, a racer finishes once its lap count reaches laps; for example, laps 3
    /// finishes at lap 3. With laps 0, it finishes as soon as lap goes above 0. A negative laps
    /// value never finishes.
    /// </summary>
    private bool IsRacerFinished(EVPSmartAICarController racer)
    {
        return (this.info.laps > 0 && racer.lap >= this.info.laps) || (this.info.laps == 0 && racer.lap > this.info.laps);
    }
    /// <summary>
    /// Does nothing in NONE, so connection events only drive the race after EnterRace. The base
    /// handler runs before this class reacts.
    /// </summary>
    protected override void OnMatchmakerEvent<T>(MatchmakerEventType e, T arg)
    {
        if (this.state == GameState.NONE)
            return;

        base.OnMatchmakerEvent<T>(e, arg);

        switch (e)
        {
            case MatchmakerEventType.CONNECTED:
                this.multiplayerEvents.onConnected.Invoke();
                // Room capacity includes the local player. With opponentsCount 3, it asks for a
                // 4-player room.
                this.JoinRace(this.raceType, this.info.raceName, (byte) (this.opponentsCount + 1));
                break;
            case MatchmakerEventType.ROOM_JOINED:
                // Spawn slot follows join order. For example, the third player to join sees
                // playerCount 3 and takes spawn point 2.
                this.spawnPosition = PhotonNetwork.room.playerCount - 1;
                this.players.Clear();
                this.multiplayerEvents.onRoomJoined.Invoke();
                // Re-runs the full-room check for the local player, so the last joiner can trigger
                // room readiness. The state is already past NONE, so the guard at the top lets the
                // call through.
                this.OnMatchmakerEvent<PhotonPlayer>(MatchmakerEventType.PLAYER_CONNECTED, PhotonNetwork.player);
                this.OnGameStateChanged(GameState.PREPARE);
                break;
            case MatchmakerEventType.DISCONNECTED:
            case MatchmakerEventType.CONNECTION_LOST:
                this.multiplayerEvents.onDisconnected.Invoke();
                // Passing the old state lets the NONE branch choose between a delayed and an
                // immediate reset.
                this.OnGameStateChanged(GameState.NONE, this.state);
                break;
            case MatchmakerEventType.FAIL_TO_JOIN_ROOM:
                break;
            case MatchmakerEventType.PLAYER_DISCONNECTED:
                // Marks every entry with the matching player ID as disconnected instead of
                // removing it.
                if (arg is PhotonPlayer)
                {
                    var player = arg as PhotonPlayer;

                    for (int i = 0; i < this.players.Count; i++)
                    {
                        if (this.players[i].player.Player.ID == player.ID)
                        {
                            this.players[i].connected = false;
                        }
                    }
                }
                break;
            case MatchmakerEventType.PLAYER_CONNECTED:
                // Only the master client sends OnRoomReady, and only when the room is full.
                // AllViaServer delivers it to every client, the master included.
                if (PhotonNetwork.inRoom)
                {
                    if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
                    {
                        if (PhotonNetwork.player.isMasterClient)
                        {
                            this.photonView.RPC("OnRoomReady", PhotonTargets.AllViaServer);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Shortcut for transitions that carry no argument.
    /// </summary>
    private void OnGameStateChanged(GameState newState)
    {
        this.OnGameStateChanged<object>(newState, null);
    }

    /// <summary>
    /// Runs the side effects of entering newState and assigns this.state only at the end. Inside
    /// each case, this.state still holds the previous state, which is why callers pass the old
    /// state as arg when leaving to NONE.
    /// </summary>
    private void OnGameStateChanged<T>(GameState newState, T arg)
    {
        Debug.Log(this.gameObject.name + " : Race state changed : " + newState.ToString() + ", arg : " + arg);
        switch (newState)
        {
            case GameState.ENTERED:
                this.mainEvents.onRaceEnter.Invoke();
                this.customEvents.onRaceEnter.Invoke();

                this.multiplayerEvents.onRaceEntered.Invoke();

                this.raceUI.nicknameField.text = PlayerInfo.Nickname;
                break;
            case GameState.PREPARE:
                // Saves the scene sun rotation before applying the race's fixed sun angle, so the
                // NONE branch can restore it.
                if (this.sunTransform && this.customSunPosition)
                {
                    this.worldSunPosition = this.sunTransform.rotation.eulerAngles;
                    this.sunTransform.rotation = Quaternion.Euler(this.sunPosition);
                }

                if (this.timeCycle)
                {
                    if (this.freezeSunPosition)
                        this.timeCycle.enabled = false;

                    // Subscribes headlight switching to day changes. The NONE branch unsubscribes
                    // it.
                    this.timeCycle.onDayStateChanged += TimeCycle_onDayStateChanged;
                }

                // Shows only as many leaderboard rows as the room holds. For example, 1 opponent
                // shows the first 2 rows.
                for (int i = 0; i < this.raceUI.leaderboardContainer.childCount; i++)
                {
                    this.leaderboardPlayers[i].gameObject.SetActive(i < (opponentsCount + 1));
                }

                this.players.Clear();

                // From here until COUNTDOWN or NONE, remote cars spawned through Photon are added
                // to players.
                MultiplayerSpawnController.onPlayerInstantiated += MultiplayerSpawnController_onPlayerInstantiated;
                break;
            case GameState.READY:
                this.multiplayerEvents.onRoomReady.Invoke();
                
                // Spawns a networked copy of the current car at this client's spawn slot. The
                // car's ID indexes Cars.GetAll() to build the resource path under "Cars/".
                var carIndex = gameController.GetPlayerCar().GetComponent<CarDataHolder>().ID;
                var spawnPoint = spawnPoints.GetChild(this.spawnPosition);

                var newCar = PhotonNetwork.Instantiate("Cars/" + Cars.GetAll()[carIndex].name, spawnPoint.position, spawnPoint.rotation, 0);
                this.gameController.SetPlayerCar(newCar, true);

                this.playerCar = this.gameController.GetPlayerCar();
                this.finishCamera.target = this.cameraController.target;

                var player = new PlayerHolder();
                this.InitializePlayer(ref player, newCar, PhotonNetwork.player);
                this.players.Add(player);
                this.playerRacer = player;
                this.mobileInput = this.playerCar.GetComponent<VehicleStandardInput>();
                // Input stays disabled until STARTED. Continuous forward and reverse is on unless
                // the input manager reports manual transmission, or when there is no input
                // manager.
                this.mobileInput.enabled = false;
                this.mobileInput.continuousForwardAndReverse = this.gameController.inputManager != null ? !this.gameController.inputManager.ManualTransmission : true;

                // The master closes the room to new players and starts the countdown on every
                // client.
                if (PhotonNetwork.player.isMasterClient)
                {
                    PhotonNetwork.room.open = false;
                    this.photonView.RPC("StartCountDown", PhotonTargets.AllViaServer);
                }

                this.reward = 0;
                this.coinsCount = this.coinsContainer.childCount + 1;

                // Entry fee is taken when the room is ready, not when the player presses start.
                if (!this.info.free)
                    this.money.GetMoney(this.info.rateCost);

                this.raceUI.lapsUI.SetActive(false);
                this.raceUI.lapsText.text = string.Empty;

                this.raceUI.rewardText.text = this.reward.ToString();

                // The master picks a distinct spawn point for each coin by redrawing until the
                // index is not among the earlier picks. For example, with 3 coins and 5 points,
                // draws of 2, 2, 4, 0 give [2, 4, 0]. This needs at least as many spawn points as
                // coins for the loop to end.
                if (PhotonNetwork.player.isMasterClient)
                {
                    var positions = new int[this.coinsContainer.childCount];
                    var randomPos = 0;

                    for (int i = 0; i < this.coinsContainer.childCount; i++)
                    {
                        do
                        {
                            randomPos = UnityEngine.Random.Range(0, this.coinsSpawnPoints.childCount);
                        }
                        while (positions.Take(i).Contains(randomPos));

                        positions[i] = randomPos;
                    }

                    // Sending the indices to every client places the same coins in the same spots
                    // everywhere.
                    this.photonView.RPC("OnCreateCoins", PhotonTargets.AllViaServer, positions);
                }
                break;
            case GameState.COUNTDOWN:
                // The lock timer is stopped so its UI does not change during the race.
                StopCoroutine(this.lockTimerCoroutine);

                this.countDown = this.countDownSeconds;
                StartCoroutine(this.countDownCoroutine = UpdateCountDown());
                this.raceUI.countDownUI.SetActive(true);

                MultiplayerSpawnController.onPlayerInstantiated -= MultiplayerSpawnController_onPlayerInstantiated;

			    AnalyticsEventTracker.Track(FlurryEvent.MULTIPLAYER_RACE_START, new KeyValuePair<string, string>("name", info.raceName), new KeyValuePair<string, string>("win", playerPosition == 0 ? "yes" : "no"));

                break;
            case GameState.STARTED:
                this.mainEvents.onRaceStart.Invoke();
                this.customEvents.onRaceStart.Invoke();

                this.multiplayerEvents.onRaceStart.Invoke();
                
                // Stops the countdown digits, shows "GO", and hides the countdown panel after
                // hideCountDownSeconds.
                StopCoroutine(this.countDownCoroutine);
                StartCoroutine(HideCountDown());

                if (this.raceUI.countDownText)
                    this.raceUI.countDownText.text = "GO";
                this.mobileInput.enabled = true;

                // Race deadline in unscaled time, read by UpdateRaceTimer.
                this.raceEndTime = Time.unscaledTime + this.raceTime;
                StartCoroutine(UpdateRaceTimer());
                // The enumerator is stored so the FINISHED state can stop the leaderboard.
                StartCoroutine(this.updateLeaderboardCoroutine = UpdateLeaderboard());
                break;
            case GameState.FINISHED:
                // Brings the local car to a stop with zero throttle and full brake, then pays out
                // the coins collected.
                this.mainEvents.onRaceEnd.Invoke();
                this.customEvents.onRaceEnd.Invoke();

                this.multiplayerEvents.onRaceEnd.Invoke();
                this.raceUI.rewardCostText.text = this.reward.ToString();
                this.raceUI.failUI.SetActive(false);
                this.raceUI.successUI.SetActive(true);

                this.mobileInput.enabled = false;
                this.playerRacer.aiController.controller.throttleInput = 0f;
                this.playerRacer.aiController.controller.brakeInput = 1f;

                this.money.AddMoney(this.reward);
                StopCoroutine(this.updateLeaderboardCoroutine);

			    AnalyticsEventTracker.Track(FlurryEvent.MULTIPLAYER_RACE_FINISH, new KeyValuePair<string, string>("name", info.raceName), new KeyValuePair<string, string>("win", playerPosition == 0 ? "yes" : "no"));

                break;
            // Tears down the race: raises the exit events, restores the sun and the day cycle, and
            // drops the spawn subscription.
            case GameState.NONE:
                this.mainEvents.onRaceExit.Invoke();
                this.customEvents.onRaceExit.Invoke();

                this.multiplayerEvents.onRaceExit.Invoke();

                if (this.sunTransform && this.customSunPosition)
                {
                    this.sunTransform.rotation = Quaternion.Euler(this.worldSunPosition);
                }

                if (this.timeCycle)
                {
                    if (this.freezeSunPosition)
                        this.timeCycle.enabled = true;

                    this.timeCycle.onDayStateChanged -= TimeCycle_onDayStateChanged;
                }

                MultiplayerSpawnController.onPlayerInstantiated -= MultiplayerSpawnController_onPlayerInstantiated;

                // Finds the local interactive car matching the current car ID and moves it to the
                // networked car's pose before destroying the networked car.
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

                this.gameController.SetPlayerCar(playerTransform.gameObject, false);
                this.players.Clear();

                // If the race is left from READY through FINISHED, it locks for resetSeconds and
                // resets later on the host. Leaving from ENTERED or PREPARE resets at once. The
                // double cast is needed because the generic T cannot be cast to GameState
                // directly.
                if (arg is GameState)
                {
                    var oldState = (GameState) (object) arg;

                    switch (oldState)
                    {
                        case GameState.READY:
                        case GameState.COUNTDOWN:
                        case GameState.STARTED:
                        case GameState.FINISHED:
                            this.host.StartCoroutine(ResetDelayed());
				            unlockTime = Time.unscaledTime + resetSeconds;
                            break;
                        default:
                            Reset();
                            break;
                    }
                }
                break;
        }
        this.state = newState;
    }

    /// <summary>
    /// Adds one entry per remote sender ID when that sender's car is spawned. The local car is
    /// added separately in READY.
    /// </summary>
    private void MultiplayerSpawnController_onPlayerInstantiated(GameObject gameObject, 
        PhotonMessageInfo info)
    {
        if (!info.sender.isLocal)
        {
            var playerExists = false;

            foreach (var p in this.players)
            {
                if (p.player != null)
                {
                    if (p.player.Player.ID == info.sender.ID)
                    {
                        playerExists = true;
                    }
                }
            }

            if (!playerExists)
            {
                var player = new PlayerHolder();
                this.InitializePlayer(ref player, gameObject, info.sender);
                this.players.Add(player);
            }
        }
    }

    /// <summary>
    /// Fills a racer from its car and Photon player, taking the display name from the player
    /// holder's nickname.
    /// </summary>
    private void InitializePlayer(ref PlayerHolder racer, GameObject car, PhotonPlayer player)
    {
        this.InitializePlayerHolder(ref racer, car, true);
        racer.connected = true;
        racer.player = PhotonPlayerHolder.With(player);
        racer.name = racer.player.Nickname;
    }

    /// <summary>
    /// When connected or connecting, it only disconnects, and the resulting DISCONNECTED event
    /// drives the move to NONE. Otherwise it moves to NONE directly.
    /// </summary>
    public void ExitRace(bool reset)
    {
        if (this.state != GameState.NONE)
        {
            if (PhotonNetwork.connected || PhotonNetwork.connectedAndReady || PhotonNetwork.connecting)
            {
                this.Disconnect();
            }
            else
            {
                this.OnGameStateChanged(GameState.NONE, this.state);
            }
        }
    }
    /// <summary>
    /// Saves the typed nickname, current car ID and serialized tuning state on the local Photon
    /// player holder before connecting. The CONNECTED event then joins the race room.
    /// </summary>
    public void OnNicknameEntered()
    {
        this.multiplayerEvents.onNicknameEntered.Invoke();

        PlayerInfo.Nickname = this.raceUI.nicknameField.text;

        var playerHolder = PhotonPlayerHolder.With(PhotonNetwork.player);
        playerHolder.Nickname = PlayerInfo.Nickname;
        playerHolder.Car = PlayerInfo.CurrentCarID;
        playerHolder.TuningState = gameController.GetPlayerCar().GetComponent<CarTuningController>().SerrializeTuningState();
        playerHolder.Save();

        Connect(Build.MultiplayerVersion);

		AnalyticsEventTracker.Track(FlurryEvent.MULTIPLAYER_RACE_ENTER, new KeyValuePair<string, string>("name", info.raceName));
    }
    private IEnumerator StartCountDownDelayed()
    {
        yield return new WaitForSeconds(this.preloaderSeconds);
        this.OnGameStateChanged(GameState.COUNTDOWN);
    }
    private IEnumerator countDownCoroutine;
    /// <summary>
    /// Shows countDownSeconds down to 1, one per second; with 4 it shows "4", "3", "2", "1" over
    /// about 4 seconds. Each client then sends StartRace, and the state guard in StartRace turns
    /// later copies into no-ops.
    /// </summary>
    private IEnumerator UpdateCountDown()
    {
        for (int i = this.countDownSeconds; i >= 1; i--)
        {
            if (this.raceUI.countDownText)
                this.raceUI.countDownText.text = i.ToString();

            yield return new WaitForSeconds(1f);
        }

        this.photonView.RPC("StartRace", PhotonTargets.AllViaServer);
    }
    /// <summary>
    /// Updates the clock twice a second and colours it by the fraction of time left. For example,
    /// 30 s of a 60 s race evaluates the gradient at 0.5. When time is up, each client sends
    /// FinishRace, and the state guard there drops duplicates.
    /// </summary>
    private IEnumerator UpdateRaceTimer()
    {
        float timer = this.raceEndTime - Time.unscaledTime;

        while (timer >= 0f)
        {
            this.raceUI.timerText.text = string.Format("{0:00}:{1:00}", Mathf.RoundToInt(timer) / 60, Mathf.RoundToInt(timer) % 60);
            this.raceUI.timerText.color = this.timerColorGradient.Evaluate(timer / this.raceTime);

            yield return new WaitForSeconds(0.5f);

            timer = this.raceEndTime - Time.unscaledTime;
        }

        this.photonView.RPC("FinishRace", PhotonTargets.AllViaServer);
    }
    private IEnumerator HideCountDown()
    {
        yield return new WaitForSeconds(this.hideCountDownSeconds);
        this.raceUI.countDownUI.SetActive(false);
    }

    /// <summary>
    /// Only works from NONE. It rebinds the nickname button and moves to ENTERED.
    /// </summary>
    public void EnterRace()
    {
        if (this.state != GameState.NONE)
            return;
        this.raceUI.enterNicknameButton.onClick.RemoveAllListeners();
        this.raceUI.enterNicknameButton.onClick.AddListener(OnNicknameEntered);
        this.OnGameStateChanged(GameState.ENTERED);
    }

    [PunRPC]
    public void OnCreateCoins(int[] positions)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            var t = this.coinsContainer.GetChild(i);
            t.position = this.coinsSpawnPoints.GetChild(positions[i]).position;
            t.gameObject.SetActive(true);
        }

        this.staticCoin.SetActive(true);
    }

    [PunRPC]
    public void StartCountDown()
    {
        this.OnGameStateChanged(GameState.COUNTDOWN);
    }

    [PunRPC]
    public void StartRace()
    {
        if (this.state != GameState.COUNTDOWN)
            return;
        this.OnGameStateChanged(GameState.STARTED);
    }

    [PunRPC]
    private void OnRoomReady()
    {
        this.OnGameStateChanged(GameState.READY);
    }

    [PunRPC]
    public void FinishRace()
    {
        if (this.state != GameState.STARTED)
            return;
        this.OnGameStateChanged(GameState.FINISHED);
    }
    /// <summary>
    /// Leaving after a finish uses the same path as ExitRace: disconnect when connected, otherwise
    /// move to NONE directly.
    /// </summary>
    public void EndRace()
    {
        if (this.state != GameState.FINISHED)
            return;
        if (PhotonNetwork.connected || PhotonNetwork.connectedAndReady || PhotonNetwork.connecting)
        {
            this.Disconnect();
        }
        else
        {
            this.OnGameStateChanged(GameState.NONE, this.state);
        }
    }
    
    /// <summary>
    /// Raises the initialized events and returns to NONE, after which EnterRace is accepted again.
    /// </summary>
    private void Reset()
    {
        this.mainEvents.onRaceInitialized.Invoke();
        this.customEvents.onRaceInitialized.Invoke();

        this.state = GameState.NONE;
    }
    private IEnumerator ResetDelayed()
    {
        yield return new WaitForSeconds(this.resetSeconds);
        Debug.Log(this.gameObject.name + " : " + this.name + " : Reset");
        this.Reset();
    }

    private IEnumerator updateLeaderboardCoroutine;
    /// <summary>
    /// Until the local racer finishes, it ranks all racers by distance traveled. Duplicate
    /// distances are nudged down by deltaTime*(i+1); for example, two racers at 120.0 with
    /// deltaTime 0.02 give 120.0 and 119.96. The list is sorted ascending and read from the end, so
    /// row 0 is the racer furthest ahead.
    /// </summary>
    private IEnumerator UpdateLeaderboard()
    {
        var dist = new List<float>();
        var pos = 0;

        while (!IsRacerFinished(playerRacer.aiController))
        {
            dist.Clear();
            this.distantions.Clear();
            for (int i = 0; i < this.players.Count; i++)
            {
                var value = this.players[i].aiController.totalDistancePassed;
                if (distantions.ContainsKey(value))
                {
                    value -= Time.deltaTime * (i + 1);
                }
                dist.Add(value);
                this.distantions.Add(value, this.players[i]);
            }
            dist.Sort();

            for (int i = 0; i < dist.Count; i++)
            {
                var tempPLayer = this.distantions[dist[this.players.Count - i - 1]];
                var isLocalPlayer = tempPLayer.player.Player != null && tempPLayer.player.Player.isLocal;
                var lph = this.leaderboardPlayers[i];

                lph.avatar.sprite = tempPLayer.avatar;
                lph.positionText.text = (i + 1).ToString();
                lph.nameText.text = tempPLayer.name;
                lph.disconnectedImage.gameObject.SetActive(!tempPLayer.connected && !isLocalPlayer);

                lph.positionText.color = isLocalPlayer ? playerTextColor : oppponentsTextColor;
                lph.nameText.color = isLocalPlayer ? playerTextColor : oppponentsTextColor;

                // Gap measured from the local racer: positive for racers behind, negative for
                // racers ahead. It is blank on the local racer's own row, where the gap is zero.
                var distance = this.playerRacer.aiController.totalDistancePassed - dist[this.players.Count - i - 1];
                lph.distantionText.text = distance != 0f ? string.Format("{0:0.0}m", distance) : string.Empty;

                if (isLocalPlayer)
                {
                    playerPosition = i;
                }
            }

            yield return new WaitForSeconds(this.leaderboardUpdateTime);
        }
    }

    /// <summary>
    /// Adds the static coin reward and broadcasts index coinsContainer.childCount, which
    /// OnCoinCaptured treats as the static coin.
    /// </summary>
    public void OnStaticCoinCapture()
    {
        this.reward += this.staticCoinReward;
        this.onRewardChanged.Invoke(this.reward.ToString());
        this.coinsCount--;

        this.photonView.RPC("OnCoinCaptured", PhotonTargets.All, this.coinsContainer.childCount);
    }

    /// <summary>
    /// Adds the regular coin reward and broadcasts the captured coin's container index to every
    /// client.
    /// </summary>
    public void OnCoinCapture(int index)
    {
        this.reward += this.defaultCoinReward;
        this.onRewardChanged.Invoke(this.reward.ToString());
        this.coinsCount--;

        this.photonView.RPC("OnCoinCaptured", PhotonTargets.All, index);
    }

    [PunRPC]
    public void OnCoinCaptured(int index)
    {
        if (index < this.coinsContainer.childCount)
        {
            this.coinsContainer.GetChild(index).gameObject.SetActive(false);
        }
        else
        {
            this.staticCoin.SetActive(false);
        }
        this.CalculateAvailableCoins();
    }

    /// <summary>
    /// Counts active container coins plus the static coin if it is active. This overwrites the
    /// decrement made by the capture methods.
    /// </summary>
    private void CalculateAvailableCoins()
    {
        var result = 0;
        for (int i = 0; i < this.coinsContainer.childCount; i++)
        {
            if (this.coinsContainer.GetChild(i).gameObject.activeSelf)
                result++;
        }

        if (this.staticCoin.activeSelf)
            result++;

        this.coinsCount = result;
    }

    /// <summary>
    /// Turns headlights on for every racer with a behaviour component when night begins, and off
    /// otherwise.
    /// </summary>
    private void TimeCycle_onDayStateChanged(DayTimeCycle.DayState state)
    {
        foreach (var p in this.players)
        {
            if (p.behaviour)
            {
                p.behaviour.FrontLight(state == DayTimeCycle.DayState.NIGHT);
            }
        }
    }

    /// <summary>
    /// Joins race type, race name and opponent count with underscores; race name "Race" with 1
    /// opponent gives "&lt;type&gt;_Race_1".
    /// </summary>
    private string GetPrefsTag()
    {
        return string.Format("{0}_{1}_{2}", this.raceType, this.info.raceName, this.opponentsCount);
    }
}
