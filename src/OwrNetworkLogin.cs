// Abstract class that each network solution must implement in order to perform login operations
public abstract class OwrNetworkLogin : NetworkLogin
{
    /// <summary>
    /// Required to call authenticated api calls
    /// </summary>
    public abstract string SessionTicket {
        get; 
        // The setter is protected, so only a login implementation can replace the ticket.
        protected set; 
    }

    /// <summary>
    /// Gets the player account id
    /// </summary>
    public abstract string UserId {
        get;
    }

    /// <summary>
    /// Associate an email with an account
    /// </summary>
    /// <param name="email">Valid email</param>
    /// <param name="password">Matching password</param>
    public abstract void LinkEmailAccount(string email, string password);

    /// <summary>
    /// Connect via steam login
    /// </summary>
    /// <param name="ticket">Session ticket from steam</param>
    public abstract void LoginWithSteam(string ticket);
}
