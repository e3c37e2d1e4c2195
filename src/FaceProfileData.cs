using UnityEngine;

/// <summary>
/// Face item definition; adds no fields to ProfileWithPrefabData.
/// </summary>
public class FaceProfileData : ProfileWithPrefabData
{
    // NOTE: you cannot use properties with this json method

    public static new FaceProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<FaceProfileData>(json);
    }
}
