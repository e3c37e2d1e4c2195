using UnityEngine;

/// <summary>
/// Base of the JSON item definitions; only public fields are read by JsonUtility.
/// </summary>
public class BaseProfileData
{
    // NOTE: you cannot use properties with this json method

    public static BaseProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<BaseProfileData>(json);
    }

    public int ReleaseVersion;
    public string IconName;
    public int LevelRequirement;
    public int SortOrder;
    public string Rarity;
}
