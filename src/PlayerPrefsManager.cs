/*
 * Keeps values in Unity's PlayerPrefs and lets callers subscribe to changes per key and per value
 * type (float, int, string, bool). Each type has its own dictionary from key to listener list:
 * AddListener registers a callback and immediately pushes the current stored value, SaveValue
 * writes to PlayerPrefs and then notifies that type's listeners for the key, and RemoveListener
 * drops the callback and the key once its list is empty. Bools are stored as ints, so a key saved
 * as bool is readable with GetInt, but int and bool listeners are kept apart and don't notify each
 * other.
 */
using System.Collections.Generic;

public static class PlayerPrefsManager
{
    /// <summary>
    /// Lists are created lazily on first AddListener for a key and removed when the last listener
    /// leaves, so a key present here always has at least one listener unless one was removed
    /// outside RemoveListener.
    /// </summary>
    private static Dictionary<string, List<System.Action<float>>> _floatUpdateListeners = new Dictionary<string, List<System.Action<float>>>();
    private static Dictionary<string, List<System.Action<int>>> _intUpdateListeners = new Dictionary<string, List<System.Action<int>>>();
    private static Dictionary<string, List<System.Action<string>>> _stringUpdateListeners = new Dictionary<string, List<System.Action<string>>>();
    private static Dictionary<string, List<System.Action<bool>>> _boolUpdateListeners = new Dictionary<string, List<System.Action<bool>>>();
    
    public static void AddListener(string key, System.Action<float> listener)
    {
        if (!_floatUpdateListeners.ContainsKey(key))
        {
            _floatUpdateListeners.Add(key, new List<System.Action<float>>());
        }
        
        // The listener is called right after registering, so subscribers start with the stored
        // value; for a key never saved, PlayerPrefs returns 0.
        _floatUpdateListeners[key].Add(listener);
        listener(UnityEngine.PlayerPrefs.GetFloat(key));
    }

    public static void AddListener(string key, System.Action<int> listener)
    {
        if (!_intUpdateListeners.ContainsKey(key))
        {
            _intUpdateListeners.Add(key, new List<System.Action<int>>());
        }

        _intUpdateListeners[key].Add(listener);
        listener(UnityEngine.PlayerPrefs.GetInt(key));
    }

    public static void AddListener(string key, System.Action<string> listener)
    {
        if (!_stringUpdateListeners.ContainsKey(key))
        {
            _stringUpdateListeners.Add(key, new List<System.Action<string>>());
        }

        _stringUpdateListeners[key].Add(listener);
        listener(UnityEngine.PlayerPrefs.GetString(key));
    }
    
       public static void AddListener(string key, System.Action<bool> listener)
    {
        if (!_boolUpdateListeners.ContainsKey(key))
        {
            _boolUpdateListeners.Add(key, new List<System.Action<bool>>());
        }

        _boolUpdateListeners[key].Add(listener);
        // Reads through GetBool, so any nonzero int stored under the key yields true.
        listener(GetBool(key));
    }
    
    /// <summary>
    /// The dynamic cast defers overload choice to runtime, so an Action&lt;float&gt;,
    /// Action&lt;int&gt;, Action&lt;string&gt; or Action&lt;bool&gt; passed as a generic T reaches
    /// its typed overload.
    /// </summary>
    public static void AddListener<T>(string key, System.Action<T> listener)
    {
        AddListener(key, (dynamic)listener);
    }

    public static void RemoveListener<T>(string key, System.Action<T> listener)
    {
        RemoveListener(key, (dynamic)listener);
    }

    public static void RemoveListener(string key, System.Action<float> listener)
    {
        // Removing a listener that was never added, or from an unknown key, does nothing.
        if (_floatUpdateListeners.TryGetValue(key, out List<System.Action<float>> listeners))
        {
            listeners.Remove(listener);
            // Dropping the empty list keeps ContainsKey in SaveValue false for keys with no
            // subscribers.
            if (listeners.Count == 0)
            {
                _floatUpdateListeners.Remove(key);
            }
        }
    }
    
    public static void RemoveListener(string key, System.Action<int> listener)
    {
        if (_intUpdateListeners.TryGetValue(key, out List<System.Action<int>> listeners))
        {
            listeners.Remove(listener);
            if (listeners.Count == 0)
            {
                _intUpdateListeners.Remove(key);
            }
        }
    }
    
    public static void RemoveListener(string key, System.Action<string> listener)
    {
        if (_stringUpdateListeners.TryGetValue(key, out List<System.Action<string>> listeners))
        {
            listeners.Remove(listener);
            if (listeners.Count == 0)
            {
                _stringUpdateListeners.Remove(key);
            }
        }
    }

     public static void RemoveListener(string key, System.Action<bool> listener)
    {
        if (_boolUpdateListeners.TryGetValue(key, out List<System.Action<bool>> listeners))
        {
            listeners.Remove(listener);
            if (listeners.Count == 0)
            {
                _boolUpdateListeners.Remove(key);
            }
        }
    }
    

    public static void SaveValue(string key, float value)
    {
        // The value is persisted before listeners run, so a listener that calls GetFloat sees the
        // new value.
        UnityEngine.PlayerPrefs.SetFloat(key, value);

        if (_floatUpdateListeners.ContainsKey(key))
        {
            foreach (System.Action<float> listener in _floatUpdateListeners[key])
            {
                // Listeners get the value passed in, not a re-read, and run in the order they were
                // added.
                listener?.Invoke(value);
            }
        }
    }
    
    public static void SaveValue(string key, int value)
    {
        UnityEngine.PlayerPrefs.SetInt(key, value);

        if (_intUpdateListeners.ContainsKey(key))
        {
            foreach (System.Action<int> listener in _intUpdateListeners[key])
            {
                listener?.Invoke(value);
            }
        }
    }
    
    public static void SaveValue(string key, string value)
    {
        UnityEngine.PlayerPrefs.SetString(key, value);

        if (_stringUpdateListeners.ContainsKey(key))
        {
            foreach (System.Action<string> listener in _stringUpdateListeners[key])
            {
                listener?.Invoke(value);
            }
        }
    }

     public static void SaveValue(string key, bool value)
    {
        // Stored as 1 for true and 0 for false; GetBool reverses this by testing for nonzero.
        UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);

        if (_boolUpdateListeners.ContainsKey(key))
        {
            foreach (System.Action<bool> listener in _boolUpdateListeners[key])
            {
                listener?.Invoke(value);
            }
        }
    }
    

    public static float GetFloat(string key)
    {
        return UnityEngine.PlayerPrefs.GetFloat(key);
    }

    public static int GetInt(string key)
    {
        return UnityEngine.PlayerPrefs.GetInt(key);
    }

    public static string GetString(string key)
    {
        return UnityEngine.PlayerPrefs.GetString(key);
    }

      public static bool GetBool(string key)
    {
        // Any nonzero int counts as true, e.g. a key set with SaveValue(key, 5) reads back as
        // true.
        return UnityEngine.PlayerPrefs.GetInt(key) != 0;
    }
    
}
