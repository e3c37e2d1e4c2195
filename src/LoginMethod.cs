/// <summary>
/// How the user last logged in; saved under "LastLoginMethod".
/// </summary>
public enum LoginMethod
{
    DeviceID,
    Playfab,
    Steam,
    Email,
    Facebook
}
