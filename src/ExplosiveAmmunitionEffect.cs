/*
 * Explosion area effect. On impact it gathers the colliders on the affected layers that overlap a
 * sphere of _explosionRadius around the impact point. For each one it measures the distance from
 * the impact to that collider's nearest surface and a cover fraction, and passes them to the
 * abstract per-collider ApplyEffect. Cover is the share of six line casts toward the target's
 * bounds that something else blocks. SetProfile replaces the radius.
 */
using UnityEngine;

public abstract class ExplosiveAmmunitionEffect : AmmunitionEffect
{
	[SerializeField]
	protected LayerMask _layersAffectedByExplosion;

	[SerializeField]
	protected float _explosionRadius = 2f;

	[SerializeField]
	protected float _coverBackoff = 0.05f;

	protected override void ApplyEffect(Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		var hits = GetAffectableInRadius(whereIHit, howIHit);
		ApplyEffectToHits(hits, whatIHit, whereIHit, howIHit);
	}

	protected virtual void ApplyEffectToHits(Collider[] hits, Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		foreach (var hit in hits)
		{
			var distanceFromOrigin = GetDistanceFromOrigin(whereIHit, hit);
			Debug.LogFormat("{0} is {1}m from the explosion", hit.gameObject.name, distanceFromOrigin);
			// Skips any collider whose nearest point lies beyond the radius.
			if (distanceFromOrigin > _explosionRadius)
				continue;

			var coverAmount = 0f;
			// The directly struck collider never counts as covered.
			if (whatIHit != hit)
				coverAmount = CheckForCover(hit, whereIHit);

			ApplyEffect(hit, howIHit, distanceFromOrigin, coverAmount);
		}
	}

	protected virtual Collider[] GetAffectableInRadius(Vector3 whereIHit, Vector3 howIHit)
	{
		return Physics.OverlapSphere(whereIHit, _explosionRadius, _layersAffectedByExplosion);
	}

	public override void SetProfile(WeaponProfile profile) 
	{
		base.SetProfile(profile);
		_explosionRadius = profile.ExplosionRadius;
	}

	protected abstract void ApplyEffect(Collider hit, Vector3 howIHit, float distanceFromOrigin, float coverAmount);

	protected virtual float GetDistanceFromOrigin(Vector3 origin, Collider target)
	{
		// When the origin is inside the collider, ClosestPoint returns the origin itself, so the
		// distance is 0.
		var point = target.ClosestPoint(origin);
		return Vector3.Distance(point, origin);
	}

	protected virtual float CheckForCover(Collider target, Vector3 origin)
	{
		// Moves the cast start back against the projectile's facing by _coverBackoff.
		origin -= transform.forward * _coverBackoff;

		var cover = 0f;
		var bounds = target.bounds;
		var center = bounds.center;
		// One cast goes to each of the six face centres of the axis-aligned bounds, and each
		// blocked cast adds 1/6. For example 3 blocked casts give 0.5.
		CheckPositionForCover(origin, center + new Vector3(0, bounds.extents.y, 0), target, ref cover);
		CheckPositionForCover(origin, center - new Vector3(0, bounds.extents.y, 0), target, ref cover);
		CheckPositionForCover(origin, center + new Vector3(0, 0, bounds.extents.z), target, ref cover);
		CheckPositionForCover(origin, center - new Vector3(0, 0, bounds.extents.z), target, ref cover);
		CheckPositionForCover(origin, center + new Vector3(bounds.extents.x, 0, 0), target, ref cover);
		CheckPositionForCover(origin, center - new Vector3(bounds.extents.x, 0, 0), target, ref cover);
		return cover;
	}

	//Should be fine without an overloaded call just for application type, but feel free to whittle this down per subclass
	protected virtual void CheckPositionForCover(Vector3 origin, Vector3 position, Collider target, ref float cover)
	{
		if (CastForCover(origin, position, target))
			cover += 1 / 6f;
	}

	protected virtual bool CastForCover(Vector3 origin, Vector3 destination, Collider target)
	{
		Debug.DrawLine(origin, destination, Color.yellow, 2.0f);
		// The cast has no layer mask, so any collider counts. A cast that reaches the target
		// first, or hits nothing, gives no cover.
		if (Physics.Linecast(origin, destination, out RaycastHit hit))
		{
			return hit.collider != target;
		}
		return false;
	}
}
