/*
 * Adds a MaterialName read from ProfileWithSkinData; ShellProfile derives from it.
 */
using UnityEngine;

public class ProfileWithSkin : BaseProfile
{
	public ProfileWithSkin(GameItem gameItem) : base(gameItem) { }
	public ProfileWithSkin(ProfileWithSkin otherProfile) : base(otherProfile) { }

	public string MaterialName { get; private set; }

	public override BaseProfile Clone()
	{
		return new ProfileWithSkin(this);
	}

	protected override void GetAttributes()
	{
		_attributes = ProfileWithSkinData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();

		ProfileWithSkinData data = _attributes as ProfileWithSkinData;

		// A null or empty MaterialName is stored as it is, with no warning, unlike PrefabName in
		// ProfileWithPrefab.
		MaterialName = data.MaterialName;
	}
}
