/*
 * Equipment slot that shows an item by instantiating its prefab under the slot's transform,
 * destroying the one spawned before.
 */
using System;
using UnityEngine;

public class PrefabEquipmentSlot : EquipmentSlot {
	public override LoadoutController Equip(ILoadout loadout) {
		var p = loadout.Get(_type);
		// The loadout's profile for this slot type must carry a prefab. Otherwise this throws, and
		// with no profile the id in the message is empty.
		if (p != null && p is ProfileWithPrefab) {
			return Equip(p);
		}
		throw new ArgumentException(string.Format("{0} does not have a prefab to isntantiate", p?.GameItemId));
	}

	public override LoadoutController Equip(BaseProfile profile) {
		// A null profile is allowed and clears the slot, returning null.
		if (profile == null || profile is ProfileWithPrefab) {
			var prefabProfile = profile as ProfileWithPrefab;
			if (_loadoutItem != null) {
				Destroy(_loadoutItem.gameObject);
			}

			// An empty prefab name also leaves the slot empty.
			if (prefabProfile != null && !string.IsNullOrEmpty(prefabProfile.PrefabName)) {
				var hatPrefab = SkyVuResources.Instance.Load<LoadoutController>(prefabProfile.PrefabName);
				// The new item's own Start then resets its local position, rotation and scale.
				_loadoutItem = Instantiate(hatPrefab, Vector3.zero, Quaternion.identity, transform);
				return _loadoutItem;
			}
			return null;
		}
		throw new ArgumentException(string.Format("{0} does not have a prefab to isntantiate", profile.GameItemId));
	}
}
