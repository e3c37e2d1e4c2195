/*
 * Inspector-edited asset that holds a list of emoticon entries and finds one by its emote type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/EmoticonList")]
public class EmoticonList : ScriptableObject {
	[SerializeField]
	private List<EmoticonData> _emoticons;

	/// <summary>
	/// Each read builds a new list, so adding to or removing from it leaves the asset's own list
	/// unchanged.
	/// </summary>
	public IList<EmoticonData> Emoticons { get { return new List<EmoticonData>(_emoticons); } }

	public EmoticonData GetByType(Constants.Emote type) {
		// Returns the first entry whose type matches, or the default value when none does.
		return _emoticons.FirstOrDefault(data => data.type == type);
	}
}
