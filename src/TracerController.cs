using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TracerController : MonoBehaviour
{
	[SerializeField]
	private LineRenderer _lineRenderer;

	[SerializeField]
	private float _maxLifeTime = 2;

	//particles have a constant lifetime, rather than a counter per particle, so it's more convenient to have two lists
	private List<Vector3> _points = new List<Vector3>();
	private List<float> _lifeTimes = new List<float>();

	public Color TracerColor
	{
		get
		{
			return _lineRenderer.material.color;
		}
		set
		{
			_lineRenderer.material.color = value;
		}
	}

	IEnumerator Start()
	{
		// Waits a frame so positions added on the first frame are in place before the loop checks
		// for an empty list.
		yield return null;
		StartCoroutine(UpdateTracerLine());
	}

	public void AddPosition(Vector3 position)
	{
		_points.Add(position);
		_lifeTimes.Add(0);
	}

	IEnumerator UpdateTracerLine()
	{
		//while we are still displaying particles
		while (_points.Count > 0)
		{
			//If there are any lifetimes to evaluate
			if (_lifeTimes.Count > 0)
			{
				//increment the particle lifetimes
				for (int i = 0; i < _lifeTimes.Count; i++)
				{
					_lifeTimes[i] += Time.deltaTime;
				}

				//if the oldest has been on screen too long
				var firstLifetime = _lifeTimes.First();
				// At most one point expires each frame, the oldest one.
				if (firstLifetime >= _maxLifeTime)
				{
					//kill it
					_points.RemoveAt(0);
					_lifeTimes.RemoveAt(0);
				}
			}

			//display the remaining points
			_lineRenderer.positionCount = _points.Count;
			for (int i = 0; i < _points.Count; i++)
			{
				_lineRenderer.SetPosition(i, _points[i]);
			}

			yield return null;
		}

		// The tracer destroys itself once every point has faded.
		Destroy(gameObject);
	}
}
