/*
 * Holds the paint options and decides whether each one is unlocked. On enable it loads the
 * first-launch time and gives each ColorState its array index. Init uses that index to read saved
 * reward data for the current car. IsAvailable checks the lock type against that data and the
 * clock, and MakeAvailable saves new reward data.
 */
using UnityEngine;
using System;

public class AvailableColors : MonoBehaviour
{
	public enum LockType {None, ByAd, ByTime, ByDonate, Timed}

	[Serializable]
	public class ColorState
	{
		public Material material;
		public Sprite sprite;
		[Space]
		public LockType lockType;
		[Range(0, 720)]
		public float lockHours;
		public long lastRewardTime;
		public bool isRewardRecieved;
		public Color color = Color.white;
		[Range(1, 60)]
		public float unlockedMinutes = 1f;

		public int colorNumber = -1;

		public void Init(int number = -1)
		{
			colorNumber = number;

			int carID = PlayerInfo.CurrentCarID;
			lastRewardTime = PlayerInfo.GetLastTimedRewardTime(carID, colorNumber);
			isRewardRecieved = PlayerInfo.IsRewardRecieved(carID, colorNumber);
		}

		public bool IsAvailable()
		{
			switch (lockType)
			{
				case LockType.None:
					return true;
				case LockType.ByTime:
					// Unlocks once lockHours have passed since first launch; with lockHours 24 it
					// opens one day after the stored first-launch ticks.
					return (long)(lockHours * TimeSpan.TicksPerHour) + firstLaunchTime < DateTime.Now.Ticks;
				case LockType.ByDonate:
					return false;
				case LockType.Timed:
					// Open only during the window after the last reward; with unlockedMinutes 1 it
					// locks again a minute after lastRewardTime.
					return (long)(unlockedMinutes * TimeSpan.TicksPerMinute) + lastRewardTime > DateTime.Now.Ticks;
				case LockType.ByAd:
					return isRewardRecieved;
				default:
					return false;
			}
		}

		public void MakeAvailable()
		{
			switch (lockType)
			{
				case LockType.ByAd:
					PlayerInfo.SetRewardRecieved(PlayerInfo.CurrentCarID, colorNumber, true);
					isRewardRecieved = true;
					break;
				case LockType.Timed:
					lastRewardTime = DateTime.Now.Ticks;
					PlayerInfo.SetLastRewardTime(PlayerInfo.CurrentCarID, colorNumber, lastRewardTime);
					break;
				default:
					break;
			}
		}
	}

	public ColorState[] colors = new ColorState[0];

	/// <summary>
	/// Static and shared by all entries, and only filled in OnEnable, so ByTime checks depend on a
	/// component having been enabled.
	/// </summary>
	public static long firstLaunchTime = 0;

	void OnEnable()
	{
		firstLaunchTime = PlayerInfo.FirstLaunchDate;
		int i = 0;
        foreach (ColorState color in colors)
		{
			color.Init(i);
			i++;
		}
	}
}
