using UnityEngine;

/// <summary>
/// Base for items drawn with a material looked up by MaterialName.
/// </summary>
public class ProfileWithSkinData : BaseProfileData
{
    // NOTE: you cannot use properties with this json method

    public static new ProfileWithSkinData FromJson(string json)
    {
        return JsonUtility.FromJson<ProfileWithSkinData>(json);
    }

    public string MaterialName;
}
