/*
 * Holds a car's current tuning choices (wheels, spoiler, hood, window tone, ride height, paint,
 * plate number, optional parts and engine, suspension, brake and tire tiers) and applies each one
 * to scene objects or to the vehicle controller through its Set methods. Start collects child
 * CustomWheel components into their id groups and then, when saveInPrefs is set, loads every
 * choice from PlayerPrefs; Apply and OnDisable write them back. Save does nothing until Load has
 * finished, so a component disabled before loading leaves stored values alone. Apply and Load copy
 * the current values into the last* fields, Reset pushes that copy back through the setters, and
 * GetChanges compares the two sets. SerrializeTuningState and DeserrializeTuningState turn eleven
 * of the values into a pipe-separated string and back in one fixed order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(CarPainter))]
public class CarTuningController : MonoBehaviour
{

    public const int COST_FREE = 0;
    /// <summary>
    /// Number of fields SerrializeTuningState joins and the minimum count DeserrializeTuningState
    /// accepts, so it must change together with both.
    /// </summary>
    public const int SERIALIZED_TUNING_PARAMETERS = 11;

    public bool saveInPrefs = true;
    /// <summary>
    /// Prefix of every PlayerPrefs key, for example "prefs_tag_wheel"; two cars with the same tag
    /// read and overwrite the same saved tuning.
    /// </summary>
    public string prefsTag = "prefs_tag";

    public enum TuningOptions
    {
        WHEEL,
        SPOILER,
        HOOD,
        TONE,
        CLIRRENS,
        PAINT,
        NUMBER,
        ENGINE,
        SUSPENSION,
        TIRES,
        BRAKES
    }

    /// <summary>
    /// Current selections, written by the Set methods together with the visible change, while the
    /// last* fields below keep the values from the latest Apply or Load.
    /// </summary>
    public int WheelIndex { get; internal set; }
    public float ClirrensValue { get; internal set; }
    public float ToneValue { get; internal set; }
    public int ColorIndex { get; internal set; }
    public string Number { get; internal set; }
    /// <summary>
    /// One flag per optionalObjects entry at the same index; Awake sizes it and Load resizes it to
    /// keep that match.
    /// </summary>
    public bool[] OptionalObjects { get; internal set; }
    public int SpoilerIndex { get; internal set; }
    public int HoodIndex { get; internal set; }
    public int Engine { get; internal set; }
    public int Brakes { get; internal set; }
    public int Suspension { get; internal set; }
    public int Tires { get; internal set; }
    
	/// <summary>
	/// Snapshot that Reset restores and GetChanges compares against.
	/// </summary>
	private int lastWheelIndex = 0;
	private float lastClirrensValue = 0;
	private float lastToneValue = 0;
	private int lastColorIndex = 0;
    private string lastNumber = string.Empty;
    /// <summary>
    /// Held as a clone, so later toggles of OptionalObjects leave the snapshot unchanged.
    /// </summary>
    private bool[] lastOptionalObjects = new bool[0];
    private int lastSpoilerIndex = 0;
    private int lastHoodIndex = 0;
    private int lastEngine = 0;
    private int lastBrakes = 0;
    private int lastSuspension = 0;
    private int lastTires = 0;
    /// <summary>
    /// Becomes true only at the end of Load; until then Save returns without writing.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Material copy made by SetTone when toner.useClose is set; each new call destroys the
    /// previous copy, so at most one is kept here.
    /// </summary>
    private Material toneClone;

	/// <summary>
	/// Wheel whose local Y position SetWheelsClirrens moves between minPosition and maxPosition.
	/// </summary>
	[System.Serializable]
	public class WheelTransform
	{
		public Transform transform;
		[Space]
		public float minPosition;
		public float maxPosition;
	}

	/// <summary>
	/// Group of wheel transforms sharing an id, filled in Start from child components and switched
	/// on or off together.
	/// </summary>
	[System.Serializable]
	public class CustomWheel
	{
		public int id;
        public int cost;
		public List<Transform> wheels = new List<Transform>();
		
		public void SetActive(bool value)
		{
			foreach(Transform t in wheels)
				t.gameObject.SetActive(value);
		}
	}

    /// <summary>
    /// SetActive skips an entry without a transform, so selecting such an entry hides every other
    /// spoiler and shows nothing; CustomHood below works the same way.
    /// </summary>
    [System.Serializable]
    public class CustomSpoiler
    {
        public Transform spoiler;
        public int cost;

        public void SetActive(bool value)
        {
            if(spoiler)
                spoiler.gameObject.SetActive(value);
        }
    }

    [System.Serializable]
    public class CustomHood
    {
        public Transform hood;
        public int cost;

        public void SetActive(bool value)
        {
            if(hood)
                hood.gameObject.SetActive(value);
        }
    }
	
	/// <summary>
	/// SetCarColor passes the whole entry to this object's CarPainter, while tuningPainters get
	/// tuningColor when customTuningColor is set and color otherwise.
	/// </summary>
	[System.Serializable]
	public class ColorState
	{
		public Color color = Color.white;

        [Space]
        public bool customTuningColor;
        public Color tuningColor = Color.white;

        public Material material;
        [Space]
        public Sprite sprite;
        public Color spriteColor = Color.white;
        [Space]
        public int cost = 500;
	}

    /// <summary>
    /// The id is what UnlockOptionalObject and LockOptionalObject match on; the array index is what
    /// OptionalObjects and prefs use.
    /// </summary>
    [System.Serializable]
    public class OptionalObject
    {
        public int id = -1;
        [Space]
        public GameObject optionalObject;
        public Sprite sprite;
        public int cost = 100;
    }

	/// <summary>
	/// With useClose, SetTone edits a fresh copy of material; without it, the shared material
	/// itself is changed for every renderer using it.
	/// </summary>
	[System.Serializable]
	public class GlassTone
	{
        public bool useClose;
		public Material material;
		public Renderer[] renderers = new Renderer[0];
	}

    /// <summary>
    /// Selecting a tier copies maxSpeed to maxSpeedForward and driverForce to maxDriveForce.
    /// </summary>
    [System.Serializable]
    public class EngineTear
    {
        public string name = "custom";
        public float driverForce;
        public float maxSpeed;
        public int cost = 500;
    }

    /// <summary>
    /// brakeBalance goes to the same controller field as the suspension tier's breakBalance, so
    /// whichever setter runs last decides it.
    /// </summary>
    [System.Serializable]
    public class BrakeTear
    {
        public string name = "custom";
        public float breakForce;
        [Range(0f, 1f)]
        public float brakeBalance;

        public int cost = 500;
    }

    /// <summary>
    /// frictionValue is copied to the controller's tireFriction.
    /// </summary>
    [System.Serializable]
    public class TireTear
    {
        public string name = "custom";
        public float frictionValue;

        public int cost = 500;
    }

    /// <summary>
    /// breakBalance shares its controller field with BrakeTear; Load and Reset set suspension
    /// before brakes, so the brake tier wins there, while DeserrializeTuningState sets brakes
    /// first, so the suspension tier wins.
    /// </summary>
    [System.Serializable]
    public class SuspensionTears
    {
        public string name = "custom";
        [Range(0f, 1f)]
        public float antirollValue;
        [Range(0f, 1f)]
        public float driveBalance = 0.5f;
        [Range(0f, 1f)]
        public float breakBalance;

        public int cost = 500;
    }
	
	/// <summary>
	/// WheelIndex indexes this array; each entry's id links it to child CustomWheel components.
	/// </summary>
	[Space]
	public CustomWheel[] customWheels = new CustomWheel[0];
    public CustomSpoiler[] customSpoilers = new CustomSpoiler[0];
    public CustomHood[] customHoods = new CustomHood[0];
    [Space]
    public GlassTone toner = new GlassTone();
    [Range(0f, 1f)]
	public float defaultTone = 0.5f;
	[Space]
	public WheelTransform[] wheels = new WheelTransform[0];
    [Range(0f, 1f)]
	public float defaultClirrens = 0.5f;
	[Space]
	public ColorState[] colors = new ColorState[0];
	[Space]
	public string defaultNumber = "PLAYER";
	[Space]
    public OptionalObject[] optionalObjects = new OptionalObject[0];
    public EngineTear[] engineTears = new EngineTear[0];
    public SuspensionTears[] suspensionTears = new SuspensionTears[0];
    public BrakeTear[] brakeTears = new BrakeTear[0];
    public TireTear[] tireTears = new TireTear[0];
	/// <summary>
	/// Extra painters that receive only a plain Color, in addition to the CarPainter on this
	/// object.
	/// </summary>
	[Space]
    public CarPainter[] tuningPainters = new CarPainter[0];

    /// <summary>
    /// Randomize checks the flags for wheels, spoiler, hood, tone, ride height, paint, number and
    /// optional objects; the default* values are what Load uses when a key is missing.
    /// </summary>
    [Header("Wheels")]
    public bool customizeWheels = false;
    public int defaultWheel = 0;

    [Header("Spoiler")]
    public bool customizeSpoiler = false;
    public int defaultSpoiler = 0;

    [Header("Hood")]
    public bool customizeHood = false;
    public int defaultHood = 0;

    [Header("Tone")]
    public bool customizeTone = false;

    [Header("Clirrens")]
    public bool customizeClirrens = false;

    [Header("Paint")]
    public bool customizeColor = false;
    public int defaultColor = 0;

    [Header("Number")]
    public bool customizeNumber = false;
    /// <summary>
    /// SetNumber calls this without a null check, so it must be assigned whenever Load, Reset,
    /// Randomize or deserialization reaches SetNumber.
    /// </summary>
    public CarNumberController numberController;

    [Header("Optional Objects")]
    public bool hasOptionalObjects = false;

    /// <summary>
    /// When unassigned, the tier setters still record the index but change no driving values.
    /// </summary>
    [Header("Tuning")]
    public EVP.VehicleController vehicleController;

    [Header("Engine")]
    public bool customizeEngine = false;
    public int defaultEngine = 0;

    [Header("Suspension")]
    public bool customizeSuspension = false;
    public int defaultSuspension = 0;

    [Header("Brakes")]
    public bool customizeBrakess = false;
    public int defaultBrakes = 0;

    [Header("Tires")]
    public bool customizeTires = false;
    public int defaultTires = 0;
    
	/// <summary>
	/// Sizing both arrays here, before Start, lets SetOptionalObjectEnabled index them even when
	/// Load never runs.
	/// </summary>
	private void Awake()
	{
		OptionalObjects = new bool[optionalObjects.Length];
        lastOptionalObjects = (bool[])OptionalObjects.Clone();
    }

    /// <summary>
    /// Each child CustomWheel is added to every group with a matching id; one matching none stays
    /// hidden. Without saveInPrefs no group is reactivated here, so all custom wheels stay hidden
    /// until SetWheelIndex runs.
    /// </summary>
    private void Start()
	{
		// Assign custom wheels to corresponding wheel IDs
		foreach(global::CustomWheel customWheel in GetComponentsInChildren<global::CustomWheel>(true))
		{
			foreach(CustomWheel wheelID in customWheels)
				if(customWheel.ID == wheelID.id)
					wheelID.wheels.Add(customWheel.transform);
			// Every found child is switched off, matched or not; the later SetWheelIndex turns the
			// chosen group back on.
			customWheel.gameObject.SetActive(false);
		}
		
		if (saveInPrefs)
			Load();
    }

    /// <summary>
    /// Stores the current values, including ones never applied, when the object is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (saveInPrefs)
            Save();
    }

	/// <summary>
	/// Apply changes to car. Save last change. (Used in Tuning car scene).
	/// </summary>
    public void Apply()
    {
		// Save
        lastWheelIndex = WheelIndex;
		lastClirrensValue = ClirrensValue;
		lastToneValue = ToneValue;
		lastColorIndex = ColorIndex;
        lastNumber = Number;
        lastOptionalObjects = (bool[])OptionalObjects.Clone();
        lastSpoilerIndex = SpoilerIndex;
        lastHoodIndex = HoodIndex;
        lastEngine = Engine;
        lastBrakes = Brakes;
        lastSuspension = Suspension;
        lastTires = Tires;
		
		// Writes the values just copied, so prefs and snapshot agree.
		if(saveInPrefs)
            Save();
    }
	
	/// <summary>
	/// Loads the saved tuning options.
	/// </summary>
	void Load()
	{
		// Load options
        SetWheelIndex(PlayerPrefs.GetInt(this.prefsTag + "_wheel", defaultWheel));
        // The setters ignore out-of-range indices: a stored wheel 5 with three groups leaves
        // WheelIndex at 0 and no group switched on.
        SetTone(PlayerPrefs.GetFloat(this.prefsTag + "_tone", defaultTone));
        SetWheelsClirrens(PlayerPrefs.GetFloat(this.prefsTag + "_clirrens", defaultClirrens));
        SetCarColor(PlayerPrefs.GetInt(this.prefsTag + "_color", defaultColor));
        SetNumber(PlayerPrefs.GetString(this.prefsTag + "_car_number", defaultNumber));
        SetSpoiler(PlayerPrefs.GetInt(this.prefsTag + "_spoiler", defaultSpoiler));
        SetHood(PlayerPrefs.GetInt(this.prefsTag + "_hood", defaultHood));
        SetEngine(PlayerPrefs.GetInt(this.prefsTag + "_engine", defaultEngine));
        // This key suffix must stay identical to the one in Save, or the suspension tier is never
        // restored.
        SetSuspension(PlayerPrefs.GetInt(this.prefsTag + "_susension", defaultSuspension));
        SetBrakes(PlayerPrefs.GetInt(this.prefsTag + "_brakes", defaultBrakes));
        SetTires(PlayerPrefs.GetInt(this.prefsTag + "_tires", defaultTires));

        // Optional objects
        OptionalObjects = ExtendedPrefs.GetBoolArray(this.prefsTag + "_optional_objects", false, 0);
        // Resizes stored flags to the current object count: three saved flags and five objects
        // give the three saved values followed by two false; extra saved flags are dropped.
        if (OptionalObjects.Length != optionalObjects.Length)
        {
            bool[] newOptionalObjects = new bool[optionalObjects.Length];
            for(int i = 0; i< newOptionalObjects.Length; i++)
            {
                if (i < OptionalObjects.Length)
                    newOptionalObjects[i] = OptionalObjects[i];
            }
            OptionalObjects = newOptionalObjects;
        }
        // Pushes each flag to its GameObject, since the array alone shows nothing.
        for (int i = 0; i < OptionalObjects.Length; i++)
        {
            SetOptionalObjectEnabled(i, OptionalObjects[i]);
        }
		
		// Save last applying
		lastWheelIndex = WheelIndex;
        lastClirrensValue = ClirrensValue;
        lastToneValue = ToneValue;
        lastColorIndex = ColorIndex;
        lastNumber = Number;
        lastOptionalObjects = (bool[])OptionalObjects.Clone();
        lastSpoilerIndex = SpoilerIndex;
        lastHoodIndex = HoodIndex;
        lastEngine = Engine;
        lastBrakes = Brakes;
        lastSuspension = Suspension;
        lastTires = Tires;
        // Only from here may Save write; with the snapshot above, GetChanges reports nothing right
        // after loading.
        loaded = true;
	}
	
	/// <summary>
	/// Saves tuning options to memory.
	/// </summary>
	void Save()
	{
        // Prevents defaults from overwriting stored values when the object is disabled before Load
        // has run.
        if (!loaded)
            return;

		PlayerPrefs.SetInt(this.prefsTag + "_wheel", WheelIndex);
		PlayerPrefs.SetFloat(this.prefsTag + "_tone", ToneValue);
		PlayerPrefs.SetFloat(this.prefsTag + "_clirrens", ClirrensValue);
		PlayerPrefs.SetInt(this.prefsTag + "_color", ColorIndex);
        PlayerPrefs.SetString(this.prefsTag + "_car_number", Number);

        // Optional objects
        ExtendedPrefs.SetBoolArray(this.prefsTag + "_optional_objects", OptionalObjects);

        PlayerPrefs.SetInt(this.prefsTag + "_spoiler", SpoilerIndex);
        PlayerPrefs.SetInt(this.prefsTag + "_hood", HoodIndex);
        PlayerPrefs.SetInt(this.prefsTag + "_engine", Engine);
        PlayerPrefs.SetInt(this.prefsTag + "_brakes", Brakes);
        PlayerPrefs.SetInt(this.prefsTag + "_susension", Suspension);
        PlayerPrefs.SetInt(this.prefsTag + "_tires", Tires);
	}

	/// <summary>
	/// Reset to last saved options.
	/// </summary>
    public void Reset()
	{
		// Apply last
        SetWheelIndex(lastWheelIndex);
        // Replays the snapshot through the setters so objects, materials and controller values
        // follow too; the snapshot itself stays as it is.
        SetTone(lastToneValue);
        SetWheelsClirrens(lastClirrensValue);
        SetCarColor(lastColorIndex);
        SetNumber(lastNumber);
        // Loops over the snapshot's length, so flags beyond it keep their current values.
        for(int i=0;i<lastOptionalObjects.Length;i++)
            SetOptionalObjectEnabled(i, lastOptionalObjects[i]);
        SetSpoiler(lastSpoilerIndex);
        SetHood(lastHoodIndex);
        SetEngine(lastEngine);
        SetSuspension(lastSuspension);
        SetBrakes(lastBrakes);
        SetTires(lastTires);
    }
	
	/// <summary>
	/// Randomize tuning options.
	/// </summary>
    public void Randomize()
	{
		// Randomize options
        if (customizeWheels && customWheels.Length > 0)
            SetWheelIndex(Random.Range(0, customWheels.Length));
        // The float Random.Range includes both ends, while the int overload used for indices
        // excludes the upper bound, so each drawn index is valid.
        if (customizeClirrens)
            SetWheelsClirrens(Random.Range(0f, 1f));
        if (customizeTone)
            SetTone(Random.Range(0f, 1f));
        if (customizeColor && colors.Length > 0)
            SetCarColor(Random.Range(0, colors.Length));
        // The number goes back to defaultNumber instead of a random value.
        if (customizeNumber)
            SetNumber(defaultNumber);
        if (hasOptionalObjects)
        {
            for (int i = 0; i < optionalObjects.Length; i++)
            {
                // Each object is switched on with roughly even odds, independently of the others.
                SetOptionalObjectEnabled(i, Random.Range(0f, 1f) >= 0.5f);
            }
        }
        // With an empty array Random.Range(0, 0) returns 0 and the setter's loop does nothing;
        // tiers are never randomized.
        if(customizeSpoiler)
            SetSpoiler(Random.Range(0, customSpoilers.Length));
        if (customizeHood)
            SetHood(Random.Range(0, customHoods.Length));
    }
	
	/// <summary>
	/// Clamps first, then interpolates only Y: value 0.25 with min -0.1 and max 0.1 puts the wheel
	/// at -0.05.
	/// </summary>
	public void SetWheelsClirrens(float value)
	{
		this.ClirrensValue = Mathf.Clamp01(value);
		
		foreach(WheelTransform t in this.wheels)
		{
			Vector3 pos = t.transform.localPosition;
			pos.y = Mathf.Lerp(t.minPosition, t.maxPosition, this.ClirrensValue);
			t.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// The tone becomes the material's alpha, clamped to 0..1.
	/// </summary>
	public void SetTone(float value)
	{
		this.ToneValue = Mathf.Clamp01(value);
		
		// With useClose each call makes a new copy and destroys the previous one, so repeated
		// slider moves don't pile up materials.
		Material mat = this.toner.useClose ? Material.Instantiate(this.toner.material) : this.toner.material;
		if (this.toner.useClose)
		{
			Destroy(this.toneClone);
			this.toneClone = mat;
		}
		Color thisColor = mat.color;
		thisColor.a = this.ToneValue;
		mat.color = thisColor;
		foreach(Renderer r in this.toner.renderers)
			r.material = mat;
	}

	/// <summary>
	/// An out-of-range index returns early and leaves the previous selection visible; otherwise
	/// exactly one group ends up active.
	/// </summary>
	public void SetWheelIndex(int index)
	{
		if(index < 0 || index >= this.customWheels.Length) return;

		this.WheelIndex = index;
		
		for(int i=0;i<this.customWheels.Length;i++)
		{
			this.customWheels[i].SetActive(i == index);
		}
	}
	
	/// <summary>
	/// Out-of-range indices are ignored; tuningPainters are painted before this object's own
	/// CarPainter.
	/// </summary>
	public void SetCarColor(int index)
	{
		if(index < 0 || index >= this.colors.Length) return;
		
		this.ColorIndex = index;

        // RequireComponent normally guarantees this painter; if it is absent, only a log line is
        // written.
        var cp = GetComponent<CarPainter>();
        foreach (CarPainter t in tuningPainters)
        {
            t.SetColor(colors[index].customTuningColor ? colors[index].tuningColor : colors[index].color);
        }
		if(cp)
			cp.SetColor(colors[ColorIndex]);
        else
            Debug.Log(this.gameObject.name + " : " +this.name + " : Cannot find CarPainter!");
    }

    /// <summary>
    /// Any string is accepted and passed on unchanged.
    /// </summary>
    public void SetNumber(string number)
    {
        this.Number = number;
        numberController.SetNumber(this.Number);
    }

    /// <summary>
    /// No range check: an index such as -1 is stored and hides every spoiler; SetHood behaves the
    /// same.
    /// </summary>
    public void SetSpoiler(int index)
    {
        this.SpoilerIndex = index;
        for (int i = 0; i < this.customSpoilers.Length; i++)
        {
            this.customSpoilers[i].SetActive(i == index);
        }
    }

    public void SetHood(int index)
    {
        this.HoodIndex = index;
        for (int i = 0; i < this.customHoods.Length; i++)
        {
            this.customHoods[i].SetActive(i == index);
        }
    }

    /// <summary>
    /// Relies on OptionalObjects having the same length as optionalObjects, which Awake and Load
    /// keep.
    /// </summary>
    public void SetOptionalObjectEnabled(int index, bool value)
    {
        if (index < 0 || index >= optionalObjects.Length)
            return;

        this.OptionalObjects[index] = value;
        optionalObjects[index].optionalObject.SetActive(value);
    }

    /// <summary>
    /// Acts on every entry sharing the id; an unknown id changes nothing. LockOptionalObject
    /// mirrors this with false.
    /// </summary>
    public void UnlockOptionalObject(int id)
    {
        for(int i = 0;i < optionalObjects.Length;i++)
        {
            if (optionalObjects[i].id == id)
                SetOptionalObjectEnabled(i, true);
        }
    }

    public void LockOptionalObject(int id)
    {
        for (int i = 0; i < optionalObjects.Length; i++)
        {
            if (optionalObjects[i].id == id)
                SetOptionalObjectEnabled(i, false);
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored and leave the current tier and controller values in place.
    /// </summary>
    public void SetEngine(int index)
    {
        if (index < 0 || index >= engineTears.Length)
            return;

        Engine = index;

        EngineTear tear = engineTears[index];
        if (vehicleController)
        {
            vehicleController.maxSpeedForward = tear.maxSpeed;
            vehicleController.maxDriveForce = tear.driverForce;
        }
    }
    
    /// <summary>
    /// Writes antiRoll, driveBalance and brakeBalance; see SuspensionTears for the brakeBalance
    /// overlap.
    /// </summary>
    public void SetSuspension(int index)
    {
        if (index < 0 || index >= suspensionTears.Length)
            return;

        Suspension = index;

        SuspensionTears tear = suspensionTears[index];
        if (vehicleController)
        {
            vehicleController.antiRoll = tear.antirollValue;
            vehicleController.driveBalance = tear.driveBalance;
            vehicleController.brakeBalance = tear.breakBalance;
        }
    }
    
    /// <summary>
    /// Overwrites the controller's brakeBalance that a suspension tier may have set.
    /// </summary>
    public void SetBrakes(int index)
    {
        if (index < 0 || index >= brakeTears.Length)
            return;

        Brakes = index;

        BrakeTear tear = brakeTears[index];
        if (vehicleController)
        {
            vehicleController.maxBrakeForce = tear.breakForce;
            vehicleController.brakeBalance = tear.brakeBalance;
        }
    }
    
    /// <summary>
    /// Only friction changes; out-of-range indices are ignored.
    /// </summary>
    public void SetTires(int index)
    {
        if (index < 0 || index >= tireTears.Length)
            return;

        Tires = index;

        TireTear tear = tireTears[index];
        if (vehicleController)
        {
            vehicleController.tireFriction = tear.frictionValue;
        }
    }

    /// <summary>
    /// Gets the list of changes between last custom options. (Used in Tuning Slots).
    /// </summary>
    /// <returns>The changes.</returns>
    public TuningOptions[] GetChanges()
    {
        // Each field is compared with the last Apply or Load snapshot and added in this fixed
        // order; nothing changed gives an empty array.
        List<TuningOptions> changedOptions = new List<TuningOptions>();

        if (this.lastWheelIndex != this.WheelIndex)
            changedOptions.Add(TuningOptions.WHEEL);

        if (this.lastSpoilerIndex != this.SpoilerIndex)
            changedOptions.Add(TuningOptions.SPOILER);

        if (this.lastHoodIndex != this.HoodIndex)
            changedOptions.Add(TuningOptions.HOOD);

        if (lastColorIndex != ColorIndex)
            changedOptions.Add(TuningOptions.PAINT);

        if (lastNumber != Number)
            changedOptions.Add(TuningOptions.NUMBER);

        if (lastClirrensValue != ClirrensValue)
            changedOptions.Add(TuningOptions.CLIRRENS);

        if (lastToneValue != ToneValue)
            changedOptions.Add(TuningOptions.TONE);

        if (lastEngine != Engine)
            changedOptions.Add(TuningOptions.ENGINE);

        if (lastSuspension != Suspension)
            changedOptions.Add(TuningOptions.SUSPENSION);

        if (lastTires != Tires)
            changedOptions.Add(TuningOptions.TIRES);

        if (lastBrakes != Brakes)
            changedOptions.Add(TuningOptions.BRAKES);

        return changedOptions.ToArray();
    }

    /// <summary>
    /// Creates string from current custom options.
    /// </summary>
    /// <returns>The serialized tuning state.</returns>
    public string SerrializeTuningState()
    {
        // Field order: engine, brakes, suspension, tires, wheel, ride height, tone, color, number,
        // hood, spoiler, for example "2|0|1|0|3|0.5|0.5|4|PLAYER|0|1".
        string result = string.Empty;

        List<string> parameters = new List<string>();

        parameters.Add(this.Engine.ToString());
        parameters.Add(this.Brakes.ToString());
        parameters.Add(this.Suspension.ToString());
        parameters.Add(this.Tires.ToString());
        parameters.Add(this.WheelIndex.ToString());
        parameters.Add(this.ClirrensValue.ToString());
        parameters.Add(this.ToneValue.ToString());
        parameters.Add(this.ColorIndex.ToString());
        parameters.Add(this.Number.ToString());
        parameters.Add(this.HoodIndex.ToString());
        parameters.Add(this.SpoilerIndex.ToString());

        // Floats use ToString and float.Parse with the current culture on both sides.
        result = string.Join("|", parameters.ToArray());

        Debug.Log(this.gameObject.name + " : Serialized tuning state : " + result);

        return result;
    }

    /// <summary>
    /// Deserrializes the tuning state to slot options. (Used in Tuning Slots).
    /// </summary>
    /// <param name="input">Input.</param>
    public void DeserrializeTuningState(string input)
    {
        // The queue hands out fields in the same order SerrializeTuningState wrote them.
        Queue<string> parameters = new Queue<string>(input.Split('|'));

        // Only a minimum is checked: fields past the eleventh are ignored, and a non-numeric field
        // makes Parse throw partway through.
        if(parameters.Count < SERIALIZED_TUNING_PARAMETERS) { 
            Debug.Log(this.gameObject.name + " : Cannot deserrialize tuning state (Expected " + SERIALIZED_TUNING_PARAMETERS + " params, but count is " + parameters.Count);
            return;
        }

        // Each setter applies its own range check, so an out-of-range index leaves that option as
        // it was while the others still change.
        SetEngine(int.Parse(parameters.Dequeue()));
        SetBrakes(int.Parse(parameters.Dequeue()));
        SetSuspension(int.Parse(parameters.Dequeue()));
        SetTires(int.Parse(parameters.Dequeue()));
        SetWheelIndex(int.Parse(parameters.Dequeue()));
        SetWheelsClirrens(float.Parse(parameters.Dequeue()));
        SetTone(float.Parse(parameters.Dequeue()));
        SetCarColor(int.Parse(parameters.Dequeue()));
        SetNumber(parameters.Dequeue());
        SetHood(int.Parse(parameters.Dequeue()));
        SetSpoiler(int.Parse(parameters.Dequeue()));
    }
}
