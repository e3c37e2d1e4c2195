/*
 * Adds healing values to a pickup profile: Amount, Rate and an Instantaneous flag, all read from
 * HealthPickupProfileData after PickupProfile's timers are set.
 */
using UnityEngine;

public class HealthPickupProfile : PickupProfile
{
	public HealthPickupProfile(GameItem gameItem) : base(gameItem) { }
	public HealthPickupProfile(HealthPickupProfile profile) : base(profile) { }

	public float Amount { get; private set; }
	public float Rate { get; private set; }
	public bool Instantaneous { get; private set; }

	public override BaseProfile Clone()
	{
		return new HealthPickupProfile(this);
	}

	protected override void GetAttributes()
	{
		this._attributes = HealthPickupProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();

		HealthPickupProfileData data = this._attributes as HealthPickupProfileData;

		Amount = data.Amount;
		Rate = data.Rate;

		bool tempInstantaneous;
		// TryParse ignores case and surrounding spaces, so "True" gives true, while null, empty or
		// any other text leaves false.
		bool.TryParse(data.Instantaneous, out tempInstantaneous);
		Instantaneous = tempInstantaneous;
	}

}
