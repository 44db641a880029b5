/*
 * Runs the garage screen for the player's car. Start caches the button components under each UI
 * container in child order, so button i maps to entry i of the matching array on the car's
 * CarTuningController. OnServiceEnter must run before any handler: it parks the player car at
 * carPlace, grabs its CarTuningController and VehicleDamage, and fills sliders, labels and button
 * visibility from them. The On...Changed handlers pass a selection to the tuning controller and
 * copy that entry's cost onto the button's payment button. Apply logs each pending change to
 * analytics and then commits, Reset calls the controller's Reset and resyncs the sliders, and
 * OnServiceExit clears tuningController so every handler becomes a no-op.
 */
using Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EVP;

public class ServiceController : MonoBehaviour
{
    /// <summary>
    /// Garage view camera; Start turns it off, and it is active only between OnServiceEnter and
    /// OnServiceExit.
    /// </summary>
    public Camera camera;
    /// <summary>
    /// Seconds used by both the move tween and the rotate tween in TranslateCameraTo.
    /// </summary>
    [Space]
    public float moveDuration = 1f;
    /// <summary>
    /// Camera viewpoints addressed by index from TranslateCameraTo; each one supplies a position
    /// and Euler angles.
    /// </summary>
    [Space]
    public Transform[] cameraPositions = new Transform[0];
    /// <summary>
    /// Start shows enterCarPlace and hides servicePlace; nothing in this class changes either of
    /// them afterwards.
    /// </summary>
    [Space]
    public GameObject enterCarPlace;
    public GameObject servicePlace;
    /// <summary>
    /// OnServiceEnter copies both the position and the rotation of this transform onto the player
    /// car.
    /// </summary>
    [Space]
    public Transform carPlace;

    // Ui
    [Header("UI")]
    public GameObject wheelsButton;
    /// <summary>
    /// OnServiceEnter shows each category button only when the car's matching customize flag is
    /// set.
    /// </summary>
    public GameObject clirrentButton;
    public GameObject paintButton;
    public GameObject toneButton;
    public GameObject optionalObjButton;
    public GameObject numberButton;
    public GameObject spoilerButton;
    public GameObject hoodsButton;
    public GameObject engineButton, suspensionButton, brakesButton, tiresButton;
    /// <summary>
    /// OnServiceEnter and Reset copy the car's stored clirrens and tone values into these two
    /// sliders.
    /// </summary>
    [Space]
    public Slider clirrensSlider;
    public Slider toneSlider;
    /// <summary>
    /// Each container's children are read once in Start, in child order, so child i must line up
    /// with entry i of the matching tuning array.
    /// </summary>
    public Transform colorsContainer;
    public Transform optionalObjectsContainer;
    public Transform wheelsContainer;
    public Transform spoilersContainer;
    public Transform hoodsContainer;
    public InputField numberField;
    public Transform engineTearsContainer;
    public Transform suspensionTearsContainer;
    public Transform brakesTearsController;
    public Transform tiresTearsController;

    /// <summary>
    /// These caches start empty, so the loops in OnServiceEnter and the Update methods do nothing
    /// when a container is left unassigned.
    /// </summary>
    private ColorButton[] colorButtons = new ColorButton[0];
    private CostButton[] costButtons = new CostButton[0];
    private CostImageButton[] wheelButtons = new CostImageButton[0];
    private CostImageButton[] spoilerButtons = new CostImageButton[0];
    private CostImageButton[] hoodButtons = new CostImageButton[0];

    private NamedCostButton[] engineTearsButtons = new NamedCostButton[0];
    private NamedCostButton[] suspensionTearsButtons = new NamedCostButton[0];
    private NamedCostButton[] brakesTearsButtons = new NamedCostButton[0];
    private NamedCostButton[] tiresTearsButtons = new NamedCostButton[0];

    /// <summary>
    /// Taken from this same GameObject in Start; without it OnServiceEnter skips all of the car
    /// setup.
    /// </summary>
    private GameController3 gameController;
    /// <summary>
    /// Tuning component of the car in service; it is null outside service, which turns every change
    /// handler, Apply and Reset into a no-op.
    /// </summary>
    private CarTuningController tuningController;
    /// <summary>
    /// Damage component found on entry; Repair does nothing until it has been set.
    /// </summary>
    private VehicleDamage carDamage;

