/*
 * Equipment slot that shows an item by swapping one material slot on a renderer for a material
 * chosen by name from a serialized list. It never spawns an object, so it returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinEquipmentSlot : EquipmentSlot {
	[SerializeField]
	private Renderer _renderer;
	[SerializeField]
	private int _materialToSwapIndex;
	[SerializeField]
	private List<Material> _materialOptions;

	public override LoadoutController Equip(ILoadout loadout) {
		var p = loadout.Get(_type);
		// The loadout's profile for this slot type must be a skin profile. Otherwise this throws,
		// with an empty id in the message when there is no profile.
		if (p != null && p is ProfileWithSkin) {
			return Equip(p);
		}
		throw new ArgumentException(string.Format("{0} does not have a material to swap with", p?.GameItemId));
	}

	public override LoadoutController Equip(BaseProfile profile) {
		if (profile is ProfileWithSkin) {
			var skinProfile = profile as ProfileWithSkin;
			var material = GetMaterialByName(skinProfile.MaterialName);
			// Since GetMaterialByName falls back to the first option, this branch is reached only
			// when that option is null.
			if (material == null) {
				Debug.LogErrorFormat("[SkinEquipmentSlot] Could not find {0} material in the options list", skinProfile.MaterialName);
				return null;
			}
			// sharedMaterials returns a copy of the array, so the changed array must be assigned
			// back. _materialToSwapIndex must be inside it.
			var newMaterials = _renderer.sharedMaterials;
			newMaterials[_materialToSwapIndex] = material;
			_renderer.sharedMaterials = newMaterials;
			return null;
		}
		throw new ArgumentException(string.Format("{0} does not have a material to swap with", profile.GameItemId));
	}

	public Material GetMaterialByName(string name) {
		// Names must match exactly. With no match the first option is used, and an empty list
		// throws.
		var selectedMaterial = _materialOptions.FirstOrDefault(opt => opt.name == name);
		//Falls back to the first option in the list as the default material
		if (selectedMaterial == null) {
			selectedMaterial = _materialOptions[0];
		}
		return selectedMaterial;
	}
}
