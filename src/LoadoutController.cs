/*
 * Component on an equipped item. At Start it snaps to its parent's origin with unit scale and
 * turns on depth writing in the materials of its own and its children's renderers. GetRenderers
 * collects those renderers and caches them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoadoutController : MonoBehaviour {
	private List<Renderer> _renderers = new List<Renderer>();

	private void Start() {
		ResetLocally();
		SetZWrite();
	}

	private void ResetLocally() {
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public List<Renderer> GetRenderers() {
		// Collection runs only while the cache is empty, so an object with no renderers searches
		// again on every call.
		if (_renderers.Count <= 0) {
			_renderers.Clear();
			var rend = this.GetComponent<Renderer>();
			if (rend != null) {
				_renderers.Add(rend);
			}
			var rends = GetComponentsInChildren<Renderer>();
			if (rends != null && rends.Length > 0) {
				// The object's own renderer is among its children's, so it is not added twice.
				_renderers.AddRange(rends.Where(r => r != rend));
			}
		}
		return _renderers;
	}

	private void SetZWrite() {
		GetRenderers();
		foreach (var rend in _renderers) {
			if (rend == null) { continue; }
			// Reading Renderer.material gives this renderer its own material instance before
			// "_ZWrite" is set to 1.
			rend.material.SetInt("_ZWrite", 1);
		}
	}
}