    /// <summary>
    /// OnServiceEnter and OnServiceExit call ForceTranslate on it with true and with false
    /// respectively.
    /// </summary>
    [Space]
    public InteractiveTransform door;

    private void Start()
    {
        // Begin in the entry state: service camera off, car entry spot on, service area off.
        camera.gameObject.SetActive(false);
        enterCarPlace.SetActive(true);
        servicePlace.SetActive(false);

        gameController = GetComponent<GameController3>();

        // Each block below sizes the cache to the container's child count and takes the component
        // from every child; an unassigned container keeps the empty default array.
        if (colorsContainer)
        {
            colorButtons = new ColorButton[colorsContainer.childCount];

            for (int i = 0; i < colorsContainer.childCount; i++)
            {
                colorButtons[i] = colorsContainer.GetChild(i).GetComponent<ColorButton>();

            }
        }

        if (optionalObjectsContainer)
        {
            costButtons = new CostButton[optionalObjectsContainer.childCount];

            for (int i = 0; i < optionalObjectsContainer.childCount; i++)
            {
                costButtons[i] = optionalObjectsContainer.GetChild(i).GetComponent<CostButton>();

            }
        }

        if (wheelsContainer)
        {
            wheelButtons = new CostImageButton[wheelsContainer.childCount];

            for (int i = 0; i < wheelsContainer.childCount; i++)
            {
                wheelButtons[i] = wheelsContainer.GetChild(i).GetComponent<CostImageButton>();

            }
        }

        if (spoilersContainer)
        {
            spoilerButtons = new CostImageButton[spoilersContainer.childCount];

            for (int i = 0; i < spoilersContainer.childCount; i++)
            {
                spoilerButtons[i] = spoilersContainer.GetChild(i).GetComponent<CostImageButton>();

            }
        }

        if (hoodsContainer)
        {
            hoodButtons = new CostImageButton[hoodsContainer.childCount];

            for (int i = 0; i < hoodsContainer.childCount; i++)
            {
                hoodButtons[i] = hoodsContainer.GetChild(i).GetComponent<CostImageButton>();
            }
        }

        if(engineTearsContainer)
        {
            engineTearsButtons = new NamedCostButton[engineTearsContainer.childCount];

            for (int i = 0; i < engineTearsContainer.childCount; i++)
            {
                engineTearsButtons[i] = engineTearsContainer.GetChild(i).GetComponent<NamedCostButton>();
            }
        }

        if (suspensionTearsContainer)
        {
            suspensionTearsButtons = new NamedCostButton[suspensionTearsContainer.childCount];

            for (int i = 0; i < suspensionTearsContainer.childCount; i++)
            {
                suspensionTearsButtons[i] = suspensionTearsContainer.GetChild(i).GetComponent<NamedCostButton>();
            }
        }

        if (brakesTearsController)
        {
            brakesTearsButtons = new NamedCostButton[brakesTearsController.childCount];

            for (int i = 0; i < brakesTearsController.childCount; i++)
            {
                brakesTearsButtons[i] = brakesTearsController.GetChild(i).GetComponent<NamedCostButton>();
            }
        }

        if (tiresTearsController)
        {
            tiresTearsButtons = new NamedCostButton[tiresTearsController.childCount];

            for (int i = 0; i < tiresTearsController.childCount; i++)
            {
                tiresTearsButtons[i] = tiresTearsController.GetChild(i).GetComponent<NamedCostButton>();
            }
        }
    }

