using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts a loadout on a model: the weapon in its container, each item type in its slot among the
/// model's children, and the tombstone.
/// </summary>
public abstract class EquipmentController : MonoBehaviour
{
    [SerializeField]
    protected Transform _weaponContainer;

    protected ILoadout _loadout;

    protected Dictionary<Constants.ItemType, EquipmentSlot> _equipmentSlotByType = new Dictionary<Constants.ItemType, EquipmentSlot>();

    public LoadoutController WeaponLoadout { get; protected set; }

    protected virtual void Awake()
    {
        foreach (EquipmentSlot slot in GetComponentsInChildren<EquipmentSlot>(true))
        {
            _equipmentSlotByType[slot.Type] = slot;
        }
    }

    /// <summary>
    /// Applies the whole loadout again; a slot whose type the loadout leaves empty is cleared.
    /// </summary>
    protected void Set()
    {
        SetWeapon(_loadout.Weapon);
        foreach (EquipmentSlot slot in _equipmentSlotByType.Values)
        {
            if (_loadout.Get(slot.Type) == null)
            {
                slot.Equip((BaseProfile)null);
            }
            else
            {
                slot.Equip(_loadout);
            }
        }
        SetTombstone(_loadout.Get(Constants.ItemType.tombstone) as TombstoneProfile);
        AfterSetProfile();
    }

    protected abstract void SetWeapon(WeaponProfile profile);

    protected abstract void AfterSetProfile();

    protected abstract void SetTombstone(TombstoneProfile profile);
}
