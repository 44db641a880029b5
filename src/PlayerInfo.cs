/*
 * Persists the player's profile in PlayerPrefs, using ExtendedPrefs for long and bool values: the
 * selected car ID, the nickname, the first launch time, and per-car colours, colour indexes and
 * numbers. The per-car values are arrays indexed by car ID, and each array is saved as one string.
 * So every Set call loads the whole array, writes one slot (growing the array when needed) and
 * saves it back. Reward flags and reward times are kept per car and colour index, under keys built
 * by ColorStateKey.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerInfo
{
    const string CAR_ID_PREF = "CurrentCarID";
    const string CAR_COLOR_INDEX_PREF = "CarColorIndex";
    const string CAR_NUMBER_PREF = "CarNumber";
    const string FIRST_LAUNCH_PREF = "FirstLaunchDate";
    const string NICKNAME_PREF = "Nickname";

    public static int CurrentCarID
    {
        get { return PlayerPrefs.GetInt(CAR_ID_PREF, 0); }
        set { PlayerPrefs.SetInt(CAR_ID_PREF, value); }
    }

    public static string Nickname
    {
        get { return PlayerPrefs.GetString(NICKNAME_PREF, "Player"); }
        set { PlayerPrefs.SetString(NICKNAME_PREF, value); }
    }

    public static long FirstLaunchDate
    {
        get { return ExtendedPrefs.GetLong(FIRST_LAUNCH_PREF, 0); }
        set { ExtendedPrefs.SetLong(FIRST_LAUNCH_PREF, value); }
    }

    public static Color[] CarColors
    {
        // Each colour is stored as "r,g,b,a" with invariant-culture floats; for example, opaque
        // red is "1,0,0,1".
        get { return Array.ConvertAll(Load(Constants.CAR_COLOR_PREF), ParseColor); }
        set { Save(Constants.CAR_COLOR_PREF, Array.ConvertAll(value, FormatColor)); }
    }

    public static int[] CarColorIndexes
    {
        get { return Array.ConvertAll(Load(CAR_COLOR_INDEX_PREF), int.Parse); }
        set { Save(CAR_COLOR_INDEX_PREF, Array.ConvertAll(value, i => i.ToString())); }
    }

    public static string[] CarNumbers
    {
        get { return Load(CAR_NUMBER_PREF); }
        set { Save(CAR_NUMBER_PREF, value); }
    }

    public static int CurrentCarColorIndex
    {
        get
        {
            int[] indexes = CarColorIndexes;
            // A car ID past the end of the stored array reads as colour index 0; for example, with
            // indexes {2, 1}, car 3 gives 0.
            return CurrentCarID < indexes.Length ? indexes[CurrentCarID] : 0;
        }
    }

    public static string CurrentCarNumber
    {
        get
        {
            string[] numbers = CarNumbers;
            return CurrentCarID < numbers.Length ? numbers[CurrentCarID] : string.Empty;
        }
    }

    public static void SetCarColor(int carID, Color color)
    {
        // Growing the array fills the gaps with defaults. Setting car 4 when two colours are
        // stored leaves cars 2 and 3 as "0,0,0,0". In CarNumbers the gaps are null and are saved
        // as empty strings.
        CarColors = With(CarColors, carID, color);
    }

    public static void SetCarColorIndex(int carID, int colorIndex)
    {
        CarColorIndexes = With(CarColorIndexes, carID, colorIndex);
    }

    public static void SetCarNumber(int carID, string number)
    {
        CarNumbers = With(CarNumbers, carID, number);
    }

    public static bool IsRewardRecieved(int carID, int colorIndex)
    {
        return ExtendedPrefs.GetBool(ColorStateKey(carID, colorIndex), false);
    }

    public static void SetRewardRecieved(int carID, int colorIndex, bool value)
    {
        ExtendedPrefs.SetBool(ColorStateKey(carID, colorIndex), value);
    }

    public static long GetLastTimedRewardTime(int carID, int colorIndex)
    {
        // The "_time" suffix keeps the timestamp apart from the reward flag, which is stored under
        // the bare key.
        return ExtendedPrefs.GetLong(ColorStateKey(carID, colorIndex) + "_time", 0);
    }

    public static void SetLastRewardTime(int carID, int colorIndex, long ticks)
    {
        ExtendedPrefs.SetLong(ColorStateKey(carID, colorIndex) + "_time", ticks);
    }

    static string ColorStateKey(int carID, int colorIndex)
    {
        // For example, car 3 with colour 1 gives COLOR_STATE_PREF followed by "3_1"; the
        // underscore keeps car 1 colour 12 apart from car 11 colour 2.
        return Constants.COLOR_STATE_PREF + carID + "_" + colorIndex;
    }

    static T[] With<T>(T[] array, int index, T value)
    {
        if (index >= array.Length)
        {
            Array.Resize(ref array, index + 1);
        }
        array[index] = value;
        return array;
    }

    // Arrays are kept as one string, each item ending with '\n'; a key never set reads as an empty array.
    static string[] Load(string key)
    {
        string stored = PlayerPrefs.GetString(key, string.Empty);
        // For example, "a\nb\n" loses its final newline and splits into {"a", "b"}, while "\n"
        // gives a single empty item.
        return stored.Length == 0 ? new string[0] : stored.Substring(0, stored.Length - 1).Split('\n');
    }

    static void Save(string key, string[] items)
    {
        string stored = string.Empty;
        foreach (string item in items)
        {
            stored += item + "\n";
        }
        PlayerPrefs.SetString(key, stored);
    }

    static string FormatColor(Color c)
    {
        // Invariant culture keeps '.' as the decimal separator, so it never clashes with the ','
        // that separates the channels.
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", c.r, c.g, c.b, c.a);
    }

    static Color ParseColor(string s)
    {
        float[] channels = Array.ConvertAll(s.Split(','), x => float.Parse(x, CultureInfo.InvariantCulture));
        return new Color(channels[0], channels[1], channels[2], channels[3]);
    }
}
