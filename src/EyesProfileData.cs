using UnityEngine;

/// <summary>
/// Eyes item definition; adds no fields to ProfileWithPrefabData.
/// </summary>
public class EyesProfileData : ProfileWithPrefabData
{
    // NOTE: you cannot use properties with this json method

    public static new EyesProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<EyesProfileData>(json);
    }
}
