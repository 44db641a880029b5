/*
 * Stores bool, long and bool-array values in PlayerPrefs by encoding them as ints or strings:
 * bools as 1 or 0, longs as decimal text.
 */
using UnityEngine;

public static class ExtendedPrefs
{
    public static bool GetBool(string key, bool defaultValue = false)
    {
        // Any stored int other than 1 reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static long GetLong(string key, long defaultValue)
    {
        long value;
        // A missing or unparsable string yields defaultValue.
        return long.TryParse(PlayerPrefs.GetString(key, string.Empty), out value) ? value : defaultValue;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }

    // Kept as a string of '0'/'1'; a key never set gives defaultSize items of defaultValue.
    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            bool[] result = new bool[defaultSize];
            for (int i = 0; i < defaultSize; i++)
            {
                result[i] = defaultValue;
            }
            return result;
        }
        // Once stored, the array's length comes from the string and defaultSize is ignored; an
        // empty string gives an empty array, and any character other than '1' reads as false.
        return System.Array.ConvertAll(PlayerPrefs.GetString(key, string.Empty).ToCharArray(), c => c == '1');
    }

    public static void SetBoolArray(string key, bool[] values)
    {
        PlayerPrefs.SetString(key, new string(System.Array.ConvertAll(values, v => v ? '1' : '0')));
    }
}
