/*
 * Runs the single-player driving scene. Start restores spawn data, places every interactive car in
 * the garage, picks the player's current car and hooks car, quest, day/night, ad and FPS events to
 * their handlers. The `car` transform is the shared state most methods act on: SetPlayerCar
 * rebinds camera, navigator, map, fuel and pickup events to it, and SetPlayerInCar switches
 * between driving and the on-foot FPS player. Reward-video requests store a pending coin amount,
 * refuel amount or salon car, which OnPlayerWatchedVideo pays out and then clears. Update and
 * FixedUpdate handle keyboard shortcuts, speed-gated buttons, the fuel gauge and distance culling
 * of cars.
 */
using Analytics;
using EVP;
using OG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class GameController3 : MonoBehaviour
{
	/// <summary>
	/// Value of tempCost and tempRefuelValue when no reward of that kind is pending.
	/// </summary>
	private const int TEMP_UNDEFINED = -1;

	/// <summary>
	/// Key under which the spawn position is read from SceneTransaction in Start.
	/// </summary>
	private const string SPAWN_POSITION_TAG = "spawn_pos";

	private const string SPAWN_ROTATION_TAG = "spawn_rotation";

	/// <summary>
	/// Index 0 is the fallback car when the saved car has no garage position. Start needs
	/// CarBehaviour, VehicleStandardInput, GarageHolder and CarDataHolder on each entry.
	/// </summary>
	public GameObject[] interactiveCars = new GameObject[0];

	[Space]
	public GarageController garageController;

	[Space]
	public FPSController fpsPlayer;

	public VehicleCameraController cameraController;

	public NavigationTransform navigator;

	public GPSNavigator mapController;

	public InputManager3 inputManager;

	/// <summary>
	/// Loaded from PlayerPrefs in Start and pushed to the current car's VehicleDamage by
	/// SetPlayerCar and SetCarDamage.
	/// </summary>
	public bool CarDamageEnabled
	{
		get;
		internal set;
	}

	/// <summary>
	/// Fuel component of the current player car, replaced on every SetPlayerCar.
	/// </summary>
	public Gasoline gasoline
	{
		get;
		internal set;
	}

	[Space]
	public bool enableGasoline;

	[Space]
	public bool dynamicMass;

	[Space]
	public UnityEvent onRewardVideoWatched;

	[Space]
	public DayTimeCycle dayTimeCycle;

	public UnityEvent onBecameDay;

	public UnityEvent onBecameNight;

	/// <summary>
	/// Replaced in Start by every Quest found in the scene, so values set in the inspector do not
	/// survive.
	/// </summary>
	public Quest[] quests = new Quest[0];

	/// <summary>
	/// Measured against Time.realtimeSinceStartup, so the delay also runs while the game is paused.
	/// </summary>
	public float resetCarDelaySeconds = 2f;

	public float massValue = 1500f;

	[Range(0f, 60f)]
	[Space]
	public float helpDuration = 5f;

	private bool isPause;

	private GuiController3 guiCtrl;

	private PlayerMoney money;

	private VehicleController vehicleController;

	private CarBehaviour carBehaviour;

	private PickupHolder pickupHolder;

	private Transform car;

	/// <summary>
	/// True while driving, false on foot. It decides which door and enter events change the GUI.
	/// </summary>
	public bool playerInCar
	{
		get;
		internal set;
	}

	private int tempCost = TEMP_UNDEFINED;

	private int tempRefuelValue = TEMP_UNDEFINED;

	private float lastResetTime;

	private SalonCarController tempSalonCar;

	/// <summary>
	/// Car that last reported CAN_ENTER while on foot. SetPlayerInCar(true) switches to it.
	/// </summary>
	private CarBehaviour tempBehaviour;

	private void Start()
	{
		playerInCar = true;
		// timeScale is global and survives scene loads, so a pause left by another scene is
		// cleared here.
		Time.timeScale = 1f;
		guiCtrl = GetComponent<GuiController3>();
		inputManager = GetComponent<InputManager3>();
		CarDamageEnabled = PlayerPrefs.GetInt(Constants.CAR_DAMAGE_PREF, 0) == 1;
		Vector3 startPosition = SceneTransaction.Instance.Pop(SPAWN_POSITION_TAG, Vector3.zero);
		Quaternion spawnRotation = SceneTransaction.Instance.Pop(SPAWN_ROTATION_TAG, Quaternion.Euler(Vector3.zero));
		// Every car reports to the same handler, and all car input starts disabled until a player
		// car is chosen.
		foreach (GameObject interactiveCar in interactiveCars)
		{
			CarBehaviour behaviour = interactiveCar.GetComponent<CarBehaviour>();
			behaviour.onBehaviourEvent += CarBehaviour_onBehaviourEvent;
			interactiveCar.GetComponent<VehicleStandardInput>().enabled = false;
		}
		int currentCarID = PlayerInfo.CurrentCarID;
		for (int i = 0; i < interactiveCars.Length; i++)
		{
			GameObject carGameObject = interactiveCars[i];
			GarageHolder garageHolder = carGameObject.GetComponent<GarageHolder>();
			CarDataHolder carDataHolder = carGameObject.GetComponent<CarDataHolder>();
			// A car with a garage position that differs from its target is moved to the target
			// before being placed.
			if (garageHolder.Position != GarageHolder.POSITION_NONE && garageHolder.Position != garageHolder.targetPosition)
			{
				garageHolder.ApplyTargetPosition();
			}
			garageController.PlaceCarIntoGarage(garageHolder);
			// Example: if CurrentCarID is 7 and car 7 has POSITION_NONE, car 0 becomes the player
			// car and SetPlayerCar writes its ID back. If no car matches, car stays null and later
			// calls that use it throw.
			if (currentCarID == carDataHolder.ID)
			{
				if (garageHolder.Position != GarageHolder.POSITION_NONE)
				{
					SetPlayerCar(carGameObject);
				}
				else
				{
					SetPlayerCar(interactiveCars[0]);
				}
				SetCarControlsActive(true);
			}
			// Network sync is turned off for single play. SetPlayerCar only turns it on when
			// isMultiplayer is true.
			if (carGameObject.GetComponent<PhotonView>())
			{
				carGameObject.GetComponent<PhotonView>().enabled = false;
				carGameObject.GetComponent<NetworkCar>().enabled = false;
			}
		}
		// Missions get the start car only; SetPlayerCar does not pass them a new car.
		foreach (Mission mission in Object.FindObjectsOfType<Mission>())
		{
			mission.SetPlayer(car);
		}
		if (dayTimeCycle)
		{
			dayTimeCycle.onDayStateChanged += DayTimeCycle_onDayStateChanged;
		}
		money = GetComponent<PlayerMoney>();
		if (AdsManager.Instance)
		{
			AdsManager.Instance.OnPlayerReward += OnPlayerWatchedVideo;
		}
		if (fpsPlayer)
		{
			fpsPlayer.onFPSEvent += FpsPlayer_onFPSEvent;
		}
		quests = Object.FindObjectsOfType<Quest>();
		foreach (QuestPart questPart in Object.FindObjectsOfType<QuestPart>())
		{
			Debug.Log(questPart.gameObject.name);
			questPart.onQuestPartComplete += QuestPart_onQuestPartComplete;
		}
	}

	private void OnDestroy()
	{
		if (AdsManager.Instance)
		{
			AdsManager.Instance.OnPlayerReward -= OnPlayerWatchedVideo;
		}
	}

	private void FpsPlayer_onFPSEvent(FPSController.FPSEvent e, FPSController controller)
	{
		Debug.Log("FPSEvent : " + controller.gameObject.name + " : " + e);
	}

	private void DayTimeCycle_onDayStateChanged(DayTimeCycle.DayState state)
	{
		switch (state)
		{
		case DayTimeCycle.DayState.DAY:
			onBecameDay.Invoke();
			break;
		case DayTimeCycle.DayState.NIGHT:
			onBecameNight.Invoke();
			break;
		}
	}

	/// <summary>
	/// Only the first quest with a matching id gets the stage; an unknown id does nothing.
	/// </summary>
	private void QuestPart_onQuestPartComplete(int questId, int partId)
	{
		foreach (Quest quest in quests)
		{
			if (quest.questId == questId)
			{
				quest.OnQuestStageComplete(partId);
				break;
			}
		}
	}

	/// <summary>
	/// Automatic transmission maps to continuous forward and reverse. The analytics call reads
	/// inputManager directly, so it must be assigned.
	/// </summary>
	public void UpdatePlayerInput()
	{
		VehicleStandardInput input = car.GetComponent<VehicleStandardInput>();
		input.enabled = true;
		input.continuousForwardAndReverse = (inputManager != null) ? !inputManager.ManualTransmission : true;
		AnalyticsEventTracker.Track(FlurryEvent.CONTROL_TYPE_SELECTED, new KeyValuePair<string, string>("name", inputManager.ControlType.ToString()));
	}

	/// <summary>
	/// Unbinds the old car first (pickup events, input, fuel) and then binds the new one. Writing
	/// CurrentCarID makes the choice persist when the car has a CarDataHolder.
	/// </summary>
	public void SetPlayerCar(GameObject newCar, bool isMultiplayer = false)
	{
		// Read again from the old car before unsubscribing, so its pickup events are detached.
		pickupHolder = car ? car.GetComponent<PickupHolder>() : null;
		if (pickupHolder)
		{
			pickupHolder.onItemPickup -= OnItemPickedUp;
			pickupHolder.onWeaponPickup -= OnWeaponPickedUp;
		}
		if (car)
		{
			car.GetComponent<VehicleStandardInput>().enabled = false;
			car.GetComponent<Gasoline>().enabled = false;
		}
		car = newCar.transform;
		if (dynamicMass)
		{
			car.GetComponent<Rigidbody>().mass = massValue;
		}
		car.GetComponent<VehicleDamage>().enabled = CarDamageEnabled;
		vehicleController = car.GetComponent<VehicleController>();
		carBehaviour = car.GetComponent<CarBehaviour>();
		gasoline = car.GetComponent<Gasoline>();
		gasoline.enabled = enableGasoline;
		if (car.GetComponent<PhotonView>())
		{
			car.GetComponent<PhotonView>().enabled = isMultiplayer;
			car.GetComponent<NetworkCar>().enabled = isMultiplayer;
		}
		cameraController.target = car;
		cameraController.SetViewConfig(car.GetComponent<VehicleViewConfig>());
		navigator.selfTransform = car;
		mapController.target = car;
		if (inputManager)
		{
			inputManager.Apply();
		}
		// Removing before adding keeps exactly one subscription, even though Start already
		// subscribed every car.
		carBehaviour.onBehaviourEvent -= CarBehaviour_onBehaviourEvent;
		carBehaviour.onBehaviourEvent += CarBehaviour_onBehaviourEvent;
		pickupHolder = car.GetComponent<PickupHolder>();
		if (pickupHolder)
		{
			pickupHolder.onItemPickup += OnItemPickedUp;
			pickupHolder.onWeaponPickup += OnWeaponPickedUp;
		}
		CarDataHolder carDataHolder = car.GetComponent<CarDataHolder>();
		if (carDataHolder)
		{
			PlayerInfo.CurrentCarID = carDataHolder.ID;
		}
	}

	/// <summary>
	/// Hides the picked weapon on the car and shows the rest; with three weapons and id 1, the
	/// states become on, off, on.
	/// </summary>
	private void OnWeaponPickedUp(int id)
	{
		if (fpsPlayer)
		{
			fpsPlayer.SelectWeapon(id);
		}
		if (pickupHolder)
		{
			for (int i = 0; i < pickupHolder.weapons.Length; i++)
			{
				pickupHolder.weapons[i].SetActive(i != id);
			}
		}
	}

	private void OnItemPickedUp(int id)
	{
	}

	/// <summary>
	/// All car weapons become visible again once the player throws the held one.
	/// </summary>
	public void OnWeaponThrown()
	{
		if (fpsPlayer)
		{
			fpsPlayer.OnWeaponThrown();
		}
		if (pickupHolder)
		{
			foreach (GameObject weapon in pickupHolder.weapons)
			{
				weapon.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Needs the current car to carry a PickupHolder, otherwise this throws.
	/// </summary>
	public void OnPlayerEnterWeaponZone()
	{
		pickupHolder.SetWeaponsPickable(true);
	}

	public void OnPlayerExitWeaponZone()
	{
		pickupHolder.SetWeaponsPickable(false);
	}

	/// <summary>
	/// Called before switching cars so the old car stops taking input and burning fuel.
	/// </summary>
	public void DisablePlayerCar()
	{
		gasoline.enabled = false;
		car.GetComponent<VehicleStandardInput>().enabled = false;
	}

	/// <summary>
	/// Each reward kind pays only if its field was set. All three are reset afterwards so a later
	/// reward pays nothing extra. Example: after WatchVideoAndRefuel(30), RefuelBy(30) runs only if
	/// fuel is enabled; otherwise that refuel is dropped.
	/// </summary>
	private void OnPlayerWatchedVideo()
	{
		onRewardVideoWatched.Invoke();
		if (tempCost != TEMP_UNDEFINED)
		{
			AnalyticsEventTracker.Track(FlurryEvent.COIN_REWARD_WATCHED);
			money.AddMoney(tempCost);
		}
		if (tempRefuelValue != TEMP_UNDEFINED && gasoline != null && gasoline.enabled)
		{
			AnalyticsEventTracker.Track(FlurryEvent.REFILL_REWARD_WATCHED);
			gasoline.RefuelBy(tempRefuelValue);
		}
		if (tempSalonCar != null)
		{
			AnalyticsEventTracker.Track(FlurryEvent.SKIP_DELIVERY_REWARD_WATCHED);
			tempSalonCar.OnCarDelivered();
		}
		tempSalonCar = null;
		tempRefuelValue = TEMP_UNDEFINED;
		tempCost = TEMP_UNDEFINED;
	}

	/// <summary>
	/// Events come from any car. Door events act only while driving and enter events only while on
	/// foot. Light and lock events read state from the player's carBehaviour, not from the sender.
	/// </summary>
	private void CarBehaviour_onBehaviourEvent(BehaviourEvent e, CarBehaviour behaviour)
	{
		switch (e)
		{
		case BehaviourEvent.DRIVER_DOOR:
			if (guiCtrl && playerInCar)
			{
				guiCtrl.exitCarGUI.SetActive(true);
				guiCtrl.controlsGUI.SetActive(false);
			}
			break;
		case BehaviourEvent.DRIVER_DOOR_CLOSE:
			if (guiCtrl && playerInCar)
			{
				guiCtrl.exitCarGUI.SetActive(false);
				guiCtrl.controlsGUI.SetActive(true);
			}
			break;
		case BehaviourEvent.CAN_ENTER:
			if (guiCtrl && !playerInCar)
			{
				guiCtrl.enterCarGUI.SetActive(true);
				tempBehaviour = behaviour;
			}
			break;
		case BehaviourEvent.CANNOT_ENTER:
			if (guiCtrl && !playerInCar)
			{
				guiCtrl.enterCarGUI.SetActive(false);
				tempBehaviour = null;
			}
			break;
		case BehaviourEvent.LEFT_BLINKER:
		case BehaviourEvent.LEFT_BLINKER_OFF:
		case BehaviourEvent.RIGHT_BLINKER:
		case BehaviourEvent.RIGHT_BLINKER_OFF:
		case BehaviourEvent.EMERGENCY:
		case BehaviourEvent.EMERGENCY_OFF:
			if (guiCtrl && playerInCar)
			{
				guiCtrl.SetLeftLightActive(carBehaviour.LeftLightActive);
				guiCtrl.SetRightLightActive(carBehaviour.RightLightActive);
				guiCtrl.SetEmergencyActive(carBehaviour.EmergencyActive);
			}
			break;
		case BehaviourEvent.FRONT_LIGHT:
		case BehaviourEvent.FRONT_LIGHT_OFF:
			if (guiCtrl && playerInCar)
			{
				guiCtrl.SetFrontLightActive(carBehaviour.FrontLightActive);
			}
			break;
		case BehaviourEvent.CAR_DOORS_LOCKED:
		case BehaviourEvent.CAR_DOORS_UNLOCKED:
			if (guiCtrl && playerInCar)
			{
				guiCtrl.SetLockButtonActive(carBehaviour.CarDoorsLocked);
			}
			break;
		}
	}

	public void OnPurchaseComplete(Product product)
	{
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason e)
	{
	}

	/// <summary>
	/// Entering switches to the car that offered entry. tempBehaviour is not cleared here, so it
	/// stays set until that car reports CANNOT_ENTER. The map follows the car or the FPS body.
	/// </summary>
	public void SetPlayerInCar(bool value)
	{
		if (tempBehaviour != null && value)
		{
			DisablePlayerCar();
			SetPlayerCar(tempBehaviour.gameObject);
		}
		playerInCar = value;
		SetFPSActive(!playerInCar);
		SetCarControlsActive(playerInCar);
		mapController.target = value ? GetPlayerCar() : fpsPlayer.FPSmain.transform;
	}

	/// <summary>
	/// Exiting places the FPS player at the car's SpawnPlacesHolder spot. Pitch and roll are zeroed
	/// so the player stands upright with the car's heading.
	/// </summary>
	private void SetFPSActive(bool value)
	{
		fpsPlayer.gameObject.SetActive(value);
		if (value)
		{
			SpawnPlacesHolder spawnPlaces = car.GetComponent<SpawnPlacesHolder>();
			fpsPlayer.transform.position = spawnPlaces.playerFPSPlace.position;
			Vector3 eulerAngles = spawnPlaces.playerFPSPlace.eulerAngles;
			eulerAngles.x = eulerAngles.z = 0f;
			fpsPlayer.transform.eulerAngles = eulerAngles;
		}
	}

	/// <summary>
	/// Syncs the light, emergency and lock buttons with carBehaviour, so a player car must be set
	/// before this runs.
	/// </summary>
	private void SetCarControlsActive(bool value)
	{
		cameraController.gameObject.SetActive(value);
		inputManager.enabled = value;
		car.GetComponent<VehicleStandardInput>().enabled = value;
		car.GetComponent<VehicleStandardInput>().continuousForwardAndReverse = (inputManager != null) ? !inputManager.ManualTransmission : true;
		guiCtrl.carControlsGUI.SetActive(value);
		guiCtrl.mainControlsGUI.SetActive(value);
		if (value)
		{
			guiCtrl.exitCarGUI.SetActive(true);
		}
		// Fuel runs only while driving and only if the scene enables gasoline.
		car.GetComponent<Gasoline>().enabled = value && enableGasoline;
		guiCtrl.refuelByVideoButton.interactable = car.GetComponent<Gasoline>().CanRefuelByVideo;
		guiCtrl.SetEmergencyActive(carBehaviour.EmergencyActive);
		guiCtrl.SetFrontLightActive(carBehaviour.FrontLightActive);
		guiCtrl.SetLeftLightActive(carBehaviour.LeftLightActive);
		guiCtrl.SetRightLightActive(carBehaviour.RightLightActive);
		guiCtrl.SetLockButtonActive(carBehaviour.CarDoorsLocked);
	}

	private void Update()
	{
		// Escape toggles pause only while the main canvas is shown. E, Q and C fire only when the
		// matching button is visible.
		if (Input.GetKeyDown(KeyCode.Escape) && guiCtrl.mainCanvas.activeSelf)
		{
			SetTimePaused(!isPause);
		}
		if (Input.GetKeyUp(KeyCode.E) && guiCtrl.enterCarGUI.activeSelf)
		{
			guiCtrl.enterCarGUI.SetActive(false);
			SetPlayerInCar(true);
		}
		if (Input.GetKeyUp(KeyCode.Q) && guiCtrl.exitCarGUI.activeSelf)
		{
			guiCtrl.exitCarGUI.SetActive(false);
			SetPlayerInCar(false);
		}
		if (Input.GetKeyUp(KeyCode.C) && guiCtrl.enterServiceButton.gameObject.activeSelf)
		{
			guiCtrl.enterServiceButton.onClick.Invoke();
		}
		// Reset and gear buttons work only below 1 speed unit; with no vehicleController the speed
		// counts as 0.
		float speed = (vehicleController != null) ? vehicleController.speed : 0f;
		guiCtrl.resetBtn.SetActive(speed < 1f);
		guiCtrl.gearUpButton.interactable = speed < 1f;
		guiCtrl.gearDownButton.interactable = speed < 1f;
		if (gasoline != null && gasoline.enabled)
		{
			Vector3 localScale = guiCtrl.gasIndicator.localScale;
			// Fuel is read on a 0 to 100 scale; 45 gives a bar x-scale of 0.45 and samples the
			// colour gradient at 0.45.
			localScale.x = gasoline.gasoline / 100f;
			guiCtrl.gasIndicator.localScale = localScale;
			Color color = guiCtrl.gasolineColor.Evaluate(gasoline.gasoline / 100f);
			guiCtrl.gasLevelIndicator.color = color;
			guiCtrl.gasLevel.color = color;
		}
	}

	private void FixedUpdate()
	{
		if (cameraController && vehicleController && vehicleController.speed > 0f)
		{
			cameraController.OnCarMoved();
		}
		foreach (GameObject interactiveCar in interactiveCars)
		{
			// Cars more than 200 units from StaticCamera.Position are deactivated, the player car
			// included.
			interactiveCar.SetActive((StaticCamera.Position - interactiveCar.transform.position).magnitude < 200f);
		}
	}

	public void SetTimePaused(bool paused)
	{
		isPause = paused;
		// While Photon is connected or connecting, time and audio keep running and only the pause
		// GUI changes.
		if (PhotonNetwork.connected || PhotonNetwork.connectedAndReady || PhotonNetwork.connecting)
		{
			Time.timeScale = 1f;
			AudioListener.pause = false;
		}
		else
		{
			Time.timeScale = paused ? 0 : 1;
			AudioListener.pause = paused;
		}
		guiCtrl.Pause(paused);
	}

	/// <summary>
	/// Each overload records one pending reward and then requests the video.
	/// </summary>
	public void WatchRewardVideo(int cost)
	{
		tempCost = cost;
		WatchRewardVideo();
	}

	public void WatchVideoAndRefuel(int value)
	{
		tempRefuelValue = value;
		WatchRewardVideo();
	}

	public void WatchRewardVideo(SalonCarController salonCar)
	{
		tempSalonCar = salonCar;
		WatchRewardVideo();
	}

	private void WatchRewardVideo()
	{
		// If the ad can't be shown, pending rewards are dropped and a connection check picks which
		// dialog to show. With no AdsManager, the pending values stay set.
		if (AdsManager.Instance && !AdsManager.Instance.ShowAdsReward())
		{
			tempSalonCar = null;
			tempRefuelValue = TEMP_UNDEFINED;
			tempCost = TEMP_UNDEFINED;
			StartCoroutine(CheckInternetConnection());
		}
	}

	/// <summary>
	/// Holds the car still with full brake and no throttle or steering until OnPlayerReleased.
	/// </summary>
	public void OnPlayerStopped()
	{
		inputManager.enabled = false;
		car.GetComponent<VehicleStandardInput>().enabled = false;
		vehicleController.throttleInput = 0f;
		vehicleController.brakeInput = 1f;
		vehicleController.steerInput = 0f;
	}

	/// <summary>
	/// The video and money release paths both just release the player here.
	/// </summary>
	public void ReleaseByVideo()
	{
		OnPlayerReleased();
	}

	public void OnPlayerReleased()
	{
		inputManager.enabled = true;
		car.GetComponent<VehicleStandardInput>().enabled = true;
		vehicleController.throttleInput = 0f;
		vehicleController.brakeInput = 0f;
		vehicleController.steerInput = 0f;
	}

	public void ReleaseByMoney()
	{
		OnPlayerReleased();
	}

	public void OnBtnHelp()
	{
		guiCtrl.helpMat.enabled = true;
		guiCtrl.helpBtn.SetActive(false);
		// The help button stays hidden until the coroutine restores it.
		StartCoroutine(DisableHelp(helpDuration));
	}

	private IEnumerator DisableHelp(float duration)
	{
		yield return new WaitForSeconds(duration);
		guiCtrl.helpMat.enabled = false;
		guiCtrl.helpBtn.SetActive(true);
	}

	public void OnBtnRestart()
	{
		// Unpausing first makes sure the next scene starts with time and audio running.
		SetTimePaused(false);
		AnalyticsEventTracker.Track(FlurryEvent.RESTART_PRESSED);
		if (AdsManager.Instance)
		{
			AdsManager.Instance.ShowAds(Location.Pause);
		}
		if (PhotonNetwork.connected || PhotonNetwork.connectedAndReady || PhotonNetwork.connecting)
		{
			PhotonNetwork.Disconnect();
		}
		SceneLoader.LoadScene(OGScene.LEVEL_1, true, true);
	}

	public void OnBtnGarage()
	{
		SetTimePaused(false);
		SceneLoader.LoadScene(OGScene.MENU, true, true);
	}

	public void OnBtnMenu()
	{
		SetTimePaused(false);
		if (PhotonNetwork.connected || PhotonNetwork.connectedAndReady || PhotonNetwork.connecting)
		{
			PhotonNetwork.Disconnect();
		}
		AnalyticsEventTracker.Track(FlurryEvent.RETURN_TO_MENU);
		SceneLoader.LoadScene(OGScene.MENU, true, true);
	}

	public void OnBtnContinue()
	{
		SetTimePaused(false);
	}

	public void SetCarDamage(bool damage)
	{
		CarDamageEnabled = damage;
		if (car)
		{
			car.GetComponent<VehicleDamage>().enabled = CarDamageEnabled;
		}
	}

	public void SetManualTransmission(bool manualTransmission)
	{
		inputManager.ManualTransmission = manualTransmission;
	}

	public void SetControlType(int controlType)
	{
		inputManager.ControlType = controlType;
	}

	public void OnBtnResetCar()
	{
		// Example: after a reset at 10 s with a 2 s delay, the next reset is accepted after 12 s.
		if (lastResetTime + resetCarDelaySeconds < Time.realtimeSinceStartup)
		{
			car.GetComponent<VehicleStandardInput>().ResetCar();
			lastResetTime = Time.realtimeSinceStartup;
		}
	}

	public void OnBtnChangeCam()
	{
		cameraController.NextCameraMode();
	}

	public void OnBtnEmergency()
	{
		carBehaviour.Emergency();
		guiCtrl.SetEmergencyActive(carBehaviour.EmergencyActive);
	}

	public void OnBtnLeftLight()
	{
		carBehaviour.LeftLight();
		guiCtrl.SetLeftLightActive(carBehaviour.LeftLightActive);
	}

	public void OnBtnRightLight()
	{
		carBehaviour.RightLight();
		guiCtrl.SetRightLightActive(carBehaviour.RightLightActive);
	}

	public void OnBtnFrontLight()
	{
		carBehaviour.FrontLight();
		guiCtrl.SetFrontLightActive(carBehaviour.FrontLightActive);
	}

	public void OnBtnLock()
	{
		carBehaviour.CarDoorsLock();
		guiCtrl.SetLockButtonActive(carBehaviour.CarDoorsLocked);
	}

	public void OnBtnHorn()
	{
		carBehaviour.Horn();
	}

	public void OnBtnHornUp()
	{
		carBehaviour.HornStop();
	}

	public void OnBtnSirene()
	{
		carBehaviour.Siren();
	}

	public void OnRaceStartButtonClick()
	{
	}

	/// <summary>
	/// Hides the free-coins dialog. A failed request shows the no-connection dialog, and a
	/// successful one shows the no-video dialog.
	/// </summary>
	private IEnumerator CheckInternetConnection()
	{
		WWW www = new WWW("http://google.com");
		yield return www;
		guiCtrl.freeCoinsDialog.SetActive(false);
		if (www.error != null)
		{
			guiCtrl.noConnectionDialog.SetActive(true);
		}
		else
		{
			guiCtrl.noVideoDialog.SetActive(true);
		}
		www.Dispose();
	}

	/// <summary>
	/// Safe to call with no car or no Gasoline, unlike the refuel methods below, which need both.
	/// </summary>
	public void RefuelCar()
	{
		if (car)
		{
			Gasoline carGasoline = car.GetComponent<Gasoline>();
			if (carGasoline)
			{
				carGasoline.SetGasolineFull();
			}
		}
	}

	public void OnBtnRefuel()
	{
		car.GetComponent<Gasoline>().OnBtnRefuel();
	}

	public void RefuelWithCans()
	{
		car.GetComponent<Gasoline>().RefuelWithCans();
	}

	public void OnFreightMissionComplete()
	{
		car.GetComponent<Gasoline>().SetGasolineFull();
	}

	/// <summary>
	/// Shows the siren button, passes the time to the car's police horn and turns on its siren
	/// object if it has one.
	/// </summary>
	public void SirenTaked(float time = 0f)
	{
		guiCtrl.sirenBtn.SetActive(true);
		carBehaviour.SetPoliceHorn(time);
		if (carBehaviour.sirenGO)
		{
			carBehaviour.sirenGO.SetActive(true);
		}
	}

	public Transform GetPlayerCar()
	{
		return car;
	}
}
