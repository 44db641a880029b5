/*
 * Drives refuelling at a gas station: the nozzle (staticPistol) moves between its holder and the
 * car's gasoline point, gasoline can be bought only while it sits in the car, and driving away
 * with it attached swaps it for a thrown copy. The car's CarBehaviour and Gasoline are looked up
 * in OnCarEnter and used by every later step, so OnCarEnter has to run first. Steps raise
 * UnityEvents for scene hooks, and buying also raises the static onRefuel event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GasStation : MonoBehaviour
{
    public delegate void GasStationDelegate(GasStation gasStation, float oldValue, float newValue);
    /// <summary>
    /// Static so listeners can watch every station; arguments are the station, the fuel before
    /// refuelling and the amount added.
    /// </summary>
    public static event GasStationDelegate onRefuel;

    public Transform staticPistol;
    public Transform thrownPistol;
    public Transform pistolPlace;

    public GameObject pistolInteractive;

    [Space]
    public Sprite imgOpenGasolineDoor;

    [Space]
    public GameController3 gameCtrl;
    public GuiController3 guiCtrl;

    [Space]
    public UnityEvent onPistolInCar;
    public UnityEvent onGasolineBought;
    public UnityEvent onPistolReturned;

    [Space]
    public UnityEvent onPistolThrown;
    public UnityEvent onThrownPistolReturned;

    private bool carInPlace;
    private bool gasolineDoorOpened;

    private bool pistolInCar;
    private bool gasolineBought;
    private bool tearOffGasStationPistol;
    private Vector3 tearOffPistolInitPos;
    private Quaternion tearOffPistolInitRot;

    private CarBehaviour carBehaviour;
    private Gasoline gasoline;

    private void Start()
    {
        // Both pistols start at the holder with zero offsets; the thrown one stays hidden until
        // ThrowOutPistol.
        staticPistol.SetParent(pistolPlace);
        staticPistol.localPosition = Vector3.zero;
        staticPistol.localEulerAngles = Vector3.zero;

        thrownPistol.gameObject.SetActive(false);

        thrownPistol.SetParent(pistolPlace);
        thrownPistol.localPosition = Vector3.zero;
        thrownPistol.localEulerAngles = Vector3.zero;
    }

    public void OnCarEnter()
    {
        carBehaviour = gameCtrl.GetPlayerCar().GetComponent<CarBehaviour>();
        gasoline = gameCtrl.GetPlayerCar().GetComponent<Gasoline>();
    }

    public void OnCarExit()
    {
        if (pistolInCar)
        {
            ThrowOutPistol();
        }

        pistolInCar = false;
        gasolineBought = false;
    }

    public void PlacePistolToGasTank()
    {
        Debug.Log("Gas opened " + carBehaviour.GasTankOpened);
        // After buying, the nozzle cannot be placed again until OnCarExit clears gasolineBought.
        if (gasolineBought) return;

        if (carBehaviour.GasTankOpened)
        {
            staticPistol.SetParent(carBehaviour.gasolinePoint);
            staticPistol.localPosition = Vector3.zero;
            staticPistol.localEulerAngles = Vector3.zero;

            onPistolInCar.Invoke();

            pistolInCar = true;

            // The tank interaction is hidden while the nozzle occupies it.
            carBehaviour.gasTankInteractive.SetActive(false);
        }
        else
        {
            guiCtrl.ShowHelpImage(imgOpenGasolineDoor);
        }
    }

    public void ReturnPistol()
    {
        if (!pistolInCar) return;

        staticPistol.SetParent(pistolPlace);
        staticPistol.localPosition = Vector3.zero;
        staticPistol.localEulerAngles = Vector3.zero;

        onPistolReturned.Invoke();

        pistolInCar = false;
        carBehaviour.gasTankInteractive.SetActive(true);
        // The nozzle stays interactive only if nothing was bought yet.
        pistolInteractive.SetActive(!gasolineBought);
    }

    public void ReturnThrownPistol()
    {
        if (!thrownPistol.gameObject.activeSelf) return;

        onThrownPistolReturned.Invoke();

        carBehaviour.gasTankInteractive.SetActive(true);

        staticPistol.gameObject.SetActive(true);
        staticPistol.SetParent(pistolPlace);
        staticPistol.localPosition = Vector3.zero;
        staticPistol.localEulerAngles = Vector3.zero;

        // The active thrown pistol is left behind unparented and a hidden copy takes its place at
        // the holder for the next throw; Instantiate copies the active state, hence the
        // SetActive(false).
        thrownPistol.SetParent(null);
        thrownPistol = Instantiate(thrownPistol.gameObject).transform;
        thrownPistol.gameObject.SetActive(false);
        thrownPistol.SetParent(pistolPlace);
        thrownPistol.localPosition = Vector3.zero;
        thrownPistol.localEulerAngles = Vector3.zero;
    }

    public void BuyGasoline()
    {
        if (!pistolInCar) return;

        if (onRefuel != null)
        {
            // Listeners get the fuel level before the refill; 100 is added and Gasoline clamps the
            // result to 100.
            onRefuel(this, gasoline.gasoline, 100f);
        }

        onGasolineBought.Invoke();

        gasoline.RefuelBy(100f);

        gasolineBought = true;

        Analytics.AnalyticsEventTracker.Track(Analytics.FlurryEvent.CAR_REFILL_BY_MONEY, new KeyValuePair<string, string>[0]);
    }

    public void TearOffGasStationPistol()
    {
        if (!tearOffGasStationPistol)
        {
            // Only the first call resets the nozzle; nothing here clears the flag.
            tearOffGasStationPistol = true;

            staticPistol.SetParent(pistolPlace);
            staticPistol.localPosition = Vector3.zero;
            staticPistol.localEulerAngles = Vector3.zero;
        }
    }

    public void ThrowOutPistol()
    {
        staticPistol.SetParent(pistolPlace);
        staticPistol.localPosition = Vector3.zero;
        staticPistol.localEulerAngles = Vector3.zero;

        // The real nozzle is hidden and the thrown copy appears at the car's gasoline point
        // instead.
        staticPistol.gameObject.SetActive(false);

        thrownPistol.gameObject.SetActive(true);
        thrownPistol.SetParent(carBehaviour.gasolinePoint);
        thrownPistol.localPosition = Vector3.zero;
        thrownPistol.localEulerAngles = Vector3.zero;

        onPistolThrown.Invoke();

        Analytics.AnalyticsEventTracker.Track(Analytics.FlurryEvent.GAS_PISTOL_BROKEN, new KeyValuePair<string, string>[0]);
    }
}
