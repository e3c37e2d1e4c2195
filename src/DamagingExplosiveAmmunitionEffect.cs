/*
 * Damaging explosion that groups the colliders inside the blast by their owning
 * DamageableController and damages each controller once, at whichever of its sections would take
 * the most. The directly struck collider wins at once and is scaled only by accuracy and armor.
 * Other sections are scaled by range band, cover fraction, accuracy and armor, then floored. The
 * per-collider ApplyEffect overload is left empty because ApplyEffectToHits here replaces the base
 * loop that would call it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamagingExplosiveAmmunitionEffect : ExplosiveAmmunitionEffect
{
	[SerializeField]
	protected float _damage = 1;

	[SerializeField]
	[Range(0, 1)]
	private float _highDamageThreshold = 0.6f;

	[SerializeField]
	[Range(0, 1)]
	private float _midDamageThreshold = 0.3f;

	//Damage is reduced by this proportion based on range without being nullified
	[SerializeField]
	private float _midDamageModifer = 0.6f;

	//Damage is reduced by this proportion based on range without being nullified
	[SerializeField]
	private float _lowDamageModifier = 0.3f;

	//How is damage effected when accuracy is lowest
	private float _zeroAccuracyMultiplier = 0.75f;

	/// <summary>
	/// Holds the candidate section for one controller with its computed damage and the collider
	/// used to find the hit point.
	/// </summary>
	protected struct DamageSet
	{
		public Collider collider;
		public float damage;
		public DamageableSection section;
	}

	protected override void ApplyEffectToHits(Collider[] hits, Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		// Grouping by controller stops one blast from hurting the same target once per overlapping
		// section.
		var sections = new Dictionary<DamageableController, List<DamageableSection>>();
		foreach (var hit in hits)
		{
			var section = hit.gameObject.GetComponent<DamageableSection>();
			if (section == null)
			{
				Debug.LogWarningFormat("Could not find a DamageableSection on the collider for GO: {0}", hit.gameObject.name);
				continue;
			}

			var controller = section.GetComponentInParent<DamageableController>();
			if (controller == null)
			{
				Debug.LogWarningFormat("Could not find a DamageableController for the section hit: {0}", section.name);
				continue;
			}

			if (!sections.ContainsKey(controller))
			{
				sections.Add(controller, new List<DamageableSection>());
			}

			sections[controller].Add(section);
		}

		foreach (var keyValue in sections)
		{
			// Each list holds at least one section, so the chosen set always has a section even
			// when its damage is zero.
			var damageSet = HighestDamageSet(keyValue.Value, whatIHit, whereIHit);
			if (damageSet.damage > 0)
			{
				Debug.LogFormat("Applying {0} damage to {1} ({2})", damageSet.damage, damageSet.section.name, damageSet.section.transform.parent.name);
				// The hit point is the nearest point on the chosen section's collider to the
				// impact.
				ApplyDamage(damageSet.section, damageSet.damage, damageSet.collider.ClosestPoint(whereIHit));
			}
			else
			{
				Debug.LogFormat("Not enough damage ({0}) to hurt {1} ({2})", damageSet.damage, damageSet.section.name, damageSet.section.transform.parent.name);
			}
		}
	}

	private DamageSet HighestDamageSet(List<DamageableSection> sections, Collider whatIHit, Vector3 whereIHit)
	{
		// Starting at -1 means the first section is always taken, even at zero damage, so the "not
		// enough damage" log has a section to name.
		var highest = new DamageSet {damage = -1};
		foreach (var damageable in sections)
		{
			var damage = _damage;
			var collider = damageable.SectionCollider;
			//The thing right in front of the missle gets a free pass
			if (collider == whatIHit)
			{
				AdjustDamageForAccuracy(ref damage);
				damageable.AdjustDamageForArmor(ref damage);
				return new DamageSet {damage = damage, section = damageable, collider = collider};
			}

			var distanceFromOrigin = GetDistanceFromOrigin(whereIHit, collider);
			var coverAmount = CheckForCover(collider, whereIHit);
			AdjustDamage(distanceFromOrigin, coverAmount, ref damage);
			damageable.AdjustDamageForArmor(ref damage);

			//Make damage a single integer so ties may be resolved
			damage = Mathf.FloorToInt(damage);

			if (highest.damage < damage)
			{
				highest = new DamageSet
				{
					damage = Mathf.Round(damage),
					section = damageable,
					collider = collider
				};
			}
		}

		return highest;
	}

	protected virtual void AdjustDamage(float distanceFromOrigin, float coverAmount, ref float damage)
	{
		AdjustDamageForRange(distanceFromOrigin, ref damage);
		AdjustDamageForCover(coverAmount, ref damage);
		AdjustDamageForAccuracy(ref damage);
	}

	protected virtual void AdjustDamageForRange(float distanceFromOrigin, ref float damage)
	{
		if (damage <= 0)
			return;

		//Damage is reduced by a percentage of its radius
		var damageAmount = 1 - distanceFromOrigin / _explosionRadius;
		//if it hit on the edge
		if (damageAmount <= 0)
		{
			damage = 0;
		}
		else if (damageAmount < _highDamageThreshold && damageAmount >= _midDamageThreshold)
		{
			damage *= _midDamageModifer;
		}
		else if (damageAmount < _midDamageThreshold)
		{
			damage *= _lowDamageModifier;
		}

		Debug.LogFormat("Range of {0}({2}%) reduced damage to {1}", distanceFromOrigin, damage, damageAmount * 100);
	}

	protected virtual void AdjustDamageForCover(float coverAmount, ref float damage)
	{
		if (damage <= 0)
			return;

		//'cover' damage reduction
		damage *= (1 - coverAmount);

		Debug.LogFormat("Cover ({0}%) reduced damage to {1}", coverAmount * 100, damage);
	}

	protected virtual void AdjustDamageForAccuracy(ref float damage)
	{
		if (damage <= 0)
			return;

		//an extra tally for player accuracy
		damage *= Mathf.Lerp(_zeroAccuracyMultiplier, 1f, _accuracy);

		Debug.LogFormat("Accuracy ({0}%) reduced damage to {1}", _accuracy * 100, damage);
	}

	protected virtual void ApplyDamage(DamageableSection damageable, float damage, Vector3 hitPoint)
	{
		// Damage is credited to the owner of the ammunition's network view.
		damageable.TakeDamage(damage, photonView.owner, hitPoint);
	}

	public override void SetProfile(WeaponProfile profile)
	{
		base.SetProfile(profile);
		_damage = profile.Damage;
		_highDamageThreshold = profile.HighDamageRadius;
		_midDamageThreshold = profile.MidDamageRadius;
		_zeroAccuracyMultiplier = profile.ZeroAccuracyMultiplier;
	}

	protected override void ApplyEffect(Collider hit, Vector3 howIHit, float distanceFromOrigin, float coverAmount)
	{
	}
}
