/*
 * Asset that finds flingable entries by game item id, using a dictionary it builds from the
 * serialized array on the first Get call.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/FlingableList")]
public class FlingableList : ScriptableObject {
	[SerializeField]
	private Flingable[] _flingables;
	private Dictionary<string, Flingable> _gameItemIdToFlingableMap;

	public Flingable Get(string gameItemId) {
		// The map is built only once, so later changes to the array are not picked up.
		if (_gameItemIdToFlingableMap == null) {
			BuildFlingableMap();
		}
		Flingable profile = null;
		// An unknown id leaves profile null, and null is returned.
		_gameItemIdToFlingableMap.TryGetValue(gameItemId, out profile);
		return profile;
	}

	private void BuildFlingableMap() {
		_gameItemIdToFlingableMap = new Dictionary<string, Flingable>();
		foreach (var flingable in _flingables) {
			// Dictionary.Add throws when two entries share an id or an id is null.
			_gameItemIdToFlingableMap.Add(flingable.GameItemId, flingable);
		}
	}
}
