using UnityEngine;

/// <summary>
/// Helmet item definition; adds no fields to ProfileWithPrefabData.
/// </summary>
public class HelmetProfileData : ProfileWithPrefabData
{
    // NOTE: you cannot use properties with this json method

    public static new HelmetProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<HelmetProfileData>(json);
    }
}
