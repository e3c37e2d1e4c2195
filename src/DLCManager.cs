using UnityEngine;

/// <summary>
/// Once the user has logged in, asks the title to validate the DLC the platform reports owned
/// (cloud script PerformDLCValidation), and again when Steam reports a DLC bought; the title grants
/// only those bundles. A grant refreshes the inventory.
/// </summary>
public static class DLCManager
{
    public static bool IsInitialized { get; private set; }

    public static void Init()
    {
        IsInitialized = false;
        LoginManager.UserLoginSucceeded -= PerformDLCValidation;
        CloudCodeManager.RunCloudScriptSucceeded -= OnCloudScriptSucceeded;
        SteamAbstractionLayer.DLCPurchased -= OnDLCPurchased;

        LoginManager.UserLoginSucceeded += PerformDLCValidation;
        CloudCodeManager.RunCloudScriptSucceeded += OnCloudScriptSucceeded;
        SteamAbstractionLayer.DLCPurchased += OnDLCPurchased;
    }

    /// <summary>
    /// The unused parameter lets this method subscribe to the login event.
    /// </summary>
    public static void PerformDLCValidation(string notUsed = null)
    {
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.PerformDLCValidation, null);
    }

    private static void OnDLCPurchased(BundleProfile bundle)
    {
        PerformDLCValidation();
    }

    private static void OnCloudScriptSucceeded(Enums.CloudCodeFunctionNames function, string json)
    {
        if (function != Enums.CloudCodeFunctionNames.PerformDLCValidation)
        {
            return;
        }
        PerformDLCValidationResults result = JsonUtility.FromJson<PerformDLCValidationResults>(json);
        if (!result.success)
        {
            Debug.LogError("DLC validation failed");
            return;
        }
        IsInitialized = true;
        if (result.grantedBundleIds != null && result.grantedBundleIds.Length > 0)
        {
            UserInventoryManager.FetchUserInventory();
        }
    }
}
