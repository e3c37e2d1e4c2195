using UnityEngine;

/// <summary>
/// Tombstone definition; HexValue holds a colour as text.
/// </summary>
public class TombstoneProfileData : ProfileWithPrefabData
{
    // NOTE: you cannot use properties with this json method

    public static new TombstoneProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<TombstoneProfileData>(json);
    }

    public string HexValue;
}
