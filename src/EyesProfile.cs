/*
 * Adds no members to ProfileWithPrefab; it only exposes the GameItem constructor.
 */
using UnityEngine;

public class EyesProfile : ProfileWithPrefab
{
	public EyesProfile(GameItem gameItem) : base(gameItem)
	{
	}
}
