/*
 * Reads its data as TombstoneProfileData and sets nothing beyond what ProfileWithPrefab's setup
 * sets.
 */
using UnityEngine;

public class TombstoneProfile : ProfileWithPrefab
{
	public TombstoneProfile(GameItem gameItem) : base(gameItem) { }

	protected override void GetAttributes()
	{
		_attributes = TombstoneProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();
	}

}
