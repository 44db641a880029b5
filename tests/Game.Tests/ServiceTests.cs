/*
 * Tests for Level 1's home garage, the service and tuning screen, the ATM and pickups, run on a
 * UnityHost that steps frames by hand. Each test sets player prefs or registers scenes, builds or
 * loads the level, calls controller methods the way the UI would, and then checks active objects,
 * prefs and logged text. Console output goes into a per-test StringWriter, so checks on logged
 * events read only this test's output. The Make, Tuning, Service and Buttons helpers create each
 * component on an inactive object, set its fields and only then activate it, so Awake and OnEnable
 * see the finished setup.
 */
using System;
using System.IO;
using EVP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Level 1's home garage, service/tuning, ATM and pickups (issue 7).
    public class ServiceTests : HostTest, IDisposable
    {
        /// <summary>
        /// The original console writer, kept so Dispose can put it back.
        /// </summary>
        readonly TextWriter console = Console.Out;
        /// <summary>
        /// Receives everything the game writes to Console during one test; the assertions search it
        /// for event and error lines.
        /// </summary>
        readonly StringWriter log = new StringWriter();

        public ServiceTests()
        {
            // Redirected before any scene code runs, so the first messages are captured too.
            Console.SetOut(log);
        }

        public void Dispose()
        {
            // Without this, later tests would keep writing into this test's log.
            Console.SetOut(console);
        }

        [Fact]
        public void ThePlayersCarSavedIntoAFreeGaragePlaceIsParkedThereAtTheNextStart()
        {
            // Marks the first garage place as empty before the scene loads; the second place is
            // already shown as occupied.
            PlayerPrefs.SetInt("garage_position_0", GarageHolder.POSITION_NONE);
            Scenes.RegisterAll();
            // Scene index 4 is Level 1, as RegisterScene(4, "Level1", ...) names it below; two
            // frames let Awake and Start run.
            SceneManager.LoadScene(4);
            UnityHost.Frames(2);
            GarageController garage = Object.FindObjectOfType<GarageController>();
            // {false, true} means place 0 is free and place 1 is taken, so GetFreePlace returns
            // index 0.
            Assert.Equal(new[] { false, true }, Places(garage));
            Assert.Equal(0, garage.GetFreePlace());
            // Entering a free place opens the dialog with the save button, and leaving the place
            // closes it again.
            garage.OnCarEnterPlace(0);
            Assert.True(garage.dialogHolder.gameObject.activeSelf && garage.dialogHolder.saveButton.gameObject.activeSelf);
            garage.OnCarExitPlace(0);
            Assert.False(garage.dialogHolder.gameObject.activeSelf);
            garage.OnCarEnterPlace(0);
            // Saving stores the car in place 0, closes the dialog and fills both places, so
            // GetFreePlace now reports -1.
            garage.dialogHolder.saveButton.onClick.Invoke();
            Assert.Equal(0, PlayerPrefs.GetInt("garage_position_0"));
            Assert.False(garage.dialogHolder.gameObject.activeSelf);
            Assert.Equal(new[] { true, true }, Places(garage));
            Assert.Equal(-1, garage.GetFreePlace());
            // Saving does not move the car in the current run; it only appears at the place's spot
            // (-3, 0, 0) after the scene is loaded again.
            Assert.NotEqual(new Vector3(-3f, 0f, 0f), Object.FindObjectOfType<GameController3>().GetPlayerCar().position);
            SceneManager.LoadScene(4);
            UnityHost.Frames(2);
            Transform car = Object.FindObjectOfType<GameController3>().GetPlayerCar();
            // After the reload, the car with ID 0 is the player car and stands at the saved place.
            Assert.Equal(0, car.GetComponent<CarDataHolder>().ID);
            Assert.Equal(new Vector3(-3f, 0f, 0f), car.position);
            NoExceptions();
        }

        [Fact]
        public void GarageDialogsAndDoorsFollowThePlaces()
        {
            // Garage place 1 starts empty.
            PlayerPrefs.SetInt("garage_position_1", GarageHolder.POSITION_NONE);
            Scenes.Car(0, "Sedan");
            Scenes.Car(1, "Pickup");
            GarageController garage = Scenes.Level1().garageController;
            // Both doors get the same raised target, but the test expects only the first door to
            // move when the doors open.
            InteractiveTransform[] doors = { Make<InteractiveTransform>(garage.transform), Make<InteractiveTransform>(garage.transform) };
            doors[0].targetPosition = doors[1].targetPosition = new Vector3(0f, 2f, 0f);
            garage.doors = doors;
            UnityHost.Frame();
            GarageDialogHolder dialog = garage.dialogHolder;
            // Entering place 1 with the player car leaves the dialog closed here; only the buy
            // trigger opens it, with the buy UI on and the available UI off.
            garage.OnCarEnterPlace(1);
            Assert.False(dialog.gameObject.activeSelf);
            garage.OnBuyTriggerEnter();
            Assert.True(dialog.gameObject.activeSelf && dialog.buyUI.activeSelf && !dialog.availableUI.activeSelf);
            garage.OnBuyTriggerExit();
            Assert.False(dialog.gameObject.activeSelf);
            garage.SetDoorsOpened(true);
            // 80 frames give the door time to finish its move; closing brings it back to its local
            // origin.
            UnityHost.Frames(80);
            Assert.Equal(new Vector3(0f, 2f, 0f), doors[0].transform.localPosition);
            Assert.Equal(Vector3.zero, doors[1].transform.localPosition);
            garage.SetDoorsOpened(false);
            UnityHost.Frames(80);
            Assert.Equal(Vector3.zero, doors[0].transform.localPosition);
            NoExceptions();
        }

        [Fact]
        public void TheCarsOwnOccupiedPlaceOffersClearingAndThenSaving()
        {
            // With car 1 as the current car, place 1 is the car's own place, so the dialog offers
            // clearing instead of saving.
            PlayerInfo.CurrentCarID = 1;
            Scenes.Car(0, "Sedan");
            Scenes.Car(1, "Pickup");
            GarageController garage = Scenes.Level1().garageController;
            UnityHost.Frame();
            GarageDialogHolder dialog = garage.dialogHolder;
            garage.OnCarEnterPlace(1);
            Assert.True(dialog.gameObject.activeSelf && dialog.clearButton.gameObject.activeSelf && !dialog.saveButton.gameObject.activeSelf);
            // Clearing frees place 1 and keeps the dialog open, now showing save instead of clear.
            dialog.clearButton.onClick.Invoke();
            Assert.Equal(new[] { true, false }, Places(garage));
            Assert.True(dialog.gameObject.activeSelf && dialog.saveButton.gameObject.activeSelf && !dialog.clearButton.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void ServiceTuningIsPreviewedAppliedResetAndLoadedAtTheNextStart()
        {
            Scenes.Car(0, "Sedan");
            Scenes.Car(1, "Pickup");
            // Scene 4 is registered with a builder that also adds tuning to car 0 and the service,
            // so the second load of scene 4 rebuilds the same setup and can read the saved tuning.
            UnityHost.RegisterScene(4, "Level1", () =>
            {
                GameController3 level = Scenes.Level1();
                Tuning(level.interactiveCars[0]);
                Service(level);
            });
            SceneManager.LoadScene(4);
            UnityHost.Frames(2);
            ServiceController service = Object.FindObjectOfType<ServiceController>();
            Transform car = Object.FindObjectOfType<GameController3>().GetPlayerCar();
            CarTuningController tuning = car.GetComponent<CarTuningController>();
            VehicleController vehicle = car.GetComponent<VehicleController>();
            // The service camera is off until OnServiceEnter, which also moves the player car to
            // carPlace.
            Assert.False(service.camera.gameObject.activeSelf);
            service.OnServiceEnter();
            Assert.True(service.camera.gameObject.activeSelf);
            Assert.Equal(service.carPlace.position, car.position);
            Assert.Equal(0.5f, service.clirrensSlider.value);
            Assert.Equal("PLAYER", service.numberField.text);
            // Service creates three colour buttons but Tuning defines two colours, so the third
            // button is hidden.
            Assert.False(service.colorsContainer.GetChild(2).gameObject.activeSelf);
            NamedCostButton[] engine = service.engineTearsContainer.GetComponentsInChildren<NamedCostButton>(true);
            // Two engine tiers fill three buttons: tier 0 is current, so its cost is hidden; tier
            // 1 can be bought for 700, its EngineTear cost; the third button is hidden.
            Assert.True(engine[1].button.interactable && !engine[0].costObject.activeSelf && !engine[2].gameObject.activeSelf);
            Assert.Equal("700", engine[1].previewCostText.text);

            // Each call previews option 1, maximum clearance, tone 0.25 and a new plate before
            // anything is paid.
            service.OnEngineChanged(1);
            service.OnSuspensionChanged(1);
            service.OnBrakesChanged(1);
            service.OnTiresChange(1);
            service.OnColorChanged(1);
            service.OnWheelChanged(1);
            service.OnSpoilerChanged(1);
            service.OnHoodChanged(1);
            service.OnClirrensChanged(1f);
            service.OnToneChanged(0.25f);
            service.OnNumberChanged("OG777");
            // These are the tier 1 values from Tuning: engine force 3000 and speed 40, anti-roll
            // 0.5, brake force 4000, tire friction 1.25.
            Assert.Equal(new[] { 3000f, 40f, 0.5f, 4000f, 1.25f }, new[] { vehicle.maxDriveForce, vehicle.maxSpeedForward, vehicle.antiRoll, vehicle.maxBrakeForce, vehicle.tireFriction });
            Assert.Equal(700, engine[1].paymentButton.cost);
            // 300 is the cost given to the red colour in Tuning.
            Assert.Equal(300, service.colorsContainer.GetChild(1).GetComponent<ColorButton>().paymentButton.cost);
            Assert.Equal(Color.red, car.GetComponent<CarPainter>().renderers[0].sharedMaterial.color);
            Assert.True(tuning.customWheels[1].wheels[0].gameObject.activeSelf && !tuning.customWheels[0].wheels[0].gameObject.activeSelf);
            Assert.True(tuning.customHoods[1].hood.gameObject.activeSelf && !tuning.customSpoilers[0].spoiler.gameObject.activeSelf);
            // Clearance 1 times the wheel's maxPosition 0.2 places the wheel at local y 0.2.
            Assert.Equal(0.2f, tuning.wheels[0].transform.localPosition.y);
            Assert.Equal(0.25f, tuning.toner.material.color.a);
            Assert.Equal("OG777", car.GetComponentInChildren<CarNumber>().numberText.text);

            // Apply logs an event for each changed option and saves it; the tone event text is 0.3
            // while the previewed tone is 0.25.
            service.Apply();
            Assert.Contains("Flurry event: SERVICE_ENGINE_CHANGED name=1", log.ToString());
            Assert.Contains("Flurry event: SERVICE_TONE_CHANGED name=0.3", log.ToString());
            Assert.Contains("Flurry event: SERVICE_NUMBER_CHANGED name=OG777", log.ToString());
            // The key is the prefsTag "tuning_0" that Tuning builds for car ID 0, followed by
            // "_engine".
            Assert.Equal(1, PlayerPrefs.GetInt("tuning_0_engine"));
            // Reset discards the unapplied previews and returns to the applied state: tier 1
            // engine force and slider value 1.
            service.OnEngineChanged(0);
            service.OnClirrensChanged(0f);
            service.Reset();
            Assert.Equal(3000f, vehicle.maxDriveForce);
            Assert.Equal(1f, service.clirrensSlider.value);
            // After leaving the service, further change calls no longer alter the tuning, so
            // Engine stays 1.
            service.OnServiceExit();
            Assert.False(service.camera.gameObject.activeSelf);
            service.OnEngineChanged(0);
            Assert.Equal(1, tuning.Engine);

            SceneManager.LoadScene(4);
            UnityHost.Frames(2);
            car = Object.FindObjectOfType<GameController3>().GetPlayerCar();
            // After the reload, the saved state has eleven '|'-separated fields that include tone
            // 0.25 and plate OG777.
            Assert.Equal("1|1|1|1|1|1|0.25|1|OG777|1|1", car.GetComponent<CarTuningController>().SerrializeTuningState());
            Assert.Equal(4000f, car.GetComponent<VehicleController>().maxBrakeForce);
            NoExceptions();
        }

        [Fact]
        public void OptionalObjectsRepairAndTheTuningState()
        {
            Scenes.Car(0, "Sedan");
            Scenes.Car(1, "Pickup");
            GameController3 gc = Scenes.Level1();
            CarTuningController tuning = Tuning(gc.interactiveCars[0]);
            CarTuningController other = Tuning(gc.interactiveCars[1]);
            ServiceController service = Service(gc);
            // The unlocker reaches the tuning through the level's game controller.
            OptionalObjectUnlocker unlocker = Make<OptionalObjectUnlocker>(null, u => u.gameController = gc);
            UnityHost.Frame();
            GameObject roofBox = tuning.optionalObjects[0].optionalObject;
            Assert.False(roofBox.activeSelf);
            // 7 is the id that Tuning gives the roof box, the car's only optional object.
            unlocker.Unlock(7);
            Assert.True(roofBox.activeSelf);
            // The two reads pass opposite defaults (false here, true below), so each result has to
            // come from a stored value.
            Assert.Equal(new[] { true }, ExtendedPrefs.GetBoolArray("tuning_0_optional_objects", false, 0));
            unlocker.Lock(7);
            Assert.False(roofBox.activeSelf);
            Assert.Equal(new[] { false }, ExtendedPrefs.GetBoolArray("tuning_0_optional_objects", true, 0));

            service.OnServiceEnter();
            CostButton box = service.optionalObjectsContainer.GetChild(0).GetComponent<CostButton>();
            Assert.True(box.button.interactable);
            Assert.Equal(100, box.GetComponent<PaymentButton>().cost);
            // Unlocking through the service shows the object, disables its button and hides the
            // cost.
            service.OnOptionalObjectUnlocked(0);
            Assert.True(roofBox.activeSelf && !box.button.interactable && !box.cost.activeSelf);
            VehicleDamage damage = gc.GetPlayerCar().GetComponent<VehicleDamage>();
            // Repair sets the car's damage from 12 back to 0.
            damage.damage = 12f;
            service.Repair();
            Assert.Equal(0f, damage.damage);

            service.OnEngineChanged(1);
            service.OnNumberChanged("X1");
            service.OnToneChanged(0.25f);
            // Copying one car's state to the other must round-trip exactly, and it also applies
            // the values: engine tier 1 gives force 3000.
            string state = tuning.SerrializeTuningState();
            other.DeserrializeTuningState(state);
            Assert.Equal(state, other.SerrializeTuningState());
            Assert.Equal(3000f, other.vehicleController.maxDriveForce);
            // "0|0|0" has three fields instead of eleven, so it is rejected with a logged message
            // and the previous state stays.
            other.DeserrializeTuningState("0|0|0");
            Assert.Equal(state, other.SerrializeTuningState());
            Assert.Contains("Cannot deserrialize tuning state (Expected 11 params, but count is 3", log.ToString());
            NoExceptions();
        }

        [Fact]
        public void LowerTiersAndResetBringBackTheBrakeBalanceAndTheOptionalObjects()
        {
            Scenes.Car(0, "Sedan");
            Scenes.Car(1, "Pickup");
            GameController3 gc = Scenes.Level1();
            CarTuningController tuning = Tuning(gc.interactiveCars[0]);
            ServiceController service = Service(gc);
            // Brake tiers carry balances 0.4 and 0.7; suspension tier 1 carries 0.6 and tier 0
            // keeps the default 0.
            tuning.brakeTears[0].brakeBalance = 0.4f;
            tuning.brakeTears[1].brakeBalance = 0.7f;
            tuning.suspensionTears[1].breakBalance = 0.6f;
            UnityHost.Frame();
            service.OnServiceEnter();
            service.OnBrakesChanged(1);
            service.OnBrakesChanged(0);
            Assert.Equal(0.4f, tuning.vehicleController.brakeBalance);
            service.OnSuspensionChanged(1);
            // Choosing suspension tier 0 sets the brake balance to that tier's 0, replacing the
            // 0.4 that brake tier 0 gave.
            service.OnSuspensionChanged(0);
            Assert.Equal(0f, tuning.vehicleController.brakeBalance);
            service.OnBrakesChanged(1);
            tuning.SetOptionalObjectEnabled(0, true);
            // Reset brings back brake tier 0's 0.4, not the 0 left by the suspension step, and
            // hides the optional object enabled without paying.
            service.Reset();
            Assert.Equal(0.4f, tuning.vehicleController.brakeBalance);
            Assert.False(tuning.optionalObjects[0].optionalObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void TheServiceOpensWithoutAGameControllerOrCar()
        {
            // A service that has only a door and no level or car still opens its camera.
            ServiceController service = Make<ServiceController>(null, s => s.door = Make<InteractiveTransform>(s.transform));
            UnityHost.Frame();
            service.OnServiceEnter();
            Assert.True(service.camera.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void TheAtmRewardIsTakenOnceAndComesBackAfterTenDays()
        {
            // Count how often the ATM reports the reward as available or as not available.
            int available = 0, notAvailable = 0;
            PlayerMoney money = Make<PlayerMoney>(null);
            BankomatController atm = Make<BankomatController>(null, b =>
            {
                b.money = money;
                b.holder = Make<BankomatUIHolder>(b.transform);
                b.onRewardAvailable.AddListener(() => available++);
                b.onRewardNotAvailable.AddListener(() => notAvailable++);
            });
            UnityHost.Frame();
            // With no stored time, the ATM does not report the reward as unavailable when it
            // starts.
            Assert.Equal(0, notAvailable);
            atm.OnEnter();
            Assert.True(atm.holder.gameObject.activeSelf);
            Assert.Equal("500", atm.holder.costText.text);
            // Taking the reward adds 500, closes the UI, reports the reward as not available once
            // and logs the amount.
            atm.holder.button.onClick.Invoke();
            Assert.Equal(500, money.Money);
            Assert.False(atm.holder.gameObject.activeSelf);
            Assert.Equal(1, notAvailable);
            Assert.Contains("Flurry event: BANKOMAT_USED name=500", log.ToString());
            // The stored tick count is about ten days ahead, so it holds when the reward comes
            // back, not when it was taken.
            Assert.InRange(ExtendedPrefs.GetLong("bankomat_money_got", 0), DateTime.UtcNow.AddDays(10).AddMinutes(-1).Ticks, DateTime.UtcNow.AddDays(10).Ticks);
            // If a host frame is 1/60 s, each frame now advances 86400 × 60 / 60 s, one day of
            // scaled time: nine frames stay short of ten days, and two more pass them.
            Time.timeScale = 86400f * 60f;
            Time.fixedDeltaTime = 86400f;
            UnityHost.Frames(9);
            Assert.Equal(0, available);
            UnityHost.Frames(2);
            Assert.Equal(1, available);
            NoExceptions();
        }

        [Fact]
        public void APickedUpObjectHidesAndStaysPickedUpInTheNextRun()
        {
            int picked = 0;
            PickupObject pickup = Make<PickupObject>(null, p =>
            {
                // The pickup state is remembered under this prefs tag.
                p.PrefsTag = "pickup_key";
                p.objectName = "key";
                p.onPickup.AddListener(() => picked++);
            });
            Assert.True(pickup.gameObject.activeSelf);
            // Picking up hides the object, raises onPickup once and logs the object name.
            pickup.OnPickup();
            Assert.False(pickup.gameObject.activeSelf);
            Assert.Equal(1, picked);
            Assert.Contains("Flurry event: ITEM_PICKED_UP name=key", log.ToString());
            // New pickups with the same tag start hidden unless showImmediately is set; a
            // different tag starts visible.
            Assert.False(Make<PickupObject>(null, p => p.PrefsTag = "pickup_key").gameObject.activeSelf);
            Assert.True(Make<PickupObject>(null, p => { p.PrefsTag = "pickup_key"; p.showImmediately = true; }).gameObject.activeSelf);
            Assert.True(Make<PickupObject>(null, p => p.PrefsTag = "pickup_other").gameObject.activeSelf);
            NoExceptions();
        }

        /// <summary>
        /// Active state of the first two garage places; the container needs at least two children.
        /// </summary>
        static bool[] Places(GarageController garage)
        {
            return new[] { garage.placesContainer.GetChild(0).gameObject.activeSelf, garage.placesContainer.GetChild(1).gameObject.activeSelf };
        }

        // A component on a new object under parent, its engine parts filled as the scene wires them, set up before it wakes.
        internal static T Make<T>(Transform parent, Action<T> set = null) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            // Inactive while AddComponent and set run, because Unity delays Awake and OnEnable on
            // an inactive object until it is activated.
            go.SetActive(false);
            // worldPositionStays false keeps the local position at zero; a null parent leaves the
            // object at the scene root.
            go.transform.SetParent(parent, false);
            T component = Scenes.Fill(go.AddComponent<T>());
            if (set != null)
            {
                set(component);
            }
            // Activation wakes the component only after all its fields are set.
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// An empty child at the car's origin that stands in for a wheel, hood, spoiler or roof
        /// box.
        /// </summary>
        static Transform Part(GameObject car)
        {
            GameObject go = new GameObject("Part");
            go.transform.SetParent(car.transform, false);
            return go.transform;
        }

        // The tuning parts and tiers a car in the service has.
        static CarTuningController Tuning(GameObject car)
        {
            CarTuningController t = car.AddComponent<CarTuningController>();
            // Keys become "tuning_<ID>_...", such as "tuning_0_engine" for car 0.
            t.prefsTag = "tuning_" + car.GetComponent<CarDataHolder>().ID;
            t.vehicleController = car.GetComponent<VehicleController>();
            t.numberController = car.GetComponent<CarNumberController>();
            t.toner.material = new Material(Shader.Find("Standard"));
            // maxPosition is the wheel height at full clearance.
            t.wheels = new[] { new CarTuningController.WheelTransform { transform = Part(car), maxPosition = 0.2f } };
            t.colors = new[] { Paint(Color.white, 0), Paint(Color.red, 300) };
            t.customWheels = new[] { new CarTuningController.CustomWheel { wheels = { Part(car) } }, new CarTuningController.CustomWheel { id = 1, cost = 400, wheels = { Part(car) } } };
            t.customSpoilers = new[] { new CarTuningController.CustomSpoiler { spoiler = Part(car) }, new CarTuningController.CustomSpoiler { spoiler = Part(car), cost = 200 } };
            t.customHoods = new[] { new CarTuningController.CustomHood { hood = Part(car) }, new CarTuningController.CustomHood { hood = Part(car), cost = 250 } };
            // id 7 is the id that the optional object tests use.
            t.optionalObjects = new[] { new CarTuningController.OptionalObject { id = 7, optionalObject = Part(car).gameObject } };
            // Each table has two tiers; the tests apply tier 1 and expect exactly these numbers.
            t.engineTears = new[] { new CarTuningController.EngineTear { driverForce = 2000f, maxSpeed = 30f, cost = 0 }, new CarTuningController.EngineTear { driverForce = 3000f, maxSpeed = 40f, cost = 700 } };
            t.suspensionTears = new[] { new CarTuningController.SuspensionTears { antirollValue = 0.2f }, new CarTuningController.SuspensionTears { antirollValue = 0.5f } };
            t.brakeTears = new[] { new CarTuningController.BrakeTear { breakForce = 3000f }, new CarTuningController.BrakeTear { breakForce = 4000f } };
            t.tireTears = new[] { new CarTuningController.TireTear { frictionValue = 1f }, new CarTuningController.TireTear { frictionValue = 1.25f } };
            // Every customisation is switched on, so every row of the service is in use.
            t.customizeWheels = t.customizeSpoiler = t.customizeHood = t.customizeTone = t.customizeClirrens = t.customizeColor = t.customizeNumber = true;
            t.hasOptionalObjects = t.customizeEngine = t.customizeSuspension = t.customizeBrakess = t.customizeTires = true;
            return t;
        }

        static CarTuningController.ColorState Paint(Color color, int cost)
        {
            // Each colour gets its own material.
            return new CarTuningController.ColorState { color = color, cost = cost, material = new Material(Shader.Find("Standard")) };
        }

        // The service on Level 1's MAIN object, its button rows as the scene lays them out (three colour and engine buttons, two of the rest).
        static ServiceController Service(GameController3 gc)
        {
            // Added to the level's MAIN object, so the service and GameController3 share one
            // object.
            ServiceController s = Scenes.Fill(gc.gameObject.AddComponent<ServiceController>());
            s.door = Make<InteractiveTransform>(s.transform);
            // On entering the service, the player car is moved to this spot.
            s.carPlace.position = new Vector3(20f, 0f, 5f);
            Buttons<ColorButton>(s.colorsContainer, 3);
            Buttons<CostButton>(s.optionalObjectsContainer, 1);
            Buttons<CostImageButton>(s.wheelsContainer, 2);
            Buttons<CostImageButton>(s.spoilersContainer, 2);
            Buttons<CostImageButton>(s.hoodsContainer, 2);
            Buttons<NamedCostButton>(s.engineTearsContainer, 3);
            Buttons<NamedCostButton>(s.suspensionTearsContainer, 2);
            Buttons<NamedCostButton>(s.brakesTearsController, 2);
            Buttons<NamedCostButton>(s.tiresTearsController, 2);
            return s;
        }

        static void Buttons<T>(Transform container, int count) where T : Component
        {
            for (int i = 0; i < count; i++)
            {
                Make<T>(container, b =>
                {
                    PaymentButton pay = b.gameObject.AddComponent<PaymentButton>();
                    // GetField returns null when T has no public field named paymentButton, and ?.
                    // then skips the assignment.
                    typeof(T).GetField("paymentButton")?.SetValue(b, pay);
                });
            }
        }
    }
}