    public void OnServiceEnter()
    {
        // Paired with OnServiceExit, which turns the camera off again and calls
        // door.ForceTranslate(false).
        camera.gameObject.SetActive(true);
        door.ForceTranslate(true);

        // All car setup needs a player car; its position and rotation are assigned directly, so
        // the car snaps onto carPlace.
        if (gameController && gameController.GetPlayerCar())
        {
            gameController.GetPlayerCar().position = carPlace.position;
            gameController.GetPlayerCar().rotation = carPlace.rotation;


            // Kept for the change handlers, Apply and Reset to use until OnServiceExit clears it.
            tuningController = gameController.GetPlayerCar().GetComponent<CarTuningController>();

            clirrensSlider.value = tuningController.ClirrensValue;
            toneSlider.value = tuningController.ToneValue;
            numberField.text = tuningController.Number;

            carDamage = gameController.GetPlayerCar().GetComponent<VehicleDamage>();

            // Force translate
            InteractiveHolder hushka = gameController.GetPlayerCar().GetComponent<InteractiveHolder>();
            // hushka is optional on the car; when present, it gets the same forced translation as
            // the door.
            if (hushka != null)
            {
                hushka.ForceTranslate(true);
            }

            // Colors
            for (int i = 0; i < colorButtons.Length; i++)
            {
                // Buttons past the car's colour count are hidden, so 8 buttons and 5 colours leave
                // buttons 5 to 7 inactive; each shown button gets its sprite, tint and cost, with
                // lock and time text always off.
                ColorButton colorButton = colorButtons[i];
                colorButton.gameObject.SetActive(i < tuningController.colors.Length);

                if (i < tuningController.colors.Length)
                {
                    CarTuningController.ColorState colorState = tuningController.colors[i];
                    colorButton.image.sprite = colorState.sprite;
                    colorButton.image.color = colorState.spriteColor;

                    colorButton.lockObject.SetActive(false);

                    colorButton.timeText.enabled = false;

                    // The same cost goes to the visible label and to the PaymentButton, so the two
                    // always show one value.
                    colorButton.costText.text = colorState.cost.ToString();
                    colorButton.paymentButton.cost = colorState.cost;
                }
            }

            // OptionalObjects
            for (int i = 0; i < costButtons.Length; i++)
            {
                // OptionalObjects[i] set to true marks an object the car already has: its cost is
                // hidden and its button disabled so it cannot be bought twice, while false shows
                // the price taken from optionalObjects[i].
                CostButton costButton = costButtons[i];
                costButton.gameObject.SetActive(i < tuningController.optionalObjects.Length);

                if (i < tuningController.optionalObjects.Length)
                {
                    CarTuningController.OptionalObject optObj = tuningController.optionalObjects[i];
                    costButton.image.sprite = optObj.sprite;
                    costButton.cost.SetActive(!tuningController.OptionalObjects[i]);
                    costButton.button.interactable = !tuningController.OptionalObjects[i];
                    costButton.costText.text = optObj.cost.ToString();
                    costButton.GetComponent<PaymentButton>().cost = optObj.cost;
                }
            }

            // Wheels
            for (int i = 0; i < wheelButtons.Length; i++)
            {
                // Wheel, spoiler and hood buttons only get their visibility here; each cost is
                // written when that item is picked in its change handler.
                wheelButtons[i].gameObject.SetActive(i < tuningController.customWheels.Length);

            }

            // Spoilers
            for (int i = 0; i < spoilerButtons.Length; i++)
            {
                spoilerButtons[i].gameObject.SetActive(i < tuningController.customSpoilers.Length);

            }

            // Hoods
            for (int i = 0; i < hoodButtons.Length; i++)
            {
                hoodButtons[i].gameObject.SetActive(i < tuningController.customHoods.Length);

            }



            // Rebuild the four upgrade rows from the car's current levels.
            UpdateEngineButtons();
            UpdateSuspensionButtons();
            UpdateBrakesButtons();
            UpdateTiresButtons();

            // Hide whole categories that the car does not support.
            wheelsButton.SetActive(tuningController.customizeWheels);
            paintButton.SetActive(tuningController.customizeColor);
            toneButton.SetActive(tuningController.customizeTone);
            clirrentButton.SetActive(tuningController.customizeClirrens);
            numberButton.SetActive(tuningController.customizeNumber);
            optionalObjButton.SetActive(tuningController.hasOptionalObjects);
            spoilerButton.SetActive(tuningController.customizeSpoiler);
            engineButton.SetActive(tuningController.customizeEngine);
            suspensionButton.SetActive(tuningController.customizeSuspension);
            brakesButton.SetActive(tuningController.customizeBrakess);
            tiresButton.SetActive(tuningController.customizeTires);

        }

        // Entry is tracked twice: once with the true flag, and again with the car's name when the
        // car has a CarDataHolder.
        Analytics.AnalyticsEventTracker.Track(Analytics.FlurryEvent.CAR_SERVICE, true);

        CarDataHolder dataHolder = tuningController ? tuningController.GetComponent<CarDataHolder>() : null;

        if (dataHolder)
        {
            Analytics.AnalyticsEventTracker.Track(Analytics.FlurryEvent.CAR_SERVICE, new KeyValuePair<string, string>("name", dataHolder.carName));
        }
    }

