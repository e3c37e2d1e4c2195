/*
 * Abstract base that adds InitialSpawnTimer and RespawnTimer from PickupProfileData, leaving Clone
 * to its subclasses.
 */
using UnityEngine;

public abstract class PickupProfile : BaseProfile
{
	public PickupProfile(GameItem gameItem) : base(gameItem) { }
	public PickupProfile(PickupProfile profile) : base(profile) { }

	public float InitialSpawnTimer { get; protected set; }
	public float RespawnTimer { get; protected set; }

	/// <summary>
	/// A subclass whose data has another type replaces this override, as HealthPickupProfile does.
	/// </summary>
	protected override void GetAttributes()
	{
		this._attributes = PickupProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();

		PickupProfileData data = this._attributes as PickupProfileData;

		InitialSpawnTimer = data.InitialSpawnTimer;
		RespawnTimer = data.RespawnTimer;

	}

}
