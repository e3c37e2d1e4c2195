using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;

public static class PhotonPlayerExtensions
{
    private const string TEAM_PROPERTY = "Team";
    private const string LOADOUT_PROPERTY = "CurrentLoadout";

    /// <summary>
    /// The player's "Team" property, or Neutral while no team is assigned.
    /// </summary>
    public static int TeamId(this PhotonPlayer player)
    {
        object team = player.CustomProperties[TEAM_PROPERTY];
        return team != null ? (int)team : (int)Enums.TeamColors.Neutral;
    }

    /// <summary>
    /// The game item id of the weapon in the loadout the player shares (EquipmentManager's
    /// "CurrentLoadout" property), or null without one.
    /// </summary>
    public static string WeaponId(this PhotonPlayer player)
    {
        var loadout = player.CustomProperties[LOADOUT_PROPERTY] as string;
        string weaponId = null;
        if (!string.IsNullOrEmpty(loadout))
        {
            JsonWrapper.DeserializeObject<Dictionary<string, string>>(loadout).TryGetValue(Constants.ItemType.weapon.ToString(), out weaponId);
        }
        return weaponId;
    }

    /// <summary>
    /// The loading-screen icon of the player's weapon, or null when it has none.
    /// </summary>
    public static Sprite WeaponLoadingIcon(this PhotonPlayer player)
    {
        WeaponProfile weapon = ProfileManager.Instance.GetWeaponProfile(player.WeaponId());
        return weapon != null ? SkyVuResources.Instance.Load<Sprite>(weapon.LoadingIconName) : null;
    }
}
