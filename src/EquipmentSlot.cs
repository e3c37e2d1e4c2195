using UnityEngine;

/// <summary>
/// The place on a model where the item of one type goes.
/// </summary>
public abstract class EquipmentSlot : MonoBehaviour
{
    [SerializeField]
    protected Constants.ItemType _type;

    /// <summary>
    /// The item instantiated in this slot, if any.
    /// </summary>
    protected LoadoutController _loadoutItem;

    public Constants.ItemType Type
    {
        get { return _type; }
    }

    /// <summary>
    /// Puts on the loadout's item of this slot's type.
    /// </summary>
    public abstract LoadoutController Equip(ILoadout loadout);

    public abstract LoadoutController Equip(BaseProfile profile);
}
