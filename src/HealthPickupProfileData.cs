using UnityEngine;

/// <summary>
/// Health pickup settings; Instantaneous is a string, not a bool, in the JSON.
/// </summary>
public class HealthPickupProfileData : PickupProfileData
{
    // NOTE: you cannot use properties with this json method

    public static new HealthPickupProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<HealthPickupProfileData>(json);
    }

    public float Amount;
    public float Rate;
    public string Instantaneous;
}
