/*
 * Holds one slot per type in EquippableTypes; the constructor fills every slot, so lookups and Put
 * never miss a key. Changes made through TrySet, TryUnset and Set compare the old and new items by
 * GameItemId, and LoadoutChanged fires only when an item really changes and the caller asked for
 * the event. Clone copies all slots through Set without raising it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// An ILoadout holding one profile per equippable type. It starts with the None profiles, and with
/// no bag and no tombstone.
/// </summary>
public class PlayerLoadout : ILoadout
{
    /// <summary>
    /// This array fixes which slots exist: TrySet rejects any other type, and Set and Clone copy
    /// only these.
    /// </summary>
    public static readonly Constants.ItemType[] EquippableTypes =
    {
        Constants.ItemType.weapon,
        Constants.ItemType.helmet,
        Constants.ItemType.face,
        Constants.ItemType.ears,
        Constants.ItemType.eyes,
        Constants.ItemType.bag,
        Constants.ItemType.tombstone,
        Constants.ItemType.shellSkin
    };

    private readonly Dictionary<Constants.ItemType, BaseProfile> _equipped = new Dictionary<Constants.ItemType, BaseProfile>();

    public event Action LoadoutChanged;

    public PlayerLoadout()
    {
        foreach (Constants.ItemType type in EquippableTypes)
        {
            _equipped[type] = EmptyProfile(type);
        }
    }

    public WeaponProfile Weapon
    {
        // TrySet refuses a non-WeaponProfile for this slot, so the cast holds for profiles put
        // there through it.
        get { return (WeaponProfile)_equipped[Constants.ItemType.weapon]; }
    }

    public WeaponProfile LobbyWeapon
    {
        get { return Weapon; }
    }

    /// <summary>
    /// The profile a type is left with when nothing of it is equipped: its None profile, or null
    /// for the types that have none.
    /// </summary>
    public static BaseProfile EmptyProfile(Constants.ItemType type)
    {
        // Bag and tombstone fall to the default case and start as null.
        switch (type)
        {
            case Constants.ItemType.weapon:
                return ProfileManager.NoWeaponProfile;
            case Constants.ItemType.helmet:
                return ProfileManager.NoHelmetProfile;
            case Constants.ItemType.face:
                return ProfileManager.NoFaceProfile;
            case Constants.ItemType.ears:
                return ProfileManager.NoEarsProfile;
            case Constants.ItemType.eyes:
                return ProfileManager.NoEyesProfile;
            case Constants.ItemType.shellSkin:
                return ProfileManager.NoShellProfile;
            default:
                return null;
        }
    }

    public BaseProfile Get(Constants.ItemType type)
    {
        BaseProfile profile;
        // An unknown type returns null, the same as an empty bag or tombstone slot.
        _equipped.TryGetValue(type, out profile);
        return profile;
    }

    public bool TrySet(BaseProfile profile, bool raiseLoadoutChanged)
    {
        // Rejects null, types that have no slot, and a profile typed as a weapon that is not a
        // WeaponProfile.
        if (profile == null || !_equipped.ContainsKey(profile.ProfileType)
            || (profile.ProfileType == Constants.ItemType.weapon && !(profile is WeaponProfile)))
        {
            return false;
        }
        Put(profile.ProfileType, profile, raiseLoadoutChanged);
        return true;
    }

    public bool TryUnset(BaseProfile profile, bool raiseLoadoutChanged)
    {
        // Only the item currently equipped, matched by GameItemId, can be unset; its slot then
        // goes back to EmptyProfile.
        if (!IsEquippedLobby(profile))
        {
            return false;
        }
        Put(profile.ProfileType, EmptyProfile(profile.ProfileType), raiseLoadoutChanged);
        return true;
    }

    public bool IsEquippedLobby(BaseProfile profile)
    {
        BaseProfile equipped = profile == null ? null : Get(profile.ProfileType);
        // Matching is by GameItemId, not by reference, so a different instance of the same item
        // counts as equipped.
        return equipped != null && equipped.GameItemId == profile.GameItemId;
    }

    public void Set(ILoadout loadout, bool raiseLoadoutChanged)
    {
        bool changed = false;
        foreach (Constants.ItemType type in EquippableTypes)
        {
            BaseProfile profile = loadout.Get(type);
            // Changes are ORed across all slots, so a full copy raises at most one event; the
            // other loadout's profiles, nulls included, are stored as they are.
            changed |= !SameItem(_equipped[type], profile);
            _equipped[type] = profile;
        }
        if (changed && raiseLoadoutChanged)
        {
            LoadoutChanged?.Invoke();
        }
    }

    public ILoadout Clone()
    {
        var clone = new PlayerLoadout();
        // False, because the new copy has no listeners yet.
        clone.Set(this, false);
        return clone;
    }

    private void Put(Constants.ItemType type, BaseProfile profile, bool raiseLoadoutChanged)
    {
        // The comparison must happen before the overwrite, or old and new would always match.
        bool changed = !SameItem(_equipped[type], profile);
        _equipped[type] = profile;
        if (changed && raiseLoadoutChanged)
        {
            LoadoutChanged?.Invoke();
        }
    }

    private static bool SameItem(BaseProfile a, BaseProfile b)
    {
        // Two nulls count as the same and null against non-null as different; for example,
        // swapping the None weapon for a weapon with another GameItemId counts as a change.
        return a == null ? b == null : b != null && a.GameItemId == b.GameItemId;
    }
}
