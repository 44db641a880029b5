/*
 * Builds each scene in code when UnityHost loads it. RegisterAll gives UnityHost one build
 * callback per build index, and each builder creates inactive roots, adds and wires components,
 * then activates the roots with Show. Because components on inactive objects do not wake, every
 * field is set before Awake and OnEnable run. Fill supplies engine and UI parts by reflection,
 * while references between the game's own components are assigned by hand.
 */
using System;
using System.Reflection;
using EVP;
using OG;
using OG.Locale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The scenes the example (and the tests) build from the game's own classes, wired as the scenes would wire them.
// Art is a blank placeholder.
public static class Scenes
{
    // Registers the two car prefabs and the four scenes; onLoad (if any) hears each scene's name as it loads.
    public static void RegisterAll(Action<string> onLoad = null)
    {
        // Cars are registered before any scene because Garage and Level1 read them back through
        // OGResources.Cars.GetAll; ids 0 and 1 set the order that call sorts by.
        Car(0, "Sedan");
        Car(1, "Pickup");
        Register(OGScene.MENU, Constants.MENU_SCENE, () => Menu(), onLoad);
        Register(OGScene.GARAGE, "Garage", () => Garage(), onLoad);
        // Preloader is passed as a method group, while the other builders return values and so are
        // wrapped in lambdas.
        Register(OGScene.PRELOADER, Constants.LOAD_SCENE, Preloader, onLoad);
        Register(OGScene.LEVEL_1, "Level1", () => Level1(), onLoad);
    }

    static void Register(OGScene index, string name, Action build, Action<string> onLoad)
    {
        // The name is reported before the build runs, so the log line comes before anything the
        // scene's components do when they wake.
        UnityHost.RegisterScene((int)index, name, () =>
        {
            if (onLoad != null)
            {
                onLoad(name);
            }
            build();
        });
    }

    // A car prefab registered as "Cars/<name>".
    public static GameObject Car(int id, string name)
    {
        // Root leaves the car inactive; Prefab activates it only after every component is wired.
        GameObject car = Root(name);
        car.tag = Constants.PLAYER_CAR_TAG;
        car.AddComponent<Rigidbody>();
        car.AddComponent<VehicleController>();
        car.AddComponent<VehicleStandartInputExt>();
        car.AddComponent<VehicleDamage>();
        Fill(car.AddComponent<VehicleViewConfig>());
        CarDataHolder data = car.AddComponent<CarDataHolder>();
        data.ID = id;
        data.carName = name;
        // Three paint options: white and red are free, and blue is locked behind an ad.
        car.AddComponent<AvailableColors>().colors = new[]
        {
            Color(UnityEngine.Color.white, AvailableColors.LockType.None),
            Color(UnityEngine.Color.red, AvailableColors.LockType.None),
            Color(UnityEngine.Color.blue, AvailableColors.LockType.ByAd)
        };
        // The body is a child carrying the one renderer that CarPainter paints.
        GameObject body = Child("Body", car.transform);
        body.AddComponent<MeshRenderer>().sharedMaterial = Blank();
        car.AddComponent<CarPainter>().renderers = new Renderer[] { body.GetComponent<Renderer>() };
        // Fill runs first because the next lines use sirenGO, which Fill creates as a child object
        // when the field is empty.
        CarBehaviour behaviour = Fill(car.AddComponent<CarBehaviour>());
        // Silent clips: the horn is 22050 samples at 44100 Hz, which is half a second, and the
        // siren is one second; both are mono.
        behaviour.regularHornClip = AudioClip.Create("Horn", 22050, 1, 44100, false);
        behaviour.policeHornClip = new[] { AudioClip.Create("PoliceHorn", 44100, 1, 44100, false) };
        behaviour.sirenGO.AddComponent<MeshRenderer>();
        Fill(behaviour.sirenGO.AddComponent<Blinker>());
        // Fuel runs on the player's car only: GameController3 switches Gasoline on for the car it hands the player.
        Gasoline gasoline = car.AddComponent<Gasoline>();
        gasoline.gasoline = 100f;
        gasoline.enabled = false;
        car.AddComponent<MovementBlocker>();
        GarageHolder garage = car.AddComponent<GarageHolder>();
        // Each car keeps its garage slot under its own prefs key, so car 0 uses garage_position_0
        // and starts at position 0.
        garage.PrefsTag = "garage_position_" + id;
        garage.position = garage.targetPosition = id;
        Fill(car.AddComponent<SpawnPlacesHolder>());
        // A single number plate, created as a filled child and handed to CarNumberController.
        car.AddComponent<CarNumberController>().carNumbers = new[] { Fill(Child("Number", car.transform).AddComponent<CarNumber>()) };
        // Registered under Cars/Sedan or Cars/Pickup and activated there.
        return Prefab("Cars/" + name, car);
    }

