using UnityEngine;

/// <summary>
/// Loot box definition; the level arrives as text and is converted on read.
/// </summary>
public class LootBoxProfileData : BaseProfileData
{
    // NOTE: you cannot use properties with this json method

    public static new LootBoxProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<LootBoxProfileData>(json);
    }

    /// <summary>
    /// Converts on every access, so an unrecognised string in level fails here rather than while
    /// parsing the JSON.
    /// </summary>
    public Constants.LootBoxLevel Level
    {
        get
        {
            return level.ToEnum<Constants.LootBoxLevel>();
        }
    }
    
    public string level;
}
