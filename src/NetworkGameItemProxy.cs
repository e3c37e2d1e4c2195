using System.Collections.Generic;
using System;

// Abstract class that each network solution must implement in order to perform game item operations
public abstract class NetworkGameItemProxy
{
    /// <summary>
    /// Querys the network system for all game items. 
    /// 
    /// If successful, invokes FetchGameItemsSucceeded with the Game Items. If
    /// unsuccessful, invokes FetchGameItemsFailed.
    /// </summary>
    public abstract void FetchAllGameItems();

    /// <summary>
    /// Event that is invoked when the network successfully returns a list of game items
    /// </summary>
    public abstract event Action<List<GameItem>> FetchGameItemsSucceeded;

    /// <summary>
    /// Event that is invoked when the network attempt to fetch a list of game items fails
    /// </summary>
    public abstract event Action<string> FetchGameItemsFailed;
}
