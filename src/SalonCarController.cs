/*
 * Runs the buy-and-wait flow for one showroom car. Buying saves in prefs the UTC tick at which the
 * car arrives. A countdown then shows on the info panel or on a pending badge, and when the time
 * passes the car is placed in the garage. OnEnable picks the start state from the garage position
 * and the saved tick. OnEnter fills the info panel and subscribes to its buy and skip events,
 * which OnExit removes. UpdateUnlockTimer refreshes the shared fields unlockTicks and timer from
 * prefs, and both coroutines call OnCarDelivered once timer drops below zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Analytics;

public class SalonCarController : MonoBehaviour
{
    public string prefsTag = "car_bought";

    public SalonCarInfoHolder carInfoHolder;
    public PendingCarInfoHolder pendingHolder;
    public GarageController garageController;
    public GameController3 gameController;

    [Space(10)]
    public GarageHolder garageHolder;
    public Sprite carIcon;

    [Space(10)]
    public UnityEvent initialize;
    public UnityEvent bought;
    public UnityEvent placedToGarage;
    public UnityEvent alreadyBought;

    [Space(10)]
    public bool showImmediately;

    [Space(10)]
    public float timerUpdateTime = 0.5f;
    public string carName = "name";
    public int cost = 10000;
    public int waitSeconds = 60 * 10;

    private float timer;
    private long unlockTicks;
    /// <summary>
    /// Both enumerators are built once in each OnEnable and reused by later start and stop calls,
    /// so starting one again continues the same iteration.
    /// </summary>
    private IEnumerator TimerUpdateCoroutine;
    private IEnumerator DeliverCoroutine;

    void OnEnable()
    {
        TimerUpdateCoroutine = UpdateTimer();
        DeliverCoroutine = UpdatePendingTimer();        
        initialize.Invoke();

        // Any other garage position is treated as already bought.
        if (garageHolder.Position == GarageHolder.POSITION_NONE)
        {
            pendingHolder.image.sprite = carIcon;
            pendingHolder.button.onClick.RemoveAllListeners();
            // The badge reopens the info panel in dialog mode, with its close button shown.
            pendingHolder.button.onClick.AddListener(delegate
            {
                OnEnter(true);
            });

            UpdateUnlockTimer();
            if (IsBought)
            {                
                garageHolder.gameObject.SetActive(false);                
                pendingHolder.gameObject.SetActive(true);
                StartCoroutine(DeliverCoroutine);
            }
        }
        else
        {
            alreadyBought.Invoke();
        }        
    }

    /// <summary>
    /// True once a delivery tick has been saved, including after that tick has passed. The getter
    /// rereads prefs on every access.
    /// </summary>
    private bool IsBought
    {
        get
        {
            UpdateUnlockTimer();
            return unlockTicks > 0;
        }
        set
        {
            if (value == true)
            {

                // With waitSeconds 600, this stores now plus 600 × 10,000,000 = 6,000,000,000
                // ticks, ten minutes ahead. A false value writes nothing and only refreshes the
                // timer.
                ExtendedPrefs.SetLong(prefsTag, DateTime.UtcNow.Ticks + waitSeconds * TimeSpan.TicksPerSecond);
            }
            UpdateUnlockTimer();
        }
    }

    public void OnEnter()
    {
        OnEnter(false);
    }

    public void OnEnter(bool useDialog)
    {
        carInfoHolder.gameObject.SetActive(true);
        pendingHolder.gameObject.SetActive(false);
        StopCoroutine(DeliverCoroutine);

        carInfoHolder.nameText.text = carName;
        carInfoHolder.previewImage.sprite = carIcon;
        // The close button appears only in dialog mode.
        carInfoHolder.closeButton.gameObject.SetActive(useDialog);

        if (garageHolder.Position == GarageHolder.POSITION_NONE || showImmediately)
        {
            // showImmediately forces this branch only once. It is cleared before IsBought is read
            // so that the purchase state comes from prefs.
            showImmediately = false;
            bool isBought = IsBought;

            carInfoHolder.waitUI.SetActive(isBought);
            carInfoHolder.costUI.SetActive(!isBought);
            carInfoHolder.deliveredUI.SetActive(false);

            carInfoHolder.closeButton.onClick.RemoveAllListeners();
            carInfoHolder.closeButton.onClick.AddListener(delegate {
                OnExit();
            });

            if (isBought)
            {
                UpdateUnlockTimer();
                StartCoroutine(TimerUpdateCoroutine);
            }
            else
            {
                carInfoHolder.carCostText.text = cost.ToString();
                carInfoHolder.garageCostText.text = garageController.placeCost.ToString();
                // With cost 10000 and placeCost 2000 the total is 12000, and the payment button is
                // given that same amount.
                int totalCost = cost + garageController.placeCost;
                carInfoHolder.totalCostText.text = totalCost.ToString();
                carInfoHolder.paymentButton.cost = totalCost;
            }

            // The handlers stay subscribed until OnExit removes them.
            carInfoHolder.onBuyButtonClick += CarInfoHolder_onBuyButtonClick;
            carInfoHolder.onSkipButtonClick += CarInfoHolder_onSkipButtonClick;
        }
        else
        {            
            carInfoHolder.waitUI.SetActive(false);
            carInfoHolder.costUI.SetActive(false);    
            carInfoHolder.deliveredUI.SetActive(true);            
        }
    }

    public void OnExit()
    {
        carInfoHolder.gameObject.SetActive(false);
        carInfoHolder.onBuyButtonClick -= CarInfoHolder_onBuyButtonClick;
        carInfoHolder.onSkipButtonClick -= CarInfoHolder_onSkipButtonClick;
        StopCoroutine(TimerUpdateCoroutine);

        // The pending badge returns only while a purchase is waiting for delivery.
        if (IsBought && garageHolder.Position == GarageHolder.POSITION_NONE)
        {
            pendingHolder.gameObject.SetActive(true);
            StartCoroutine(DeliverCoroutine);
        }
    }
    
    public void OnCarDelivered()
    {
        garageHolder.gameObject.SetActive(true);
        placedToGarage.Invoke();
        alreadyBought.Invoke();

        pendingHolder.gameObject.SetActive(false);
        // Stops both countdowns so neither one calls this method again.
        StopAllCoroutines();

        carInfoHolder.waitUI.SetActive(false);
        carInfoHolder.costUI.SetActive(false);
        carInfoHolder.deliveredUI.SetActive(true);

        Debug.Log(gameObject.name + " : " + "Car delivered : " + carName);
    }

    private void CarInfoHolder_onSkipButtonClick()
    {
        gameController.WatchRewardVideo(this);
    }

    private void CarInfoHolder_onBuyButtonClick()
    {
        Debug.Log(gameObject.name +" : "+ "Car bought : " + carName);

        IsBought = true;
        bought.Invoke();

        garageHolder.gameObject.SetActive(false);
        carInfoHolder.costUI.SetActive(false);
        carInfoHolder.waitUI.SetActive(true);

        StartCoroutine(TimerUpdateCoroutine);

        var carDataHolder = garageHolder.GetComponent<CarDataHolder>();
        // The name sent to analytics comes from the garage holder's CarDataHolder.
        AnalyticsEventTracker.Track(FlurryEvent.CAR_BOUGHT, new KeyValuePair<string, string>("name", carDataHolder.carName));
    }

    private IEnumerator UpdateTimer()
    {
        // Waits one frame before reading the timer.
        yield return null;

        if (garageHolder.Position == GarageHolder.POSITION_NONE)
        {
            UpdateUnlockTimer();
            // Loops until the arrival tick is reached, refreshing every timerUpdateTime seconds,
            // then delivers the car.
            while (timer >= 0)
            {
                UpdateUnlockTimer();
                // A timer of 125.7 seconds is formatted as 2:05.
                carInfoHolder.waitTimer.text = string.Format("{0}:{1:00}", (int)(timer / 60), (int)(timer % 60));
                yield return new WaitForSeconds(timerUpdateTime);
            }

            OnCarDelivered();
        }
    }

    private IEnumerator UpdatePendingTimer()
    {
        yield return null;

        // Unlike UpdateTimer, this loop does not check the garage position.
        while (timer >= 0)
        {
            UpdateUnlockTimer();
            pendingHolder.timerText.text = string.Format("{0}:{1:00}", (int)(timer / 60), (int)(timer % 60));
            yield return new WaitForSeconds(timerUpdateTime);
        }

        OnCarDelivered();
    }

    private void UpdateUnlockTimer()
    {
        // showImmediately forces 0, which makes IsBought false and timer hugely negative.
        unlockTicks = showImmediately ? 0 : ExtendedPrefs.GetLong(prefsTag, 0);
        // Seconds until arrival: an arrival 90 s ahead gives 90.0, and one that has already passed
        // gives a negative value.
        timer = (unlockTicks - DateTime.UtcNow.Ticks) / (float)TimeSpan.TicksPerSecond;
    }
}
