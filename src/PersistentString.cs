using UnityEngine;

/// <summary>
/// A string kept in PlayerPrefs under a key, with a default for a key never saved.
/// </summary>
public class PersistentString
{
    private readonly string _key;
    private readonly string _default;

    public PersistentString(string key, string defaultValue)
    {
        _key = key;
        _default = defaultValue;
    }

    public string Value
    {
        get { return PlayerPrefs.GetString(_key, _default); }
        set { PlayerPrefs.SetString(_key, value); }
    }
}