    public void OnServiceExit()
    {
        Analytics.AnalyticsEventTracker.Track(Analytics.FlurryEvent.CAR_SERVICE, true);
        camera.gameObject.SetActive(false);

        // With this null, the change handlers, Apply and Reset all do nothing until the next
        // OnServiceEnter.
        tuningController = null;
        door.ForceTranslate(false);
    }

    /// <summary>
    /// Indices outside cameraPositions are ignored: with 3 positions, index 2 starts the tweens and
    /// index 3 does nothing. Move and rotate share moveDuration, so they finish together.
    /// </summary>
    public void TranslateCameraTo(int positionIndex)
    {
        if (positionIndex >= 0 && positionIndex < cameraPositions.Length)
        {
            camera.transform.DOMove(cameraPositions[positionIndex].position, moveDuration);
            camera.transform.DORotate(cameraPositions[positionIndex].eulerAngles, moveDuration);
        }
    }

    /// <summary>
    /// Passes each slider move straight to the tuning controller; OnToneChanged works the same way.
    /// </summary>
    public void OnClirrensChanged(float value)
    {
        if (tuningController)
        {
            tuningController.SetWheelsClirrens(value);
        }
    }

    /// <summary>
    /// value indexes both customWheels and wheelButtons, so it must be below both lengths or the
    /// lookup throws; the chosen wheel's cost is then copied to its button's label and to its
    /// payment button.
    /// </summary>
    public void OnWheelChanged(int value)
    {
        if (tuningController)
        {
            tuningController.SetWheelIndex(value);

            int cost = tuningController.customWheels[value].cost;
            wheelButtons[value].paymentButton.cost = cost;
            wheelButtons[value].costText.text = cost.ToString();
        }
    }

    public void OnToneChanged(float value)
    {
        if (tuningController)
        {
            tuningController.SetTone(value);
        }
    }

    /// <summary>
    /// Same steps as OnWheelChanged, using colors and colorButtons.
    /// </summary>
    public void OnColorChanged(int value)
    {
        if (tuningController)
        {
            tuningController.SetCarColor(value);

            int cost = tuningController.colors[value].cost;
            colorButtons[value].paymentButton.cost = cost;
            colorButtons[value].costText.text = cost.ToString();
        }
    }

    /// <summary>
    /// Called with the field's text; the string is passed on unchanged.
    /// </summary>
    public void OnNumberChanged(string value)
    {
        if (tuningController)
        {
            tuningController.SetNumber(value);
        }
    }

    /// <summary>
    /// Marks the object as owned and greys out its button, then commits at once through
    /// tuningController.Apply, which bypasses this class's Apply and so logs no analytics event for
    /// it.
    /// </summary>
    public void OnOptionalObjectUnlocked(int index)
    {
        if (tuningController)
        {
            tuningController.SetOptionalObjectEnabled(index, true);
            costButtons[index].cost.SetActive(false);
            costButtons[index].button.interactable = false;

            tuningController.Apply();
        }
    }

    /// <summary>
    /// Same steps as OnWheelChanged, using customSpoilers and spoilerButtons; OnHoodChanged mirrors
    /// it for hoods.
    /// </summary>
    public void OnSpoilerChanged(int index)
    {
        if (tuningController)
        {
            tuningController.SetSpoiler(index);

            int cost = tuningController.customSpoilers[index].cost;

            spoilerButtons[index].paymentButton.cost = cost;
            spoilerButtons[index].costText.text = cost.ToString();
        }
    }

    public void OnHoodChanged(int index)
    {
        if( tuningController)
        {
            tuningController.SetHood(index);

            int cost = tuningController.customHoods[index].cost;

            hoodButtons[index].paymentButton.cost = cost;
            hoodButtons[index].costText.text = cost.ToString();
        }
    }

