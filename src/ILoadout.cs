using System;

/// <summary>
/// The items a snail wears and carries, one per equippable item type. The bool arguments say
/// whether a change raises LoadoutChanged.
/// </summary>
public interface ILoadout
{
    event Action LoadoutChanged;

    WeaponProfile Weapon { get; }

    /// <summary>
    /// The weapon the snail carries in the hub.
    /// </summary>
    WeaponProfile LobbyWeapon { get; }

    /// <summary>
    /// The equipped profile of that type, or null when the type is empty or not equippable.
    /// </summary>
    BaseProfile Get(Constants.ItemType type);

    /// <summary>
    /// Equips the profile in its type's place; false when its type is not equippable.
    /// </summary>
    bool TrySet(BaseProfile profile, bool raiseLoadoutChanged);

    /// <summary>
    /// Takes the profile off, leaving its type's None profile (or nothing); false when it was not
    /// equipped.
    /// </summary>
    bool TryUnset(BaseProfile profile, bool raiseLoadoutChanged);

    bool IsEquippedLobby(BaseProfile profile);

    void Set(ILoadout loadout, bool raiseLoadoutChanged);

    ILoadout Clone();
}
