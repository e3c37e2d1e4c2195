/*
 * Adds nothing to ProfileWithSkin beyond its two constructors.
 */
using UnityEngine;

public class ShellProfile : ProfileWithSkin
{
	public ShellProfile(GameItem gameItem) : base(gameItem) {}
	public ShellProfile(ShellProfile otherProfile) : base(otherProfile) { }
}