    /// <summary>
    /// Rows beyond the car's engineTears count are hidden. With level L = tuningController.Engine,
    /// rows up to L show no cost and no lock, row L+1 alone is interactable with its cost shown,
    /// and later rows show both cost and lock. For example, Engine 1 gives rows 0 and 1 without
    /// cost, row 2 buyable and row 3 locked.
    /// </summary>
    public void UpdateEngineButtons()
    {
        for (int i = 0; i < engineTearsButtons.Length; i++)
        {
            engineTearsButtons[i].gameObject.SetActive(i < tuningController.engineTears.Length);

            if(i < tuningController.engineTears.Length)
            {
                NamedCostButton button = engineTearsButtons[i];
               CarTuningController.EngineTear engineTear = tuningController.engineTears[i];

                button.nameText.text = engineTear.name;
                button.costObject.SetActive(i > tuningController.Engine);
                button.lockObject.SetActive(i > tuningController.Engine + 1);

                button.button.interactable = i == tuningController.Engine + 1;

                // previewCostText is filled for every row here, while costText is set only when a
                // row is picked in OnEngineChanged.
                button.previewCostText.text = engineTear.cost.ToString();
            }
        }
    }

    /// <summary>
    /// Same rule as UpdateEngineButtons, driven by Suspension and suspensionTears.
    /// </summary>
    public void UpdateSuspensionButtons()
    {
        for (int i = 0; i < suspensionTearsButtons.Length; i++)
        {
            suspensionTearsButtons[i].gameObject.SetActive(i < tuningController.suspensionTears.Length);

            if (i < tuningController.suspensionTears.Length)
            {
                NamedCostButton button = suspensionTearsButtons[i];
                CarTuningController.SuspensionTears tear = tuningController.suspensionTears[i];

                button.nameText.text = tear.name;
                button.costObject.SetActive(i > tuningController.Suspension);
                button.lockObject.SetActive(i > tuningController.Suspension + 1);

                button.button.interactable = i == tuningController.Suspension + 1;

                button.previewCostText.text = tear.cost.ToString();
            }
        }
    }

    /// <summary>
    /// Same rule, driven by Brakes and brakeTears.
    /// </summary>
    public void UpdateBrakesButtons()
    {
        for (int i = 0; i < brakesTearsButtons.Length; i++)
        {
            brakesTearsButtons[i].gameObject.SetActive(i < tuningController.brakeTears.Length);

            if (i < tuningController.brakeTears.Length)
            {
                NamedCostButton button = brakesTearsButtons[i];
                CarTuningController.BrakeTear tear = tuningController.brakeTears[i];

                button.nameText.text = tear.name;
                button.costObject.SetActive(i > tuningController.Brakes);
                button.lockObject.SetActive(i > tuningController.Brakes + 1);

                button.button.interactable = i == tuningController.Brakes + 1;

                button.previewCostText.text = tear.cost.ToString();
            }
        }
    }

    /// <summary>
    /// Same rule, driven by Tires and tireTears.
    /// </summary>
    public void UpdateTiresButtons()
    {
        for (int i = 0; i < tiresTearsButtons.Length; i++)
        {
            tiresTearsButtons[i].gameObject.SetActive(i < tuningController.tireTears.Length);

            if (i < tuningController.tireTears.Length)
            {
                NamedCostButton button = tiresTearsButtons[i];
                CarTuningController.TireTear tear = tuningController.tireTears[i];

                button.nameText.text = tear.name;
                button.costObject.SetActive(i > tuningController.Tires);
                button.lockObject.SetActive(i > tuningController.Tires + 1);

                button.button.interactable = i == tuningController.Tires + 1;

                button.previewCostText.text = tear.cost.ToString();
            }
        }
    }

    /// <summary>
    /// index addresses both engineTears and engineTearsButtons; the picked row gets its cost on
    /// costText and on the payment button, while lock and interactable states stay as
    /// UpdateEngineButtons last set them.
    /// </summary>
    public void OnEngineChanged(int index)
    {
        if( tuningController)
        {
            tuningController.SetEngine(index);

            CarTuningController.EngineTear engineTear = tuningController.engineTears[index];

            NamedCostButton button = engineTearsButtons[index];
            button.costText.text = engineTear.cost.ToString();

            button.paymentButton.cost = engineTear.cost;
        }
    }