    public static MainMenuController Menu()
    {
        GameObject ads = Root("AdsManager");
        AdsManager manager = ads.AddComponent<AdsManager>();
        manager.market = Market.GooglePlay;
        // The chained assignments give two fields one value; only the GooglePlay fields are set,
        // matching the market chosen above.
        manager.adcolonyAppId_GP = manager.unityadsGameId_GP = "example";
        manager.adcolonyZone_GP = "zone";
        manager.adcolonyZoneV4VC_GP = manager.unityadsZoneV4VC_GP = "rewardedVideo";
        GameObject lang = Root("LangManager");
        lang.AddComponent<LangManager>();
        GameObject menu = Root("Menu");
        MainMenuController controller = Fill(menu.AddComponent<MainMenuController>());
        controller.vkLink = controller.fbLink = "";
        // Play and free ride both open Level 1, and the garage button opens build index 2.
        controller.playLevel = controller.freeRideLevel = OGScene.LEVEL_1;
        controller.garageLevel = OGScene.GARAGE;
        Fill(menu.AddComponent<InputManager>());
        Child("BtnPlay", menu.transform).AddComponent<LocalizedText>().id = "play";
        // Roots are shown in this order, so AdsManager and LangManager wake before the menu's
        // components and LangManager.Instance is already set when they run.
        Show(ads, lang, menu);
        return controller;
    }

    public static void Preloader()
    {
        // A single object holding a SceneLoader, activated at once.
        Show(Root("Preloader").AddComponent<SceneLoader>().gameObject);
    }

    // The Garage's controller object is tagged MAIN: AdsManager.RewardUser looks it up after a reward video.
    public static GarageController2 Garage()
    {
        GameObject root = Root("Garage");
        root.tag = Constants.MAIN_TAG;
        GarageController2 garage = root.AddComponent<GarageController2>();
        // Each dialog is a child that starts inactive and has its holder filled.
        garage.dialogShowVideo = Dialog<DialogHolder>("DialogShowVideo", root.transform);
        garage.dialogTimeRemain = Dialog<TimeDialogHolder>("DialogTimeRemain", root.transform);
        garage.dialogNoConnection = Dialog<DialogHolder>("DialogNoConnection", root.transform);
        garage.dialogNoVideo = Dialog<DialogHolder>("DialogNoVideo", root.transform);
        garage.carContainer = Child("Cars", root.transform).transform;
        // Every car gets a copy under Cars, in ID order, and each copy is switched off so none
        // shows at first.
        foreach (GameObject car in OG.OGResources.Cars.GetAll())
        {
            Object.Instantiate(car, garage.carContainer).SetActive(false);
        }
        GameObject button = Root("ColorButton");
        Fill(button.AddComponent<ColorButton>());
        // The color button is built and registered under UI/ColorButton, then kept as the garage's
        // prefab.
        garage.colorButtonPrefab = Prefab("UI/ColorButton", button);
        // Fill runs after the manual wiring, so it creates only the fields still empty and keeps
        // the dialogs and containers set above.
        Fill(garage);
        Show(root);
        return garage;
    }

