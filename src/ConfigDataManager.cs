/*
 * Holds the title's string key/value configuration, fetched through a PlayFab proxy after each
 * login, and offers typed readers over it. Init wires the login and proxy events. A successful
 * fetch replaces the whole dictionary, sets IsLoaded and raises FetchConfigDataSucceeded. A
 * failure only forwards the error and keeps the old data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The title's configuration, fetched once the user has logged in and read by ConfigDataKeys name.
/// A key the title does not hold reads as false, 0 or empty.
/// </summary>
public static class ConfigDataManager
{
    private static NetworkConfigDataProxy _configDataProxy = new PlayFabConfigDataProxy();
    private static Dictionary<string, string> _configData = new Dictionary<string, string>();

    public static bool IsLoaded { get; private set; }

    public static event Action FetchConfigDataSucceeded;
    public static event Action<string> FetchConfigDataFailed;

    public static void Init()
    {
        // Unsubscribing first keeps a repeated Init from attaching each handler twice.
        LoginManager.UserLoginSucceeded -= FetchConfigData;
        _configDataProxy.FetchConfigDataSucceeded -= OnConfigDataFetched;
        _configDataProxy.FetchConfigDataFailed -= OnConfigDataFetchFailed;

        LoginManager.UserLoginSucceeded += FetchConfigData;
        _configDataProxy.FetchConfigDataSucceeded += OnConfigDataFetched;
        _configDataProxy.FetchConfigDataFailed += OnConfigDataFetchFailed;
    }

    public static void FetchConfigData(string notUsed = null)
    {
        _configDataProxy.FetchConfigData();
    }

    private static void OnConfigDataFetched(Dictionary<string, string> data)
    {
        // A null result counts as an empty configuration, so every reader then returns its
        // default.
        _configData = data ?? new Dictionary<string, string>();
        IsLoaded = true;
        FetchConfigDataSucceeded?.Invoke();
    }

    private static void OnConfigDataFetchFailed(string error)
    {
        FetchConfigDataFailed?.Invoke(error);
    }

    public static string GetConfigDataString(Enums.ConfigDataKeys key)
    {
        string value;
        return _configData.TryGetValue(key.ToString(), out value) ? value : string.Empty;
    }

    public static bool GetConfigDataBool(Enums.ConfigDataKeys key)
    {
        bool value;
        // Only "true" or "false" in any letter case parse; "1" or "yes" read as false.
        return bool.TryParse(GetConfigDataString(key), out value) && value;
    }

    public static int GetConfigDataInt(Enums.ConfigDataKeys key)
    {
        int value;
        // Invariant culture, so "1,000" fails and gives 0 on every device locale.
        return int.TryParse(GetConfigDataString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    public static float GetConfigDataFloat(Enums.ConfigDataKeys key)
    {
        float value;
        // Invariant culture, so "1.5" reads as 1.5 whatever the device locale.
        return float.TryParse(GetConfigDataString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }
}
