/*
 * Reads a weapon's stats from the data that WeaponProfileData.FromJson parses out of the
 * GameItem's CustomData, and exposes them as properties: firing, ammo, accuracy, projectile and
 * explosion values, plus movement and health settings. SetAttributes first lets ProfileWithPrefab
 * and BaseProfile fill their fields. It then copies the weapon values, builds MovableSettings and
 * the damage-reduction list, and finally takes weapons at level 0 or below out of sale.
 * DisplayedStatForAttribute maps four attribute types to their current values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Enums;


public class WeaponProfile : ProfileWithPrefab
{
	private const string FIRE_TYPE_AUTOMATIC = "automatic";
	private const string FIRE_TYPE_HOLDRELEASE = "holdrelease";
	private const string FIRE_TYPE_BURST = "burst";
	private const string FIRE_TYPE_BEAM = "beam";
	private const string FIRE_TYPE_ALL_SPAWN_POINTS = "allspawnpoints";
	private const string BOOST_TYPE_BURST = "burstCount";

	public WeaponProfile(GameItem gameItem) : base(gameItem) { }

	public Enums.WeaponClass Class { get; private set; }
	public float Damage { get; set; }
	public int BurstCount { get; private set; }
	public int RechargeAmount { get; private set; }
	public float TimeToLive { get; private set; }
	public string MuzzleFlashName { get; private set; }
	public string ExplosionPrefabName { get; private set; }
	public float ExplosionDuration { get; private set; }
	public bool Zoom { get; private set; }
	public float ZoomDistance { get; private set; }
	public float ActivationDelay { get; set;}
	public int PenetrationAmount { get; private set; }
	public bool ShouldOnlyHitOnce { get; private set; }
	public Dictionary<int, float> DamageThresholdValues { get; private set; }
	public bool HasTargeting { get; private set; }
	public float TargetDuration { get; private set; }
	public List<string> ExtraWeaponProfiles { get; private set; }
	public float Deviation { get; private set; }
	public float StickyAimingRange { get; private set; }
	public float StickyAimingRadius { get; private set; }
	public float CriticalStrikeBonus { get; set; }
	public float CriticalStrikeChance { get; set; }
	public int UpgradeLevel { get; set; }
	public string NextUpgradeProfileLabel { get; private set; }
	public bool IsChargeableWeapon { get; private set; }
	public bool StickyAimingEnabled { get; private set; }
	public string WeaponCategory { get; private set; }
	/// <summary>
	/// SetAttributes never assigns these three links, so they stay null until other code sets them.
	/// </summary>
	public WeaponProfile NextLevelProfile { get; set; }
	public WeaponProfile BaseWeaponProfile { get; set; }
	public WeaponProfile PreviousProfile { get; set; }
	public bool IsBaseWeapon { get; private set; }
	public int RadialBoostRadius { get; private set; }
	public float RadialBoostAmount { get; private set; }
	public string ReticleSprite { get; private set; }
	public float ProjectileDamageMultiplier { get; private set; }
	public float ProjectileExpandRate { get; set; }
	public float ProjectileMaxSizeMultiplier { get; set; }
	public float ProjectileMinSizeMultiplier { get; private set; }
	public int ProjectileTargetId { get; set; }
	public bool ProjectileDoesFallOffDamaage { get; private set; }
	public float ProjectilePercentFallOffPerUnit { get; private set; }
	public float ProjectileFallOffPercentMultiplier { get; private set; }
	public float ProjectileFallOffUnitScale { get; private set; }
	public float ProjectileMaxPercentFallOff { get; private set; }
	public float ProjectileMovementSpeedModifier { get; private set; }
	public string ClassName { get; private set; }
	public float Accuracy { get; set; }
	public float FireRate { get; private set; }
	public int AmmoCapacity { get; private set; }
	public int VolleySize { get; private set; }
	public float ReloadTime { get; set; }
	public float HorizontalRotationSpeed { get; private set; }
	public float VerticalRotationSpeed { get; private set; }
	public float RotationSpeed { get; private set; }

	//turret settings
	public MovableData MovableSettings { get; private set; }
	/// <summary>
	/// Holds one float for each comma-separated entry of DamageReductions, in the same order, and
	/// stays empty when that field is blank.
	/// </summary>
	public List<float> DamageableSettings { get; private set; }
	public float MaxHealth { get; private set; }
	public float HealthRegenRate { get; private set; }
	public float HealthRegenDelay { get; private set; }
	public bool CanLock { get; private set; }
	public float LockTime { get; private set; }
	public string LoadingIconName { get; private set; }
	public bool IsDisplayOnly { get; private set; }

	//projectile
	public string ProjectilePrefabName { get; private set; }
	public float ProjectileSpeed { get; private set; }
	public float ProjectileRotationSpeed { get; private set; }
	public float ExplosionRadius { get; private set; }
	public float MidDamageRadius { get; private set; }
	public float HighDamageRadius { get; private set; }
	public float MidDamageModifier { get; private set; }
	public float LowDamageModifier { get; private set; }
	public float ZeroAccuracyMultiplier { get; private set; }
	public int TracerFrequency { get; private set; }

	protected override void GetAttributes()
	{
		// SetAttributes casts _attributes back to WeaponProfileData, so this override and that
		// cast must name the same type.
		this._attributes = WeaponProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		// Runs first so that LevelRequirement, IsForSale and PrefabName are set before the level
		// check below reads and rewrites them.
		base.SetAttributes();

		WeaponProfileData data = this._attributes as WeaponProfileData;

		// Several properties take differently named data fields: FireRate comes from RateOfFire,
		// AmmoCapacity from MagazineSize, ReloadTime from ReloadSpeed and ProjectilePrefabName
		// from ProjectilePrefab.
		ClassName = data.ClassName;
		FireRate = data.RateOfFire;
		AmmoCapacity = data.MagazineSize;
		VolleySize = data.VolleySize;
		ReloadTime = data.ReloadSpeed;
		Accuracy = data.Accuracy;
		HorizontalRotationSpeed = data.HorizontalRotationSpeed;
		VerticalRotationSpeed = data.VerticalRotationSpeed;
		Damage = data.Damage;
		ProjectileSpeed = data.ProjectileSpeed;
		ProjectileRotationSpeed = data.ProjectileRotationSpeed;
		ProjectilePrefabName = data.ProjectilePrefab;
		ExplosionRadius = data.ExplosionRadius;
		MidDamageRadius = data.MidDamageRadius;
		HighDamageRadius = data.HighDamageRadius;
		MidDamageModifier = data.MidDamageModifier;
		LowDamageModifier = data.LowDamageModifier;
		ZeroAccuracyMultiplier = data.ZeroAccuracyMultiplier;
		TracerFrequency = data.TracerFrequency;
		CanLock = data.CanLock;
		LockTime = data.LockTime;
		// A new MovableData is built on every run, filled from the six Movable fields of the data.
		MovableSettings = new MovableData()
		{
			MaxSpeed = data.MovableMaxSpeed,
			Acceleration = data.MovableAcceleration,
			Deceleration = data.MovableDeceleration,
			RotateSpeed = data.MovableRotateSpeed,
			JumpStrength = data.MovableJumpStrength,
			RotationOverrideRange = data.MovableRotationOverrideRange
		};
		MaxHealth = data.MaxHealth;
		HealthRegenRate = data.HealthRegenRate;
		HealthRegenDelay = data.HealthRegenDelay;
		LoadingIconName = data.LoadingIconName;
		IsDisplayOnly = data.IsDisplayOnly;
		// A fresh list on each run, so entries never build up across runs.
		DamageableSettings = new List<float>();

		if (!string.IsNullOrEmpty(data.DamageReductions))
		{
			// For example, "0.1, 0.25" gives [0.1, 0.25], because float.Parse's default styles
			// accept the space after the comma.
			foreach (string damageReduction in data.DamageReductions.Split(new char[] { ',' }))
			{
				// Parsed with the invariant culture, as the data writes dot decimals. An empty or
				// malformed entry, such as one left by a trailing comma, throws FormatException out
				// of the constructor.
				DamageableSettings.Add(float.Parse(damageReduction, System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		else
		{
			// A blank DamageReductions only logs a warning, and the profile still builds with an
			// empty list.
			Debug.LogWarningFormat("No damage reduction data in weapon profile: {0}", GameItemId);
		}

		// Overrides the base rule that level 0 is for sale. With LevelRequirement 0, the base sets
		// IsForSale true, then this block sets it false and sets both LevelRequirement and
		// UpgradeLevel to -1. At level 5 the block is skipped, so UpgradeLevel keeps its default
		// 0.
		if (LevelRequirement <= 0)
		{
			IsForSale = false;
			LevelRequirement = -1;
			UpgradeLevel = -1;
		}

		if (string.IsNullOrEmpty(ProjectilePrefabName))
		{
			// This only logs a warning, and construction continues with an empty projectile name.
			Debug.LogWarningFormat("[{0}] ProjectilePrefabName is empty!", GameItemId);
		}
	}

	/// <summary>
	/// Returns the current property values, so changes made through the public setters of Damage or
	/// ReloadTime show up here; MagazineSize comes from the int AmmoCapacity, so 30 becomes 30f.
	/// </summary>
	public float DisplayedStatForAttribute(Enums.GameItemAttributeTypes stat)
	{
		float value = 0f;

		switch (stat)
		{
			case Enums.GameItemAttributeTypes.Damage:
				value = Damage;
				break;

			case Enums.GameItemAttributeTypes.ReloadSpeed:
				value = ReloadTime;
				break;

			case Enums.GameItemAttributeTypes.MagazineSize:
				value = AmmoCapacity;
				break;

			case Enums.GameItemAttributeTypes.RateOfFire:
				value = FireRate;
				break;

			default:
				// Every other attribute type throws ArgumentException rather than returning the
				// initial 0.
				throw new ArgumentException("No case to display stat " + stat.ToString());
		}

		return value;
	}

}
