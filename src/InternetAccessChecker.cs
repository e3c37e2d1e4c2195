using UnityEngine;

public static class InternetAccessChecker
{
    /// <summary>
    /// True while the device reports a network, as Unity's internetReachability tells it.
    /// </summary>
    public static bool CheckForInternetConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