    /// <summary>
    /// Brakes counterpart of OnEngineChanged; OnSuspensionChanged and OnTiresChange follow the same
    /// steps with their own arrays.
    /// </summary>
    public void OnBrakesChanged(int index)
    {
        if (tuningController)
        {
            tuningController.SetBrakes(index);

            CarTuningController.BrakeTear tear = tuningController.brakeTears[index];

            NamedCostButton button = brakesTearsButtons[index];
            button.costText.text = tear.cost.ToString();

            button.paymentButton.cost = tear.cost;
        }
    }

    public void OnSuspensionChanged(int index)
    {
        if (tuningController)
        {
            tuningController.SetSuspension(index);

            CarTuningController.SuspensionTears tear = tuningController.suspensionTears[index];

            NamedCostButton button = suspensionTearsButtons[index];
            button.costText.text = tear.cost.ToString();

            button.paymentButton.cost = tear.cost;
        }
    }

    public void OnTiresChange(int index)
    {
        if (tuningController)
        {
            tuningController.SetTires(index);

            CarTuningController.TireTear tear = tuningController.tireTears[index];

            NamedCostButton button = tiresTearsButtons[index];
            button.costText.text = tear.cost.ToString();

            button.paymentButton.cost = tear.cost;
        }
    }

    /// <summary>
    /// Logs REPAIR_CAR and repairs only when a VehicleDamage was found on the last entry.
    /// </summary>
    public void Repair()
    {
        if(carDamage)
        {
            AnalyticsEventTracker.Track(FlurryEvent.REPAIR_CAR);
            carDamage.Repair();
        }
    }

    /// <summary>
    /// Sends one analytics event for each option GetChanges reports, carrying that option's current
    /// value as text, and only then calls tuningController.Apply; options with no case below are
    /// not logged.
    /// </summary>
    public void Apply()
    {
        if(tuningController)
        {
            // Analytics
            CarTuningController.TuningOptions[] changes = tuningController.GetChanges();

            foreach (var tuneOption in changes)
            {
                switch (tuneOption)
                {
                    case CarTuningController.TuningOptions.BRAKES:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_BRAKES_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.Brakes.ToString())
                        );
                        break;
                    // Float values are formatted with one decimal place, so a ClirrensValue of
                    // 0.46 is sent as 0.5.
                    case CarTuningController.TuningOptions.CLIRRENS:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_CLIRRENS_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.ClirrensValue.ToString("0.0"))
                        );
                        break;
                    case CarTuningController.TuningOptions.ENGINE:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_ENGINE_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.Engine.ToString())
                        );
                        break;
                    case CarTuningController.TuningOptions.SUSPENSION:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_SUSPENSION_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.Suspension.ToString())
                        );
                        break;
                    case CarTuningController.TuningOptions.HOOD:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_HOOD_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.HoodIndex.ToString())
                        );
                        break;
                    case CarTuningController.TuningOptions.WHEEL:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_WHEEL_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.WheelIndex.ToString())
                        );
                        break;
                    case CarTuningController.TuningOptions.SPOILER:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_SPOILER_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.SpoilerIndex.ToString())
                        );
                        break;
                    case CarTuningController.TuningOptions.PAINT:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_COLOR_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.ColorIndex.ToString())
                        );
                        break;
                    case CarTuningController.TuningOptions.NUMBER:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_NUMBER_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.Number.ToString())
                        );
                        break;
                    case CarTuningController.TuningOptions.TONE:
                        AnalyticsEventTracker.Track(
                            FlurryEvent.SERVICE_TONE_CHANGED,
                                new KeyValuePair<string, string>("name", tuningController.ToneValue.ToString("0.0"))
                        );
                        break;
                }
            }


            // Tuning
            tuningController.Apply();
        }
    }

    /// <summary>
    /// Calls tuningController.Reset, then copies the resulting clirrens and tone values back into
    /// the sliders; numberField and the button rows are not refreshed here.
    /// </summary>
    public void Reset()
    {
        if(tuningController)
        {
            tuningController.Reset();
            clirrensSlider.value = tuningController.ClirrensValue;
            toneSlider.value = tuningController.ToneValue;
        }
    }
}
