/*
 * Adds nothing to ProfileWithPrefab beyond a single GameItem constructor.
 */
using UnityEngine;

public class HelmetProfile : ProfileWithPrefab
{
	public HelmetProfile(GameItem gameItem) : base(gameItem)
	{
	}
}
