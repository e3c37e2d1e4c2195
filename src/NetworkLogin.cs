using System;

/// <summary>
/// Exposes user account login and relevant synchronous interfaces that can be accessed as the central network point
/// for user account management functionality.
/// </summary>
public abstract class NetworkLogin
{
    /// <summary>
    /// Returns whether or not the user is currently logged into the designated network solution
    /// </summary>
    public abstract bool IsLoggedIn { get; }

    /// <summary>
    /// Logs the user in without requiring their credentials (email and password).
    /// 
    /// If the user has linked their device and can be recognized the network (via device ID, etc.) then there should
    /// be no additional need to enter credentials.
    /// </summary>
    public abstract void LoginSeamlessly(bool createAccount);


    /// <summary>
    /// Logs the user in using their username/email and password
    /// </summary>
    /// <param name="username">The username</param>
    /// <param name="password">The password</param>
    public abstract void Login(string username, string password);

    /// <summary>
    /// Logs the user in using their email and password
    /// </summary>
    /// <param name="email">The email</param>
    /// <param name="password">The password</param>
    public abstract void LoginWithEmail(string email, string password);

    /// <summary>
    /// Attempts to create an account with the desired email, username and password.
    /// </summary>
    /// <param name="password">The desired password</param>
    /// <param name="email">The desired email</param>
    /// <param name="username">The desired username</param>
    public abstract void CreateAccount(string password, string email, string username = "");


    /// <summary>
    /// Invoked when the user's login succeeds
    /// </summary>
    public abstract event Action<string> UserLoginSucceeded;

    /// <summary>
    /// Invoked when the user's login fails
    /// </summary>
    public abstract event Action<string> UserLoginFailed;

    /// <summary>
    /// Invoked when the user's new account creation suceeds
    /// </summary>
    public abstract event Action UserAccountCreationSucceeded;

    /// <summary>
    /// Invoked when the user's new account creation fails
    /// </summary>
    public abstract event Action<string> UserAccountCreationFailed;

}
