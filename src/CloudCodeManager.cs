/*
 * Sends cloud script calls through PlayFab and reports each outcome through one of two static
 * events, so listeners must subscribe before a call is made.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

/// <summary>
/// Runs the title's cloud script functions; a success hands on the function and its result as JSON.
/// </summary>
public static class CloudCodeManager
{
    public static event Action<Enums.CloudCodeFunctionNames, string> RunCloudScriptSucceeded;
    public static event Action<string> RunCloudScriptFailed;

    public static void Init()
    {
    }

    public static void RunCloudScript(Enums.CloudCodeFunctionNames function, object parameter)
    {
        // The enum member's name becomes the function name, so it must match the server function
        // exactly.
        var request = new ExecuteCloudScriptRequest { FunctionName = function.ToString(), FunctionParameter = parameter };
        PlayFabClientAPI.ExecuteCloudScript(request, result =>
        {
            // A call can reach this success callback yet carry a script error; that is reported as
            // a failure.
            if (result.Error != null)
            {
                RunCloudScriptFailed?.Invoke(result.Error.Error);
                return;
            }
            RunCloudScriptSucceeded?.Invoke(function, JsonWrapper.SerializeObject(result.FunctionResult));
        }, error => RunCloudScriptFailed?.Invoke(error.Error.ToString()));
    }
}
