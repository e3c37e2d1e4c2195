using UnityEngine;

/// <summary>
/// Base for pickups, holding its spawn and respawn timers.
/// </summary>
public class PickupProfileData : BaseProfileData
{
    // NOTE: you cannot use properties with this json method

    public static new PickupProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<PickupProfileData>(json);
    }

    public float InitialSpawnTimer;
    public float RespawnTimer;
}
