/*
 * Runs a cash-machine reward. Entering shows the UI holder with the cost and wires its button to
 * OnMoneyGot. OnMoneyGot pays rewardCost, saves a cooldown end ten days ahead, and starts a
 * coroutine. The coroutine fires onRewardNotAvailable at once and onRewardAvailable when the saved
 * time passes. The saved time is reloaded on enable, and disabling stops the wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Analytics;

public class BankomatController : MonoBehaviour {
    public PlayerMoney money;
    [Space]
    public UnityEngine.Events.UnityEvent onRewardAvailable;
    public UnityEngine.Events.UnityEvent onRewardNotAvailable;
    [Space]
    public BankomatUIHolder holder;

    [Space]
    public string prefsTag = "bankomat_money_got";
    public int rewardCost = 500;

    private long availableTicks = 0;

    void OnEnable()
    {
        availableTicks = ExtendedPrefs.GetLong(prefsTag, 0);
        UpdateState();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void OnEnter()
    {
        holder.costText.text = rewardCost.ToString();
        // Clearing first keeps repeated entries from stacking handlers, which would pay several
        // times per click.
        holder.button.onClick.RemoveAllListeners();
        holder.button.onClick.AddListener(OnMoneyGot);
        holder.gameObject.SetActive(true);
    }

    public void OnExit()
    {
        holder.gameObject.SetActive(false);
    }

    public void OnMoneyGot()
    {
        money.AddMoney(rewardCost);

        availableTicks = System.DateTime.UtcNow.Ticks + (10 * System.TimeSpan.TicksPerDay);
        ExtendedPrefs.SetLong(prefsTag, availableTicks);

        UpdateState();
        AnalyticsEventTracker.Track(FlurryEvent.BANKOMAT_USED, new KeyValuePair<string, string>("name", rewardCost.ToString()));
        holder.gameObject.SetActive(false);
    }
    
    IEnumerator MakeBankomatAvailable()
    {
        onRewardNotAvailable.Invoke();
        // Remaining seconds are clamped at zero, so an expired cooldown fires at once; 90 seconds
        // left waits 90.
        yield return new WaitForSeconds(Mathf.Clamp((availableTicks - System.DateTime.UtcNow.Ticks)/(float)System.TimeSpan.TicksPerSecond, 0, float.PositiveInfinity));
        Debug.Log(name + " : Bankomat : Reset");
        onRewardAvailable.Invoke();
    }

    void UpdateState()
    {
        // Zero is the default when nothing is saved, so no events fire.
        if(availableTicks > 0)
            StartCoroutine(MakeBankomatAvailable());
    }
}
