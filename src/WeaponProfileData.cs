/*
 * Holds one weapon's stats as read from JSON. They cover firing, reloading, aiming, locking,
 * projectiles, splash damage, movement and health, on top of the prefab and base profile fields
 * the class inherits.
 */
using UnityEngine;

public class WeaponProfileData : ProfileWithPrefabData
{
    // NOTE: you cannot use properties with this json method

    public static new WeaponProfileData FromJson(string json)
    {
        // JsonUtility leaves any field missing from the JSON at its default of 0, false or null.
        // This FromJson hides the base one, so calling FromJson through a base type returns only
        // the base fields.
        return JsonUtility.FromJson<WeaponProfileData>(json);
    }

    public string ClassName;
    public float RateOfFire;
    public int MagazineSize;
    public int VolleySize;
    public float ReloadSpeed;
    public float Accuracy;
    public float RotationSpeed;
    public string WeaponSlot;
    public string WeaponClass;
    public float Damage;
    public float HorizontalRotationSpeed;
    public float VerticalRotationSpeed;
    public bool CanLock;
    public float LockTime;
    public float ProjectileSpeed;
    public float ProjectileRotationSpeed;
    public string ProjectilePrefab;
    public float ExplosionRadius;
    public float MidDamageRadius;
    public float HighDamageRadius;
    public float MidDamageModifier;
    public float LowDamageModifier;
    public float ZeroAccuracyMultiplier;
    public int TracerFrequency;
    public float MovableMaxSpeed;
    public float MovableAcceleration;
    public float MovableDeceleration;
    public float MovableRotateSpeed;
    public float MovableJumpStrength;
    public float MovableRotationOverrideRange;
    public float MaxHealth;
    public float HealthRegenRate;
    public float HealthRegenDelay;
    public string DamageReductions;
    public string LoadingIconName;
    public bool IsDisplayOnly;
}
