/*
 * Raises a tombstone at a death position. Awake sinks the container _height below the root, and
 * Rise places and orients the object on the ground beneath, then eases the container back up after
 * _riseDelay.
 */
using System.Collections;
using UnityEngine;

public class TombstoneController : MonoBehaviour
{
	public Transform CameraPivot
	{
		get
		{
			return _cameraPivot;
		}
	}

	[SerializeField]
	private Transform _container;

	[SerializeField]
	private LayerMask _groundLayer;

	[SerializeField]
	private float _riseDelay;

	[SerializeField]
	private Transform _cameraPivot;

	[SerializeField]
	private float _riseDuration = 0.5f;

	[SerializeField]
	private float _height = 1f;

	private void Awake()
	{
		_container.localPosition = -Vector3.up * _height;
	}

	public void LoadProfile(TombstoneProfile profile)
	{
	}

	public void Rise(Vector3 deathPosition)
	{
		//this line specifically activates the GameObject to which TombstoneController is attached
		gameObject.SetActive(true);

		// Activation comes first because Unity cannot start a coroutine on an inactive GameObject.
		StartCoroutine(RiseCoroutine(deathPosition));
	}

	private IEnumerator RiseCoroutine(Vector3 deathPosition)
	{
		transform.position = deathPosition;
		Vector3 pos = deathPosition;
		Vector3 normal = transform.up;
		Vector3 cameraDir = (Camera.main.transform.position - pos).normalized;

		Ray ray = new Ray(deathPosition, -Vector3.up);
		RaycastHit hit;
		// Without a ground hit, the stone stays at the death position with its current up axis.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, _groundLayer))
		{
			transform.position = hit.point;
			normal = hit.normal;
		}
		// The two cross products project the camera direction onto the ground plane, so the stone
		// faces the camera while standing along the surface normal.
		Vector3 crossRight = Vector3.Cross(normal, cameraDir);
		Vector3 newForward = Vector3.Cross(crossRight, normal);
		transform.rotation = Quaternion.LookRotation(newForward, normal);
		
		_container.localPosition = -Vector3.up * _height;
		yield return new WaitForSeconds(_riseDelay);
		Vector3 startPos = _container.localPosition;
		Vector3 endpos = Vector3.zero;
		// Example: a duration of 0.5 s gives step 2, so t grows by twice the frame time and the
		// rise lasts about half a second.
		float step = 1f / _riseDuration;
		for (float t = 0f; t <= 1f; t += Time.deltaTime * step)
		{
			_container.localPosition = Vector3.Lerp(startPos, endpos, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
		// The steps can skip past t = 1, so the stone is set at its end position here.
		_container.localPosition = endpos;
	}
}
