/*
 * Tracks a car's fuel from 0 to 100, burning speedOfUse units per second in FixedUpdate and
 * blocking the throttle through MovementBlocker while fuel is below threshold. The level is loaded
 * from PlayerPrefs under prefsTag on enable and saved on disable and after each refill.
 */
using UnityEngine;

public class Gasoline : MonoBehaviour
{
    public string prefsTag = "gasoline";

    [Range(0, 100f)]
    public float gasoline;

    [Range(0, 50f)]
    public float threshold;

    public float speedOfUse = 0.05f;
    private float timeToSaveGasoline = 30f;

    private float time;
    private bool spend = true;

    private bool lowerThanThreshold;
    private bool refueling;

    private float timeToEnableGasStationPlace;
    private GameObject gasStationPlace;

    private GuiController3 guiCtrl;

    private EVP.VehicleController vehicleController;
    private MovementBlocker movementBlocker;

    public bool CanRefuelByVideo { get; set; }

    void Awake()
    {
        vehicleController = GetComponent<EVP.VehicleController>();
        movementBlocker = GetComponent<MovementBlocker>();

        CanRefuelByVideo = true;
    }

    void OnEnable()
    {
        Read();
    }

    void OnDisable()
    {
        Save();
    }

    void FixedUpdate()
    {
        // Example: at the default speedOfUse of 0.05, a full tank empties after 2000 seconds of
        // physics time.
        gasoline = Mathf.Clamp(gasoline - Time.fixedDeltaTime * speedOfUse, 0, 100);

        if (movementBlocker)
        {
            movementBlocker.throttleBlocked = (gasoline < threshold);
        }
    }

    public void RefuelBy(float value)
    {
        gasoline = Mathf.Clamp(gasoline + value, 0, 100);

        Save();
    }

    public void SetGasolineFull()
    {
        gasoline = 100f;

        Save();
    }

    public void RefuelWithCans()
    {
        if (!lowerThanThreshold) return;
    }

    public void OnBtnRefuel()
    {
        if (AdsManager.Instance)
        {
            if (!AdsManager.Instance.ShowAdsReward())
            {
                // When no ad is shown, GameController3 is asked by message to run its connection
                // check.
                GameController3 gc = GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>();
                gc.SendMessage("CheckInternetConnection");
            }
        }
    }

    public void FuelReward()
    {
        // Adds 20 fuel as an ad reward; e.g. 90 becomes 100 after clamping.
        gasoline += 20;
        gasoline = Mathf.Clamp(gasoline, 0, 100);
        Save();
    }

    private void Read()
    {
        // The current field value is the fallback when nothing is saved yet.
        gasoline = PlayerPrefs.GetFloat(prefsTag, gasoline);
    }

    private void Save()
    {
        PlayerPrefs.SetFloat(prefsTag, gasoline);
    }
}
