using UnityEngine;

/// <summary>
/// Ears item definition; adds no fields to ProfileWithPrefabData.
/// </summary>
public class EarsProfileData : ProfileWithPrefabData
{
    // NOTE: you cannot use properties with this json method

    public static new EarsProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<EarsProfileData>(json);
    }
}
