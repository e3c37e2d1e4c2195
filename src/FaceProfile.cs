/*
 * Adds nothing to ProfileWithPrefab except a constructor from GameItem.
 */
using UnityEngine;

public class FaceProfile : ProfileWithPrefab
{
	public FaceProfile(GameItem gameItem) : base(gameItem)
	{
	}
}
