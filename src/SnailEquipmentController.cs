using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// Puts on a snail the loadout of its player: the local player's own, or the one another player
/// shares through the room. The weapon is loaded with its profile and set up for the snail, and
/// the profile's movement and health go to the snail.
/// </summary>
public class SnailEquipmentController : EquipmentController
{
    private const string SharedLoadoutProperty = "CurrentLoadout";

    [SerializeField]
    private SnailController _snail;

    public override void Init()
    {
        _loadout = _snail.IsMineCached ? EquipmentManager.Loadout : SharedLoadout(_snail.photonView.owner);
        Set();
    }

    protected override void SetWeapon(WeaponProfile profile)
    {
        if (string.IsNullOrEmpty(profile.PrefabName))
        {
            return;
        }

        BaseWeapon weapon = Instantiate(SkyVuResources.Instance.Load<BaseWeapon>(profile.PrefabName), _weaponContainer);
        WeaponLoadout = weapon.GetComponent<LoadoutController>();
        weapon.LoadProfile(profile);
        weapon.Init(_snail);
        _snail.Movable.LoadProfile(profile);
        _snail.health.LoadProfile(profile);
    }

    protected override void AfterSetProfile()
    {
    }

    protected override void SetTombstone(TombstoneProfile profile)
    {
    }

    private static ILoadout SharedLoadout(PhotonPlayer owner)
    {
        var loadout = new PlayerLoadout();
        var shared = owner.CustomProperties[SharedLoadoutProperty] as string;
        if (!string.IsNullOrEmpty(shared))
        {
            foreach (string itemId in JsonWrapper.DeserializeObject<Dictionary<string, string>>(shared).Values)
            {
                loadout.TrySet(ProfileManager.Instance.GetProfile<BaseProfile>(itemId), false);
            }
        }
        return loadout;
    }
}
