/*
 * Grants a coin bonus once a day and stores the time of the last grant, in ticks, through
 * ExtendedPrefs. When enabled, it grants at once if a full day has passed, or else waits the
 * remaining seconds in a coroutine. A grant stores the current time and invokes onBonusReached,
 * and OnDailyCoinsApplyed adds the coins to PlayerMoney.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DailyBonus : MonoBehaviour {

	public int dailyCoinsValue = 500;
	[Space] public UnityEvent onBonusReached;

	private const string PREFS_TAG = "daily_bonus";
	private const long DURATION_TICKS = TimeSpan.TicksPerDay;

	private long lastBonusReached;

	void OnEnable() {

		// With no stored value the default of 0 makes the remaining time hugely negative, so the
		// first enable grants the bonus at once.
		lastBonusReached = ExtendedPrefs.GetLong(PREFS_TAG, 0);

		if (GetTimeRemainig() <= 0)
			BonusReached();
		else
			StartCoroutine(BonusReached(GetTimeRemainig()));
	}

	/// <summary>
	/// True while less than a day has passed since the last grant.
	/// </summary>
	public bool IsBonusReached() {
		return lastBonusReached + DURATION_TICKS 
			> DateTime.Now.Ticks;
	}

	/// <summary>
	/// Seconds until the next grant, negative once it is due. For example, a grant 20 hours ago
	/// leaves 4 hours, or 14400.
	/// </summary>
	public float GetTimeRemainig() {
		return (lastBonusReached + DURATION_TICKS - DateTime.Now.Ticks)
			/ (float)TimeSpan.TicksPerSecond;
	}

	IEnumerator BonusReached(float delay) {
		yield return new WaitForSeconds(delay);
		BonusReached();
	}

	void BonusReached() {

		lastBonusReached = DateTime.Now.Ticks;
		ExtendedPrefs.SetLong(PREFS_TAG, lastBonusReached);

		this.onBonusReached.Invoke();
	}

	public void OnDailyCoinsApplyed() {

		FindObjectOfType<PlayerMoney>().AddMoney(dailyCoinsValue);
	}

}
