/*
 * Preview equipment display. It follows one ILoadout, re-applies it when LoadoutChanged fires, and
 * spawns weapon and tombstone models in their containers.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PreviewEquipmentController : EquipmentController {
	[SerializeField]
	private Transform _tombstoneContainer;
	protected TombstoneController _tombstone;

	private void OnDestroy() {
		if (_loadout != null) {
			_loadout.LoadoutChanged -= Set;
		}
	}

	/// <summary>
	/// The old loadout is unsubscribed before the new one is subscribed, so calling twice with the
	/// same loadout leaves one subscription.
	/// </summary>
	public void Set(ILoadout loadout) {
		if (_loadout != null) {
			_loadout.LoadoutChanged -= Set;
		}
		_loadout = loadout;
		_loadout.LoadoutChanged += Set;
		Set();
	}

	public void Unequip(BaseProfile profile) {
		EquipmentSlot slot;
		if (_equipmentSlotByType.TryGetValue(profile.ProfileType, out slot))
		{
			ProfileWithPrefab p = null;
			// A typed null selects the Equip(BaseProfile) overload, because a bare null would be
			// ambiguous between the two overloads. A prefab slot treats it as emptying the slot.
			slot.Equip(p);
		}
	}

	/// <summary>
	/// Loads the weapon through Resources. Unless the profile is display-only, it calls
	/// EnableSafety on its BaseWeapon. An empty prefab name leaves no weapon.
	/// </summary>
	protected override void SetWeapon(WeaponProfile profile) {
		if (WeaponLoadout != null) {
			Destroy(WeaponLoadout.gameObject);
		}

		if (!string.IsNullOrEmpty(profile.PrefabName)) {
			var weaponPrefab = Resources.Load<LoadoutController>(profile.PrefabName);
			WeaponLoadout = Instantiate(weaponPrefab, _weaponContainer);
			if (!profile.IsDisplayOnly) {
				var safetyCompontent = WeaponLoadout.GetComponent<BaseWeapon>();
				safetyCompontent.EnableSafety();
			}
		}
	}

	/// <summary>
	/// Previews need no step after a profile is set.
	/// </summary>
	protected override void AfterSetProfile() {
	}

	/// <summary>
	/// A null profile only removes the current tombstone.
	/// </summary>
	protected override void SetTombstone(TombstoneProfile profile) {
		if (_tombstone != null) {
			Destroy(_tombstone.gameObject);
		}

		if (profile != null) {
			var tombstonePrefab = Resources.Load<TombstoneController>(profile.PrefabName);
			_tombstone = Instantiate(tombstonePrefab, _tombstoneContainer);
			_tombstone.LoadProfile(profile);
		}
	}
}
