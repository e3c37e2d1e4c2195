using UnityEngine;

/// <summary>
/// Shell item definition; adds no fields to ProfileWithSkinData.
/// </summary>
public class ShellProfileData : ProfileWithSkinData
{
    // NOTE: you cannot use properties with this json method

    public static new ShellProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<ShellProfileData>(json);
    }
}
