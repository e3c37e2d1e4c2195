using System;
using System.Collections.Generic;

/// <summary>
/// Implementations report the result of FetchConfigData through the two events, not through a
/// return value.
/// </summary>
public abstract class NetworkConfigDataProxy
{
    /// <summary>
    /// Asks the network for updated version of the game's config data.
    /// </summary>
    public abstract void FetchConfigData();

    /// <summary>
    /// Invoked when the network fetches new config data successfully.
    /// </summary>
    public abstract event Action<Dictionary<string, string>> FetchConfigDataSucceeded;

    /// <summary>
    /// Invoked when the network fails to read config data.
    /// </summary>
    public abstract event Action<string> FetchConfigDataFailed;
}
