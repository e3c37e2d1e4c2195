using Facebook.Unity;

/// <summary>
/// Starts the Facebook SDK; a login through it goes through LoginManager.LoginWithFacebook.
/// </summary>
public static class FacebookManager
{
    public static void Init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(FB.ActivateApp);
        }
    }
}
