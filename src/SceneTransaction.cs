using System;
using System.Collections.Generic;

/// <summary>
/// This class provide mechanism for transfering data between scenes. 
/// (Similar to bundle tags in Android)
/// </summary>
public class SceneTransaction
{
    private SceneTransaction() { }

    public static SceneTransaction Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SceneTransaction();
            }

            return instance;
        }
    }

    private static SceneTransaction instance;

    //constants for the known items
    public const string LOADING_LEVEL_TAG = "level";
    public const string GAME_TYPE_TAG = "game_type";

    //data storage
    private Dictionary<string, object> data = new Dictionary<string, object>();

    /// <summary>
    /// Check whether a value is stored for the key
    /// </summary>
    public bool ContainsKey(String key)
    {
        return data.ContainsKey(key);
    }

    // put a element into storage
    public void Put(String key, System.Object value)
    {
        if (data.ContainsKey(key))
        {
            data.Remove(key);
        }
        data.Add(key, value);
    }

    /// <summary>
    /// Pop a element from the storage. This operation will remove data from storage
    /// </summary>
    public T Pop<T>(String key, T def)
    {
        var ret = Get<T>(key, def);
        data.Remove(key);

        return ret;
    }

    public int GetInt(String key, int def = -1)
    {
        return Get<int>(key, def);
    }

    public String GetString(String key, String def = null)
    {
        return Get<String>(key, def);
    }

    public float GetFloat(String key, float def = -1)
    {
        return Get<float>(key, def);
    }

    /// <summary>
    /// Read a element from the sotrage. This operation will no modify data in storage
    /// </summary>
    public T Get<T>(String key, T def)
    {
        if (!data.ContainsKey(key))
        {
            return def;
        }
        System.Object obj = data[key];
        if (obj is T)
        {
            return (T)obj;
        }
        return def;
    }

    /// <summary>
    /// Clear all data stored in the map
    /// </summary>
    public void Clear()
    {
        data.Clear();
    }

    /// <summary>
    /// Remove a value from transaction.
    /// </summary>
    public bool Remove(string key)
    {
        return data.Remove(key);
    }
}
