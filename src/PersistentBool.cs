using UnityEngine;

/// <summary>
/// A bool kept in PlayerPrefs under a key (as 1/0), with a default for a key never saved.
/// </summary>
public class PersistentBool
{
    private readonly string _key;
    private readonly bool _default;

    public PersistentBool(string key, bool defaultValue)
    {
        _key = key;
        _default = defaultValue;
    }

    public bool Value
    {
        get { return PlayerPrefs.GetInt(_key, _default ? 1 : 0) != 0; }
        set { PlayerPrefs.SetInt(_key, value ? 1 : 0); }
    }
}
