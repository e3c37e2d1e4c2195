using UnityEngine;

/// <summary>
/// Base for items drawn from a prefab looked up by PrefabName.
/// </summary>
public class ProfileWithPrefabData : BaseProfileData
{
    // NOTE: you cannot use properties with this json method

    public static new ProfileWithPrefabData FromJson(string json)
    {
        return JsonUtility.FromJson<ProfileWithPrefabData>(json);
    }

    public string PrefabName;
}