    // Level 1: the object tagged MAIN with the game's controllers, the camera, the player on foot, the home garage (two places) and the two cars.
    public static GameController3 Level1()
    {
        GameObject main = Root("GameController");
        main.tag = Constants.MAIN_TAG;
        GameController3 game = main.AddComponent<GameController3>();
        GuiController3 gui = Fill(main.AddComponent<GuiController3>());
        // Fill made pausePanel a child; hiding it here makes the level open unpaused.
        gui.pausePanel.SetActive(false);
        // The touch controls that the menu's control type chooses; the gear buttons step their transmission.
        InputManager3 input = main.AddComponent<InputManager3>();
        input.inputContainer = Child("Controls", main.transform).AddComponent<InputContainer>();
        // Builds one touch-control prefab per InputType value, five in all, through Controls.
        input.inputContainer.prefabs = Array.ConvertAll((InputType[])Enum.GetValues(typeof(InputType)), Controls);
        // gearUpButton and gearDownButton exist because Fill created them as Button children just
        // above.
        gui.gearUpButton.onClick.AddListener(input.OnBtnGearUp);
        gui.gearDownButton.onClick.AddListener(input.OnBtnGearDown);
        Fill(main.AddComponent<PlayerMoney>());
        GameObject camera = Root("Main Camera");
        // The MainCamera tag makes this camera Camera.main.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        game.cameraController = camera.AddComponent<VehicleCameraController>();
        // Two camera modes, first person and hood.
        game.cameraController.modes = new CameraMode[] { new CameraAttachTo { type = CameraType.FIRST_PERSON }, new CameraAttachTo { type = CameraType.HOOD } };
        game.fpsPlayer = Fill(Root("FPSPlayer").AddComponent<FPSController>());
        game.navigator = Fill(Child("Navigator", main.transform).AddComponent<NavigationTransform>());
        GameObject map = Child("Map", main.transform);
        // The map starts hidden.
        map.SetActive(false);
        game.mapController = map.AddComponent<GPSNavigator>();
        GarageController garage = Fill(Root("HomeGarage").AddComponent<GarageController>());
        garage.gameController = game;
        // Dialog returns the GameObject, so the holder is fetched from it.
        garage.dialogHolder = Dialog<GarageDialogHolder>("GarageDialog", garage.transform).GetComponent<GarageDialogHolder>();
        // placesContainer is a child Transform that Fill created; the two places are set in world
        // space at x -3 and x 3.
        Child("Place0", garage.placesContainer).transform.position = new Vector3(-3f, 0f, 0f);
        Child("Place1", garage.placesContainer).transform.position = new Vector3(3f, 0f, 0f);
        game.garageController = garage;
        // Each car prefab is instantiated once, in ID order; the prefabs are active, so the copies
        // wake at once, before the still-inactive GameController object.
        game.interactiveCars = Array.ConvertAll(OG.OGResources.Cars.GetAll(), car => Object.Instantiate(car));
        Fill(game);
        // Shown in this order: camera, then garage, then main, so GameController3 wakes last with
        // all its references in place.
        Show(camera, garage.gameObject, main);
        return game;
    }

    // A touch-control prefab registered as "Controls/<type>": the mobile input with its arrows and wheel.
    static InputContainer.TypedPrefab Controls(InputType type)
    {
        GameObject go = Root(type.ToString());
        VehicleMobileInput input = go.AddComponent<VehicleMobileInput>();
        // Each prefab's mobile input is set to its own type.
        input.inputTupe = type;
        input.arrowsInput.arrowsInput = Child("Arrows", go.transform).AddComponent<ArrowsInput>();
        input.wheelInput.wheel = Child("Wheel", go.transform).AddComponent<SteeringWheel>();
        // Registered as Controls/ARROWS_LEFT and so on, since an enum's ToString gives the member
        // name.
        return new InputContainer.TypedPrefab { type = type, prefab = Prefab("Controls/" + type, go) };
    }

    static AvailableColors.ColorState Color(Color color, AvailableColors.LockType lockType)
    {
        // Each color gets its own new blank material.
        return new AvailableColors.ColorState { color = color, lockType = lockType, material = Blank() };
    }

    static Material Blank()
    {
        return new Material(Shader.Find("Standard"));
    }

    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Roots start inactive, so no component wakes before it is wired.
        go.SetActive(false);
        return go;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's zero local position, so it sits at the parent's origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Dialog<T>(string name, Transform parent) where T : Component
    {
        GameObject dialog = Child(name, parent);
        // A child under an active root would show at once, so each dialog is deactivated before
        // its holder is added and filled.
        dialog.SetActive(false);
        Fill(dialog.AddComponent<T>());
        return dialog;
    }

    static GameObject Prefab(string path, GameObject go)
    {
        // The object is registered first and then activated, so the stored prefab is active and
        // copies made from it start active.
        UnityHost.RegisterAsset(path, go);
        go.SetActive(true);
        return go;
    }

    static void Show(params GameObject[] roots)
    {
        foreach (GameObject go in roots)
        {
            go.SetActive(true);
        }
    }

    // Gives a component's empty public fields that a scene wires to plain engine parts (GameObjects, Transforms,
    // UI and other UnityEngine components, events) a new child object or a new event; the game's own components are wired by hand,
    // and a target stays empty until the game sets one.
    public static T Fill<T>(T component) where T : Component
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Graphic is abstract, so such fields get an Image, a concrete Graphic.
            Type type = field.FieldType == typeof(Graphic) ? typeof(Image) : field.FieldType;
            // Fields that are already set are kept, and a field named target is always left empty.
            if (field.GetValue(component) != null || field.Name == "target")
            {
                continue;
            }
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                GameObject child = Child(field.Name, component.transform);
                field.SetValue(component, type == typeof(Transform) ? (object)child.transform : child);
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Namespace != null && type.Namespace.StartsWith("UnityEngine"))
            {
                field.SetValue(component, Child(field.Name, component.transform).AddComponent(type));
            }
            else if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // Each UnityEvent field gets a fresh instance of its own type.
                field.SetValue(component, Activator.CreateInstance(type));
            }
        }
        // Fields of any other type, such as arrays, numbers or strings, are left as they were.
        return component;
    }
}
