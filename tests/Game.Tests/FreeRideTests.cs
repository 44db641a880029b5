/*
 * Drives the level-1 free-ride scene frame by frame and checks what the player sees and can do:
 * which car is theirs, the car and GUI buttons, touch and keyboard driving, pause and leaving,
 * going on foot, weapons, fuel, reward videos, the gas station, speed zones and the siren. Most
 * tests build the level through Level or FuelLevel, change the controller before the first frame,
 * then advance frames and assert on GameObjects, PlayerPrefs and static state. The small helpers
 * below make objects, colliders, key presses and event fields that the tests need. Most tests end
 * with NoExceptions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EVP;
using OG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Level 1 free ride (issue 6): the player's car, its controls, pause, on foot, fuel, reward videos and police.
    public class FreeRideTests : HostTest
    {
        // Level 1 with the player's car carId; setup runs before the first frame (before GameController3.Start).
        static GameController3 Level(int carId = 1, Action<GameController3> setup = null)
        {
            // The car id is written before the scene is built, so the controller reads it when it
            // chooses the player's car on its first frame.
            PlayerInfo.CurrentCarID = carId;
            // Registers two cars under indices 0 and 1. Tests then expect car 0 at (-3,0,0) and
            // car 1 at (3,0,0).
            Scenes.Car(0, "Sedan");
            Scenes.Car(1, "Pickup");
            GameController3 gc = Scenes.Level1();
            if (setup != null)
            {
                setup(gc);
            }
            // One frame runs the Start methods, so anything setup changed is already in place when
            // the level chooses and places the player's car.
            UnityHost.Frame();
            return gc;
        }

        static GuiController3 Gui(GameController3 gc) => gc.GetComponent<GuiController3>();

        static CarBehaviour Behaviour(GameController3 gc) => gc.GetPlayerCar().GetComponent<CarBehaviour>();

        /// <summary>
        /// Fills each public field of type exactly UnityEvent that is still null on a component
        /// made in code. The tests can then call AddListener or Invoke on it. Fields of other event
        /// types are skipped.
        /// </summary>
        static T Events<T>(T c) where T : Component
        {
            foreach (FieldInfo f in typeof(T).GetFields())
            {
                if (f.FieldType == typeof(UnityEvent) && f.GetValue(c) == null)
                {
                    f.SetValue(c, new UnityEvent());
                }
            }
            return c;
        }

        static GameObject Go(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            // With worldPositionStays false the new object keeps its zero local position, so it
            // sits at the parent's origin. A null parent leaves it at the scene root.
            go.transform.SetParent(parent, false);
            return go;
        }

        // The car's collider tagged Player, as physics hands it to triggers.
        static Collider PlayerCollider(Transform car)
        {
            GameObject go = Go("Collider", car);
            go.tag = Constants.PLAYER_TAG;
            return go.AddComponent<BoxCollider>();
        }

        /// <summary>
        /// The key is held for one frame and then released for one frame, so code that checks for a
        /// key going down sees exactly one press.
        /// </summary>
        static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            UnityHost.Frame();
            Input.SetKey(key, false);
            UnityHost.Frame();
        }

        // The ads manager the Menu keeps across scenes (as example/Scenes.cs Menu() makes it).
        static void Ads()
        {
            AdsManager ads = new GameObject("AdsManager").AddComponent<AdsManager>();
            // The ids are written only to the fields ending in _GP, which match the market set
            // here.
            ads.market = Market.GooglePlay;
            ads.adcolonyAppId_GP = ads.unityadsGameId_GP = "example";
            ads.adcolonyZone_GP = "zone";
            ads.adcolonyZoneV4VC_GP = ads.unityadsZoneV4VC_GP = "rewardedVideo";
        }

        [Fact]
        public void LevelStartMakesTheCurrentCarThePlayersCar()
        {
            // A saved damage setting of 1 must switch the car's VehicleDamage on as the level
            // starts.
            PlayerPrefs.SetInt(Constants.CAR_DAMAGE_PREF, 1);
            GameController3 gc = Level(1, g =>
            {
                g.enableGasoline = true;
                // Network components on the player's car must end up disabled when there is no
                // connection.
                g.interactiveCars[1].AddComponent<PhotonView>();
                g.interactiveCars[1].AddComponent<NetworkCar>();
            });
            GameObject car = gc.interactiveCars[1];
            Assert.Same(car.transform, gc.GetPlayerCar());
            Assert.Same(car.transform, gc.cameraController.target);
            Assert.Same(car.transform, gc.mapController.target);
            Assert.Equal(new Vector3(3f, 0f, 0f), car.transform.position);
            Assert.Equal(new Vector3(-3f, 0f, 0f), gc.interactiveCars[0].transform.position);
            Assert.True(car.GetComponent<VehicleStandardInput>().enabled && gc.inputManager.enabled);
            Assert.False(gc.interactiveCars[0].GetComponent<VehicleStandardInput>().enabled);
            Assert.True(gc.gasoline.enabled && Gui(gc).carControlsGUI.activeSelf && !gc.navigator.navigatorObject.activeSelf);
            Assert.False(car.GetComponent<PhotonView>().enabled || car.GetComponent<NetworkCar>().enabled);
            // The damage setting saved by the level's settings (ToggleCarDamage) holds from the start.
            Assert.True(car.GetComponent<VehicleDamage>().enabled);
            gc.SetCarDamage(false);
            Assert.False(car.GetComponent<VehicleDamage>().enabled);
            NoExceptions();
        }

        [Fact]
        public void ACarWithoutGaragePlaceFallsBackToTheFirstAndMisplacedCarsGoToTheirTarget()
        {
            // Car 1 has no garage place (-1), so the level falls back to car 0. Car 0's saved
            // place of 1 is expected to be rewritten to 0, and the car is expected at its own spot
            // (-3,0,0).
            PlayerPrefs.SetInt("garage_position_1", -1);
            PlayerPrefs.SetInt("garage_position_0", 1);
            GameController3 gc = Level(1);
            Assert.Same(gc.interactiveCars[0].transform, gc.GetPlayerCar());
            Assert.Equal(0, PlayerInfo.CurrentCarID);
            Assert.Equal(0, PlayerPrefs.GetInt("garage_position_0"));
            Assert.Equal(new Vector3(-3f, 0f, 0f), gc.GetPlayerCar().position);
            Assert.True(gc.GetPlayerCar().GetComponent<VehicleStandardInput>().enabled);
            NoExceptions();
        }

        [Fact]
        public void CarButtonsSwitchTheCarAndTheGuiFollows()
        {
            GameController3 gc = Level();
            GuiController3 gui = Gui(gc);
            CarBehaviour cb = Behaviour(gc);
            List<bool> unlocked = new List<bool>();
            // Records every value the lock event passes. A single lock should add exactly one
            // false.
            cb.carLockEvent.AddListener(unlocked.Add);
            gc.OnBtnFrontLight();
            Assert.True(cb.frontLights.activeSelf && gui.frontLightActive.activeSelf);
            gc.OnBtnLeftLight();
            Assert.True(cb.leftLight.activeSelf && gui.leftLightActive.activeSelf);
            gc.OnBtnRightLight();
            Assert.True(cb.rightLight.activeSelf && gui.rightLightActive.activeSelf && !cb.leftLight.activeSelf && !gui.leftLightActive.activeSelf);
            gc.OnBtnEmergency();
            // Emergency turns both side lights on but shows only the emergency indicator. The
            // single-side indicators go off.
            Assert.True(cb.leftLight.activeSelf && cb.rightLight.activeSelf && gui.emergencyActive.activeSelf);
            Assert.False(gui.leftLightActive.activeSelf || gui.rightLightActive.activeSelf);
            gc.OnBtnLock();
            Assert.True(cb.CarDoorsLocked && gui.lockActive.activeSelf);
            Assert.Equal(new[] { false }, unlocked);
            gc.OnBtnHorn();
            Assert.True(cb.audioSource.isPlaying && cb.audioSource.loop);
            gc.OnBtnHornUp();
            Assert.False(cb.audioSource.isPlaying);
            // After a single honk, 31 frames pass before the next press, and that press must log
            // HORN.
            cb.HornSingle();
            UnityHost.Frames(31);
            Assert.Contains("HORN", Logged(gc.OnBtnHorn));
            gc.OnBtnChangeCam();
            UnityHost.Frame();
            Assert.Equal(1, gc.cameraController.mode);
            Assert.Equal(gc.GetPlayerCar().position, gc.cameraController.transform.position);
            // The car's own events (scene triggers, door buttons) move the GUI too.
            cb.FrontLight();
            cb.ShareBehaviourEvent(BehaviourEvent.DRIVER_DOOR);
            Assert.False(gui.frontLightActive.activeSelf || gui.controlsGUI.activeSelf);
            Assert.True(gui.exitCarGUI.activeSelf);
            cb.ShareBehaviourEvent(BehaviourEvent.DRIVER_DOOR_CLOSE);
            Assert.True(gui.controlsGUI.activeSelf);
            int service = 0;
            gui.enterServiceButton.onClick.AddListener(() => service++);
            // Pressing C must act like a click on the service button.
            Press(KeyCode.C);
            Assert.Equal(1, service);
            VehicleStandardInput input = gc.GetPlayerCar().GetComponent<VehicleStandardInput>();
            gc.SetManualTransmission(false);
            Assert.True(input.continuousForwardAndReverse);
            NoExceptions();
        }

        [Fact]
        public void TouchControlsOfTheChosenTypeDriveThePlayersCarInTheGearTheButtonsSet()
        {
            // The input type is static. Choosing it before the level loads decides which touch
            // prefab is spawned.
            InputManager.CurrentInputType = InputType.VISUAL_WHEEL_RIGHT;
            GameController3 gc = Level(1);
            InputManager3 manager = gc.inputManager;
            VehicleMobileInput wheel = manager.mobileInput;
            Assert.Equal("VISUAL_WHEEL_RIGHT(Clone)", wheel.name);
            Assert.Same(gc.interactiveCars[1].GetComponent<VehicleController>(), wheel.target);
            // With throttle but no drive gear chosen, the car must not move.
            wheel.ThrottleInput = 1f;
            UnityHost.Frames(10);
            Assert.Equal(0f, wheel.target.speed);
            // Three gear-up clicks are expected to reach D, and then the car picks up speed. One
            // gear-down from D gives N.
            for (int i = 0; i < 3; i++)
            {
                Gui(gc).gearUpButton.onClick.Invoke();
            }
            UnityHost.Frames(30);
            Assert.True(wheel.TransInput == VehicleMobileInput.Transmission.D && wheel.target.speed > 1f);
            Gui(gc).gearDownButton.onClick.Invoke();
            Assert.Equal(VehicleMobileInput.Transmission.N, wheel.TransInput);
            // Changing the player's car must move the same touch control onto the new car's
            // VehicleController.
            gc.SetPlayerCar(gc.interactiveCars[0]);
            UnityHost.Frame();
            Assert.Same(gc.interactiveCars[0].GetComponent<VehicleController>(), wheel.target);
            // Arrows chosen in the level's settings: the wheel gives way to the arrows, which the menu shows too.
            gc.SetControlType(1);
            UnityHost.Frame();
            Assert.Equal("ARROWS_LEFT(Clone)", manager.inputContainer.transform.GetChild(0).name);
            Assert.Same(manager.inputContainer.transform.GetChild(0).GetComponent<VehicleMobileInput>(), manager.mobileInput);
            // Only one child must be left, so the wheel is replaced by the arrows, not added
            // beside them.
            Assert.Equal(1, manager.inputContainer.transform.childCount);
            Assert.Equal(InputType.ARROWS_LEFT, InputManager.CurrentInputType);
            NoExceptions();
        }

        [Fact]
        public void ResetCarWaitsForItsCooldown()
        {
            GameController3 gc = Level();
            Transform car = gc.GetPlayerCar();
            // The first reset comes 130 frames after the start. A second call one frame later is
            // ignored, so after 60 frames the car has settled to y=0.5.
            UnityHost.Frames(130);
            gc.OnBtnResetCar();
            UnityHost.Frame();
            gc.OnBtnResetCar();
            UnityHost.Frames(60);
            Assert.Equal(0.5f, car.position.y, 3);
            // Another 70 frames pass the cooldown, so this reset lifts the car back to y=1.
            UnityHost.Frames(70);
            gc.OnBtnResetCar();
            UnityHost.Frame();
            Assert.Equal(1f, car.position.y, 3);
            NoExceptions();
        }

        [Fact]
        public void PauseStopsTimeAndSoundOfflineAndMenuLeavesThroughThePreloader()
        {
            List<string> loaded = new List<string>();
            // Records each scene name as it loads. The expected order shows that Menu is reached
            // through Preview.
            Scenes.RegisterAll(loaded.Add);
            PlayerPrefs.SetFloat("gasoline", 50f);
            SceneManager.LoadScene((int)OGScene.LEVEL_1);
            UnityHost.Frames(2);
            GameController3 gc = Object.FindObjectOfType<GameController3>();
            GuiController3 gui = Gui(gc);
            // Refuelling raises the saved 50 to 100, and this must still hold after leaving.
            gc.RefuelCar();
            gc.OnBtnHelp();
            Assert.True(gui.helpMat.enabled);
            Press(KeyCode.Escape);
            Assert.True(Time.timeScale == 0f && AudioListener.pause && gui.pausePanel.activeSelf);
            // Time is stopped, so 400 frames of pause must not close the help.
            UnityHost.Frames(400);
            Assert.True(gui.helpMat.enabled && !gui.helpBtn.activeSelf);
            gc.OnBtnContinue();
            Assert.True(Time.timeScale == 1f && !AudioListener.pause && !gui.pausePanel.activeSelf);
            // After continuing, 300 running frames close the help and bring back its button.
            UnityHost.Frames(300);
            Assert.True(!gui.helpMat.enabled && gui.helpBtn.activeSelf);
            gc.OnBtnMenu();
            UnityHost.Frames(3);
            Assert.Equal(new[] { "Level1", "Preview", "Menu" }, loaded);
            // The fuel bought stays: the other cars' Gasoline (off) does not overwrite it on leaving.
            Assert.Equal(100f, PlayerPrefs.GetFloat("gasoline"));
            NoExceptions();
        }

        [Theory]
        [InlineData("OnBtnRestart", "Level1", false)]
        [InlineData("OnBtnGarage", "Menu", true)]
        [InlineData("OnBtnMenu", "Menu", false)]
        public void OnlineTimeRunsOnAndLeavingDisconnectsWhereTheButtonSays(string button, string scene, bool stillConnected)
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene((int)OGScene.LEVEL_1);
            // Once connected, pausing only shows the panel: time scale and audio keep running.
            PhotonNetwork.ConnectUsingSettings("1");
            UnityHost.Frames(2);
            GameController3 gc = Object.FindObjectOfType<GameController3>();
            gc.SetTimePaused(true);
            Assert.True(Time.timeScale == 1f && !AudioListener.pause && Gui(gc).pausePanel.activeSelf);
            // Calls the button method by name. Restart and Menu must disconnect, while Garage
            // keeps the connection.
            typeof(GameController3).GetMethod(button).Invoke(gc, null);
            Assert.Equal(stillConnected, PhotonNetwork.connected);
            UnityHost.Frames(3);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            NoExceptions();
        }

        [Fact]
        public void LeavingTheCarPutsThePlayerOnFootAndEnteringAnotherMakesItThePlayersCar()
        {
            // The on-foot spot is (-2,0,0) relative to car 1 at (3,0,0), so leaving the car must
            // put the walker at (1,0,0).
            GameController3 gc = Level(1, g => g.interactiveCars[1].GetComponent<SpawnPlacesHolder>().playerFPSPlace.localPosition = new Vector3(-2f, 0f, 0f));
            FPSController fps = gc.fpsPlayer;
            GameObject mine = gc.interactiveCars[1], other = gc.interactiveCars[0];
            Press(KeyCode.Q);
            Assert.True(fps.gameObject.activeSelf);
            Assert.Equal(new Vector3(1f, 0f, 0f), fps.transform.position);
            Assert.False(mine.GetComponent<VehicleStandardInput>().enabled || gc.inputManager.enabled || gc.cameraController.gameObject.activeSelf);
            Assert.Same(fps.FPSmain.transform, gc.mapController.target);
            // Holding Vertical for 60 frames must walk the player 3 units along z, to (1,0,3).
            Input.SetAxis("Vertical", 1f);
            UnityHost.Frames(60);
            Input.SetAxis("Vertical", 0f);
            Assert.True(fps.FPSmain.transform.position == new Vector3(1f, 0f, 3f));
            // CAN_ENTER from the other car shows the enter button. E then makes car 0 the player's
            // car and sets CurrentCarID to 0.
            other.GetComponent<CarBehaviour>().ShareBehaviourEvent(BehaviourEvent.CAN_ENTER);
            Assert.True(Gui(gc).enterCarGUI.activeSelf);
            Press(KeyCode.E);
            Assert.Same(other.transform, gc.GetPlayerCar());
            Assert.Same(other.transform, gc.cameraController.target);
            Assert.Equal(0, PlayerInfo.CurrentCarID);
            Assert.True(other.GetComponent<VehicleStandardInput>().enabled && gc.cameraController.gameObject.activeSelf);
            Assert.False(mine.GetComponent<VehicleStandardInput>().enabled || fps.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void WeaponsPickedUpInTheZoneReachThePlayerOnFoot()
        {
            FPSController fps = null;
            PickupHolder holder = null;
            GameController3 gc = Level(1, g =>
            {
                // Both the walker and the car's PickupHolder get the weapons Bat and Pipe under
                // matching indices, so a pickup by index can be mirrored.
                fps = g.fpsPlayer = Go("FPS").AddComponent<FPSController>();
                fps.FPSmain = fps.gameObject;
                fps.weapons = new[] { Go("Bat", fps.transform), Go("Pipe", fps.transform) };
                holder = g.interactiveCars[1].AddComponent<PickupHolder>();
                holder.weapons = new[] { Go("Bat", holder.transform), Go("Pipe", holder.transform) };
            });
            // Outside the weapon zone a pickup must not reach the player (Weapon stays -1).
            holder.PickupWeapon(1);
            Assert.Equal(-1, fps.Weapon);
            gc.OnPlayerEnterWeaponZone();
            // Inside the zone, picking weapon 1 shows it on the walker and hides it in the holder.
            // Weapon 0 stays in the holder.
            holder.PickupWeapon(1);
            Assert.True(fps.weapons[1].activeSelf && !fps.weapons[0].activeSelf);
            Assert.True(holder.weapons[0].activeSelf && !holder.weapons[1].activeSelf);
            // Throwing returns the weapon to the holder and clears the player's weapon.
            gc.OnWeaponThrown();
            Assert.Equal(-1, fps.Weapon);
            Assert.True(holder.weapons[1].activeSelf && !fps.weapons[1].activeSelf);
            gc.OnPlayerExitWeaponZone();
            holder.PickupWeapon(0);
            Assert.Equal(-1, fps.Weapon);
            NoExceptions();
        }

        static GameController3 FuelLevel(float gasoline)
        {
            PlayerPrefs.SetFloat("gasoline", gasoline);
            return Level(1, g =>
            {
                g.enableGasoline = true;
                // A red-to-green gradient lets the fuel colour be checked against Color.Lerp of
                // gasoline/100.
                Gui(g).gasolineColor.SetKeys(new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) }, new GradientAlphaKey[0]);
            });
        }

        [Fact]
        public void FuelIsUsedKeptInPrefsAndBelowTheThresholdTheThrottleIsBlocked()
        {
            GameController3 gc = FuelLevel(80f);
            GuiController3 gui = Gui(gc);
            Gasoline gas = gc.gasoline;
            VehicleController vehicle = gc.GetPlayerCar().GetComponent<VehicleController>();
            // Settings for the trace: 80 at the start, 30 frames of throttle, 65 left (15 used).
            // 65/100 gives the 0.65 indicator scale. After 60 more frames the fuel is 65-30=35,
            // which is below the threshold of 50, so the throttle drops to 0.
            gas.speedOfUse = 30f;
            gas.threshold = 50f;
            // Driven by the keyboard, which the fuel blocks: the touch controls are off.
            gc.inputManager.mobileInput.enabled = false;
            Input.SetAxis("Vertical", 1f);
            UnityHost.Frames(30);
            Assert.Equal(65f, gas.gasoline, 0);
            Assert.Equal(0.65f, gui.gasIndicator.localScale.x, 2);
            Assert.Equal(Color.Lerp(Color.red, Color.green, gas.gasoline / 100f).r, gui.gasLevel.color.r, 1);
            Assert.Equal(1f, vehicle.throttleInput, 2);
            UnityHost.Frames(60);
            Assert.Equal(0f, vehicle.throttleInput);
            // Taking the player out of the car saves the current fuel to PlayerPrefs.
            gc.DisablePlayerCar();
            Assert.Equal(gas.gasoline, PlayerPrefs.GetFloat("gasoline"));
            gc.RefuelCar();
            Assert.Equal(100f, PlayerPrefs.GetFloat("gasoline"));
            gas.gasoline = 10f;
            // A finished freight mission fills the tank to 100 from 10.
            gc.OnFreightMissionComplete();
            Assert.Equal(100f, gas.gasoline);
            NoExceptions();
        }

        [Fact]
        public void GasStationFillsAnOpenedTankAndAPistolDrivenAwayIsThrownOut()
        {
            GameController3 gc = FuelLevel(20f);
            CarBehaviour cb = Behaviour(gc);
            GameObject station = Go("GasStation");
            GasStation gs = Events(station.AddComponent<GasStation>());
            gs.staticPistol = Go("Pistol").transform;
            gs.thrownPistol = Go("ThrownPistol").transform;
            gs.pistolPlace = Go("PistolPlace", station.transform).transform;
            gs.pistolInteractive = Go("PistolInteractive", station.transform);
            gs.gameCtrl = gc;
            gs.guiCtrl = Gui(gc);
            // The trigger's place starts hidden. A Player-tagged collider entering must show it.
            GasStationTrigger trigger = Go("Trigger", station.transform).AddComponent<GasStationTrigger>();
            trigger.place = Go("Place", station.transform);
            trigger.place.SetActive(false);
            int bought = 0, thrown = 0;
            gs.onGasolineBought.AddListener(() => bought++);
            gs.onPistolThrown.AddListener(() => thrown++);
            UnityHost.Frame();
            trigger.SendMessage("OnTriggerEnter", PlayerCollider(gc.GetPlayerCar()));
            Assert.True(trigger.place.activeSelf);
            gs.OnCarEnter();
            // Before the tank is opened, placing the pistol only shows the help panel.
            gs.PlacePistolToGasTank();
            Assert.True(Gui(gc).helpPanel.activeSelf);
            // After GAS_TANK, the pistol attaches to the car's gasolinePoint and the tank button
            // hides.
            cb.ShareBehaviourEvent(BehaviourEvent.GAS_TANK);
            gs.PlacePistolToGasTank();
            Assert.Same(cb.gasolinePoint, gs.staticPistol.parent);
            Assert.False(cb.gasTankInteractive.activeSelf);
            // Buying fills the tank from 20 to a saved 100.
            gs.BuyGasoline();
            Assert.Equal(100f, PlayerPrefs.GetFloat("gasoline"));
            // Driving off with the pistol still in swaps the static pistol for the thrown one on
            // the car. Each event fires once.
            gs.OnCarExit();
            Assert.False(gs.staticPistol.gameObject.activeSelf);
            Assert.True(gs.thrownPistol.gameObject.activeSelf);
            Assert.Same(cb.gasolinePoint, gs.thrownPistol.parent);
            Assert.Equal((1, 1), (bought, thrown));
            NoExceptions();
        }

        [Fact]
        public void WatchedVideosPayCoinsAndRefuel()
        {
            Ads();
            GameController3 gc = FuelLevel(10f);
            PlayerMoney money = gc.GetComponent<PlayerMoney>();
            int watched = 0;
            gc.onRewardVideoWatched.AddListener(() => watched++);
            // The coin reward of 50 is paid, and fuel goes from 10 to 30.
            gc.WatchRewardVideo(50);
            Assert.Equal(50, money.Money);
            Assert.Equal(30f, gc.gasoline.gasoline);
            // The refuel video pays no coins. It takes fuel from 30 to 75.
            gc.WatchVideoAndRefuel(25);
            Assert.Equal(50, money.Money);
            Assert.Equal(75f, gc.gasoline.gasoline);
            gc.gasoline.gasoline = 40f;
            // The refuel button raises the saved fuel from 40 to 60. All three videos fire
            // onRewardVideoWatched.
            gc.OnBtnRefuel();
            Assert.Equal(50, money.Money);
            Assert.Equal(60f, PlayerPrefs.GetFloat("gasoline"));
            Assert.Equal(3, watched);
            NoExceptions();
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void WithoutAVideoTheConnectionCheckOpensTheNoConnectionOrNoVideoDialogAndNoRewardIsLeftPending(bool online, bool refuelButton)
        {
            Ads();
            GameController3 gc = FuelLevel(10f);
            GuiController3 gui = Gui(gc);
            gui.noConnectionDialog.SetActive(false);
            gui.noVideoDialog.SetActive(false);
            // Without a video, online requests must open the no-video dialog and offline ones the
            // no-connection dialog. The wait ends when either dialog shows.
            WithoutVideo(online, () =>
            {
                if (refuelButton)
                {
                    gc.OnBtnRefuel();
                }
                else
                {
                    gc.WatchRewardVideo(50);
                }
            }, () => gui.noConnectionDialog.activeSelf || gui.noVideoDialog.activeSelf);
            Assert.Equal(online, gui.noVideoDialog.activeSelf);
            Assert.Equal(!online, gui.noConnectionDialog.activeSelf);
            Assert.False(gui.freeCoinsDialog.activeSelf);
            // The failed request pays nothing and leaves fuel at 10.
            Assert.Equal(0, gc.GetComponent<PlayerMoney>().Money);
            Assert.Equal(10f, gc.gasoline.gasoline, 0);
            // Once a video can be shown, the refuel video must still pay no coins, so no reward
            // from the failed request is kept.
            AdsStandIn.available = true;
            gc.WatchVideoAndRefuel(25);
            Assert.Equal(0, gc.GetComponent<PlayerMoney>().Money);
            NoExceptions();
        }

        [Fact]
        public void AVideoInTheNextLevelPaysOnlyItsOwnReward()
        {
            Scenes.RegisterAll();
            Ads();
            SceneManager.LoadScene((int)OGScene.LEVEL_1);
            UnityHost.Frames(2);
            GameController3 gc = Object.FindObjectOfType<GameController3>();
            // The offline request fails. After a restart, the next video must pay only its own 50,
            // not 50 plus the 100 requested before.
            WithoutVideo(false, () => gc.WatchRewardVideo(100), () => Gui(gc).noConnectionDialog.activeSelf);
            gc.OnBtnRestart();
            UnityHost.Frames(3);
            AdsStandIn.available = true;
            Object.FindObjectOfType<GameController3>().WatchRewardVideo(50);
            Assert.Equal(50, PlayerPrefs.GetInt("money"));
            NoExceptions();
        }

        [Fact]
        public void SpeedingInAZoneStopsTheCarUntilReleased()
        {
            GameController3 gc = Level();
            VehicleController vehicle = gc.GetPlayerCar().GetComponent<VehicleController>();
            VehicleStandardInput input = vehicle.GetComponent<VehicleStandardInput>();
            Collider collider = PlayerCollider(gc.GetPlayerCar());
            SpeedLimitZone zone = Events(Go("Zone").AddComponent<SpeedLimitZone>());
            zone.speedLimit = 5f;
            // The zone's stop event is routed to the controller's stop handler. The car is driving
            // in D at full throttle.
            zone.onSpeedLimitReached.AddListener(gc.OnPlayerStopped);
            gc.inputManager.mobileInput.setCurrentTransmissionMode(VehicleMobileInput.Transmission.D);
            gc.inputManager.mobileInput.ThrottleInput = 1f;
            string log = Logged(() =>
            {
                zone.SendMessage("OnTriggerStay", collider);
                UnityHost.Frames(60);
                zone.SendMessage("OnTriggerStay", collider);
                UnityHost.Frames(60);
                zone.SendMessage("OnTriggerStay", collider);
            });
            // Splitting the log into two parts means the stop message appears exactly once across
            // the three stays.
            Assert.Equal(2, log.Split("Flurry event: STOPPED_BY_POLICE").Length);
            Assert.Equal(0f, vehicle.speed);
            Assert.Equal(1f, vehicle.brakeInput);
            Assert.False(input.enabled || gc.inputManager.enabled);
            // Paying restores both inputs. The throttle is still 1 in D, so the car speeds up
            // again.
            gc.ReleaseByMoney();
            UnityHost.Frames(30);
            Assert.True(input.enabled && gc.inputManager.enabled && vehicle.speed > 1f);
            NoExceptions();
        }

        [Fact]
        public void TheSirenSphereGivesThePlayersCarASirenForItsTime()
        {
            GameController3 gc = Level();
            GuiController3 gui = Gui(gc);
            CarBehaviour cb = Behaviour(gc);
            gui.sirenBtn.SetActive(false);
            // A one-second siren time lets 70 frames outlast it.
            cb.sirenTime = 1f;
            AudioClip horn = cb.audioSource.clip;
            GameObject places = Go("SirenPlaces");
            Go("Place", places.transform).transform.position = new Vector3(10f, 0f, 5f);
            // The sphere is expected to move to the only place under SirenSpherePlace on the first
            // frame.
            places.AddComponent<SirenSpherePlace>();
            SirenSphere sphere = Go("SirenSphere").AddComponent<SirenSphere>();
            UnityHost.Frame();
            Assert.Equal(new Vector3(10f, 0f, 5f), sphere.transform.position);
            // Touching the sphere hides it, shows the siren button and object, and swaps the horn
            // clip for a police one.
            sphere.SendMessage("OnTriggerEnter", PlayerCollider(gc.GetPlayerCar()));
            Assert.False(sphere.gameObject.activeSelf);
            Assert.True(gui.sirenBtn.activeSelf && cb.sirenGO.activeSelf);
            Assert.Contains(cb.audioSource.clip, cb.policeHornClip);
            gc.OnBtnSirene();
            Assert.True(cb.sirenGO.GetComponent<AudioSource>().isPlaying);
            // When the siren time ends, the button and siren are hidden again and the original
            // horn clip is back.
            UnityHost.Frames(70);
            Assert.False(gui.sirenBtn.activeSelf || cb.sirenGO.activeSelf);
            Assert.Same(horn, cb.audioSource.clip);
            NoExceptions();
        }
    }
}
