/*
 * Static facade over one shared PlayFabLogin instance. Each login entry point records which method
 * is being tried, then forwards to the proxy. The public events add and remove handlers directly
 * on the proxy's events. Init must run before a login succeeds, because it creates the persistent
 * "LastLoginMethod" store that HandleLoginSucceeded writes the recorded method's name into. Login
 * state, user id and session ticket are read straight from the proxy.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

public static class LoginManager 
{
	/// <summary>
	/// Created once with the class; every property, event and call here goes through this one
	/// instance, so all callers share its login state.
	/// </summary>
	private static PlayFabLogin _loginProxy = new PlayFabLogin();

	//last login method used
	private static LoginMethod          _lastLoginMethodType;
  /// <summary>
  /// Persisted under the key "LastLoginMethod" with an empty default; it stays null until Init
  /// runs, and is written only when a login succeeds.
  /// </summary>
  private static PersistentString     _lastLoginMethodName;

	/// <summary>
	/// Returns the method of the latest attempt, which may still be pending or may have failed; it
	/// is not read back from the persisted value.
	/// </summary>
	public static LoginMethod LastLoginMethod 
  {
		get {
			return _lastLoginMethodType;
		}
	}

  public static string UserId
  {
    get 
    {
      return _loginProxy.UserId;
    }
  }

  public static string SessionTicket
  {
    get 
    {
      return _loginProxy.SessionTicket;
    }
  }

	//event handlers
  public static event Action<string>	UserLoginSucceeded
  {
    // Each event adds and removes the handler on the proxy itself, so subscribers are attached to
    // the shared proxy and are called with whatever it raises.
    add
    {
      _loginProxy.UserLoginSucceeded += value;
    }
    remove 
    {
      _loginProxy.UserLoginSucceeded -= value;
    }
  }

  public static event Action<string> UserLoginFailed 
  {
    add
    {
      _loginProxy.UserLoginFailed += value;
    }
    remove 
    {
      _loginProxy.UserLoginFailed -= value;
    }
  }

  public static event Action UserAccountCreationSucceeded  
  {
    add
    {
      _loginProxy.UserAccountCreationSucceeded += value;
    }
    remove 
    {
      _loginProxy.UserAccountCreationSucceeded -= value;
    }
  }

  public static event Action<string> UserAccountCreationFailed 
  {
    add
    {
      _loginProxy.UserAccountCreationFailed += value;
    }
    remove 
    {
      _loginProxy.UserAccountCreationFailed -= value;
    }
  }

  public static event Action AddUsernamePasswordSucceeded 
  {
    add
    {
      _loginProxy.AddUsernamePasswordSucceeded += value;
    }
    remove 
    {
      _loginProxy.AddUsernamePasswordSucceeded -= value;
    }
  }

  public static event Action<string> AddUsernamePasswordFailed 
  {
    add
    {
      _loginProxy.AddUsernamePasswordFailed += value;
    }
    remove 
    {
      _loginProxy.AddUsernamePasswordFailed -= value;
    }
  }

  public static event Action LinkSeamlessAcountSucceeded
  {
    add
    {
      _loginProxy.LinkSeamlessAccountSucceeded += value;
    }
    remove 
    {
      _loginProxy.LinkSeamlessAccountSucceeded -= value;
    }
  }

  public static event Action<string> LinkSeamlessAcountFailed
  {
    add
    {
      _loginProxy.LinkSeamlessAcountFailed += value;
    }
    remove 
    {
      _loginProxy.LinkSeamlessAcountFailed -= value;
    }
  }

  public static event Action UnlinkSeamlessAccountSucceeded
  {
    add
    {
      _loginProxy.UnlinkSeamlessAccountSucceeded += value;
    }
    remove
    {
      _loginProxy.UnlinkSeamlessAccountSucceeded -= value;
    }
  }

  public static event Action<string> UnlinkSeamlessAccountFailed
  {
    add
    {
      _loginProxy.UnlinkSeamlessAccountFailed += value;
    }
    remove
    {
      _loginProxy.UnlinkSeamlessAccountFailed -= value;
    }
  }

  public static event Action SendAccountRecoveryEmailSucceeded 
  {
    add
    {
      _loginProxy.SendAccountRecoveryEmailSucceeded += value;
    }
    remove 
    {
      _loginProxy.SendAccountRecoveryEmailSucceeded -= value;
    }
  }

  public static event Action<string> SendAccountRecoveryEmailFailed 
  {
    add
    {
      _loginProxy.SendAccountRecoveryEmailFailed += value;
    }
    remove 
    {
      _loginProxy.SendAccountRecoveryEmailFailed -= value;
    }
  }

	public static bool IsLoggedIn
  {
		get 
    {
			return _loginProxy.IsLoggedIn;
		}
	}

  public static void Init()
  {
    // Removing before adding lets Init be called more than once without handlers firing twice; in
    // C#, removing a handler that was never added does nothing.
    _loginProxy.UserLoginSucceeded -= HandleLoginSucceeded;
    _loginProxy.UserLoginFailed -= HandleLoginFailed;
    _loginProxy.UserAccountCreationSucceeded -= HandleAccountCreationSucceeded;
    _loginProxy.UserAccountCreationFailed -= HandleAccountCreationFailed;

    // Recreated on every Init call, always with the same key and an empty default.
    _lastLoginMethodName = new PersistentString("LastLoginMethod", string.Empty);

    _loginProxy.UserLoginSucceeded += HandleLoginSucceeded;
    _loginProxy.UserLoginFailed += HandleLoginFailed;
    _loginProxy.UserAccountCreationSucceeded += HandleAccountCreationSucceeded;
    _loginProxy.UserAccountCreationFailed += HandleAccountCreationFailed;
  }

  private static void HandleLoginSucceeded(string userId)
  {
    // Stores the enum name, e.g. LoginMethod.Steam is saved as "Steam"; it uses whatever method
    // the most recent entry point recorded.
    _lastLoginMethodName.Value = _lastLoginMethodType.ToString();
  }

  private static void HandleLoginFailed(string error)
  {
  }

  private static void HandleAccountCreationSucceeded()
  {
  }

  private static void HandleAccountCreationFailed(string error)
  {
  }

	//login type middlemen functions
  public static void LoginSeamlessly(bool createAccount)
	{
    // Recorded before the call so the value is already set when the success handler runs.
    _lastLoginMethodType = LoginMethod.DeviceID;

    _loginProxy.LoginSeamlessly(createAccount);
	}

  public static void Login(string username, string password)
  {
    _lastLoginMethodType = LoginMethod.Playfab;

    _loginProxy.Login(username, password);
  }

  public static void LoginWithSteam()
  {
    _lastLoginMethodType = LoginMethod.Steam;

    // A fresh Steam ticket is fetched on each call and passed to the proxy.
    string steamAuthToken = SteamAbstractionLayer.GetAuthSessionTicket();

    _loginProxy.LoginWithSteam(steamAuthToken);
  }

  public static void LoginWithEmail(string email, string password)
  {
    _lastLoginMethodType = LoginMethod.Email;

    _loginProxy.LoginWithEmail(email, password);
  }

  public static void LoginWithFacebook()
  {
    _lastLoginMethodType = LoginMethod.Facebook;

    _loginProxy.LoginWithFacebook();
  }
  
  /// <summary>
  /// Linking and unlinking leave the recorded login method unchanged.
  /// </summary>
  public static void LinkEmailAccount(string email, string password)
  {
    _loginProxy.LinkEmailAccount(email, password);
  }

  public static void LinkSeamlessAccount()
  {
    _loginProxy.LinkSeamlessAccount();
  }

  public static void UnlinkSeamlessAccount()
  {
    _loginProxy.UnlinkSeamlessAccount();
  }

  public static void CreateAccount(string password, string email, string username = "")
  {
		// A non-empty username records Playfab; null or empty records Email, e.g.
		// CreateAccount(pw, mail) records Email. Account creation success alone does not persist
		// this; only a login success does.
		if (!string.IsNullOrEmpty(username)) {
			_lastLoginMethodType = LoginMethod.Playfab;
		} else {
			_lastLoginMethodType = LoginMethod.Email;
		}

    _loginProxy.CreateAccount(password, email, username);
  }

  public static void SendAccountRecoveryEmail(string email)
  {
    _loginProxy.SendAccountRecoveryEmail(email);
  }
}
