/*
 * Each LateUpdate casts a ballistic path from this transform along forward times InitialForce
 * under gravity against the targetable layers. It stores the points and hit for the properties and
 * hands the points to the LineRenderer. The cast runs even while Displaying is false, so
 * TargetDetected stays current.
 */
using Snails;
using UnityEngine;
using Utils;
using GameModes;
using SnailAssets.Processor;
using Constants;

public class TrajectoryController : MonoBehaviour
{
	private LineRenderer _trajectoryRenderer;
	private LayerMask _targetableLayers;

	public bool Displaying;
	public float InitialForce = 1f;

	private RaycastHit _hit;

	private Vector3[] _trajectoryPoints = new Vector3[0];

	public Vector3[] TrajectoryPoints
	{
		get { return _trajectoryPoints; }
	}

	public Collider _targetableHit
	{
		get { return _hit.collider; }
	}

	public Vector3 TargetPosition
	{
		get { return _hit.point; }
	}

	private bool _targetDetected;
	public bool TargetDetected
	{
		get { return _targetDetected; }
	}
	[SerializeField]
	protected float _trajectorySmoothness = 0.05F;

	void Start()
	{
		_trajectoryRenderer = GetComponent<LineRenderer>();
	}
	void LateUpdate()
	{
		CalculateTrajectory();

		_trajectoryRenderer.enabled = Displaying;
	}

	public void SetTargetableLayers(LayerMask layers)
	{
		_targetableLayers = layers;
	}

	void CalculateTrajectory()
	{
		_targetDetected = PhysicsUtils.TrajectoryCast(transform.position, transform.forward * InitialForce, out _hit, out _trajectoryPoints, Physics.gravity, _targetableLayers, _trajectorySmoothness, 10f, true);

		_trajectoryRenderer.positionCount = _trajectoryPoints.Length;
		_trajectoryRenderer.SetPositions(_trajectoryPoints);
	}

	public float CalculateAngle(Vector3 start, Vector3 end, float initialVelocity)
	{
		// Example: g 9.81, d 5 and v 10 give an argument of -0.4905 and a result of about -0.256
		// rad; if g·d exceeds v², the argument drops below -1 and Asin returns NaN.
		return 0.5f * Mathf.Asin(-Physics.gravity.magnitude * Vector3.Distance(start, end) / (initialVelocity * initialVelocity));
	}
}
