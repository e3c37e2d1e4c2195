/*
 * Converts 2D positions between screen and reference-resolution space by multiplying each axis by
 * a ratio constant from Constants.UIConstants.
 */
using UnityEngine;

public static class Vector2Extensions {
	public static Vector2 ToReferenceResolution(this Vector2 positionInScreenResolution)
	{
		return new Vector2(positionInScreenResolution.x * Constants.UIConstants.REFERENCE_OVER_CURRENT_SCREEN.x, positionInScreenResolution.y * Constants.UIConstants.REFERENCE_OVER_CURRENT_SCREEN.y);
	}

	/// <summary>
	/// Treats the input as a fraction of the reference size on each axis, so (0.5, 0.25) gives half
	/// its width and a quarter of its height.
	/// </summary>
	public static Vector2 TimesReferenceResolution(this Vector2 screenPercent)
	{
		return new Vector2(screenPercent.x * Constants.UIConstants.REFERENCE_RESOLUTION.x, screenPercent.y * Constants.UIConstants.REFERENCE_RESOLUTION.y);
	}

	public static Vector2 ToScreenResolution(this Vector2 positionInReferenceResolution)
	{
		return new Vector2(positionInReferenceResolution.x * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.x, positionInReferenceResolution.y * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.y);
	}
}
