/*
 * Adds nothing to ProfileWithPrefab beyond a GameItem constructor.
 */
using UnityEngine;

public class EarsProfile : ProfileWithPrefab
{
	public EarsProfile(GameItem gameItem) : base(gameItem)
	{
	}
}
