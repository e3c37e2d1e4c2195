/*
 * Adds a PrefabName read from ProfileWithPrefabData; the ears, eyes, face, helmet, tombstone and
 * weapon profiles build on it.
 */
using UnityEngine;


public class ProfileWithPrefab : BaseProfile
{
	public ProfileWithPrefab(GameItem gameItem) : base(gameItem) { }
	public ProfileWithPrefab(ProfileWithPrefab profile) : base(profile) { }

	public string PrefabName { get; protected set; }

	public override BaseProfile Clone()
	{
		return new ProfileWithPrefab(this);
	}

	protected override void GetAttributes()
	{
		this._attributes = ProfileWithPrefabData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();

		ProfileWithPrefabData data = this._attributes as ProfileWithPrefabData;

		PrefabName = data.PrefabName;
		// An empty name only logs a warning tagged with the GameItemId, and construction still
		// completes.
		if (string.IsNullOrEmpty(PrefabName))
		{
			Debug.LogWarningFormat("[{0}] PrefabName is empty", GameItemId);
		}
	}
}
