using UnityEngine;

/// <summary>
/// In-app purchase definition read from JSON.
/// </summary>
public class IAPProfileData : BaseProfileData
{
    // NOTE: you cannot use properties with this json method

    public static new IAPProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<IAPProfileData>(json);
    }

    public bool IsConsumable;
}
