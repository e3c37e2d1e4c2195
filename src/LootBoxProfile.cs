/*
 * Adds a Level, read from LootBoxProfileData, on top of the BaseProfile fields; Clone goes through
 * the copy constructor.
 */
using UnityEngine;

public class LootBoxProfile : BaseProfile
{
	public LootBoxProfile(GameItem gameItem) : base(gameItem) { }
	public LootBoxProfile(LootBoxProfile profile) : base(profile) { }

	public Constants.LootBoxLevel Level { get; private set; }

	public override BaseProfile Clone()
	{
		return new LootBoxProfile(this);
	}

	protected override void GetAttributes()
	{
		this._attributes = LootBoxProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();

		// This cast has to match the type GetAttributes stores, because a mismatch gives null and
		// data.Level then throws.
		LootBoxProfileData data = this._attributes as LootBoxProfileData;

		Level = data.Level;
	}
}
