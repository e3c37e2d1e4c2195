using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The static list holds every live targetable: added in Start, removed in OnDestroy.
/// </summary>
public class TargetableController : MonoBehaviour {
	public static List<TargetableController> Targetables = new List<TargetableController>();
	
	public List<TargetableController> targetables = new List<TargetableController>();

	/// <summary>
	/// Sorts the shared list by distance and returns the entry after the current one, wrapping to
	/// the start. With distances A=2, B=5, C=9, current B gives C, and current C gives A. An
	/// unknown or null current gives the closest. An empty list gives null.
	/// </summary>
	public static TargetableController NextClosestTargetable(TargetableController currentTargetable, Vector3 position) {
		Targetables = Targetables.OrderBy(targetable => Vector3.Distance(position, targetable.transform.position)).ToList();
		var index = Targetables.IndexOf(currentTargetable);
		index++;
		if (index >= Targetables.Count) {
			index = 0;
		}
		return Targetables.Count == 0 ? null : Targetables[index];
	}

	private void Start() {
		Targetables.Add(this);
	}

	private void OnDestroy() {
		Targetables.Remove(this);
	}
}
