/*
 * Classifies a world position as above or below, ahead or behind, and left or right of a
 * transform, in that transform's own axes. Each public predicate calls one helper check. The
 * helper normalizes the offset from relativeTo to the position and passes two of relativeTo's axes
 * to DirectionCheck, where the sign of a triple product picks one of two Direction values. Only a
 * result of exactly zero yields NoneOfTheAbove, for example a position in the dividing plane or at
 * relativeTo itself, and that makes both predicates of the pair false.
 */
using UnityEngine;

public static class Vector3Extentions
{
	/// <summary>
	/// The outcome of one axis check. NoneOfTheAbove marks an offset that lies exactly in the
	/// dividing plane.
	/// </summary>
	public enum Direction
	{
		Left,
		Right,
		Above,
		Below,
		Ahead,
		Behind,
		NoneOfTheAbove
	}

	#region Relative Position Detection
	public static bool IsAbove(this Vector3 position, Transform relativeTo, float threshold = 0.01f, bool debug = false)
	{
		return AboveBelowCheck(position, relativeTo, threshold, debug) == Direction.Above;
	}

	public static bool IsBelow(this Vector3 position, Transform relativeTo, float threshold = 0.01f, bool debug = false)
	{
		return AboveBelowCheck(position, relativeTo, threshold, debug) == Direction.Below;
	}

	public static bool IsAheadOf(this Vector3 position, Transform relativeTo, float threshold = 0.01f, bool debug = false)
	{
		return AheadBehindCheck(position, relativeTo, threshold, debug) == Direction.Ahead;
	}

	public static bool IsBehind(this Vector3 position, Transform relativeTo, float threshold = 0.01f, bool debug = false)
	{
		return AheadBehindCheck(position, relativeTo, threshold, debug) == Direction.Behind;
	}

	public static bool IsToTheLeftOf(this Vector3 position, Transform relativeTo, float threshold = 0.01f, bool debug = false)
	{
		return LeftRightCheck(position, relativeTo, threshold, debug) == Direction.Left;
	}

	public static bool IsToTheRightOf(this Vector3 position, Transform relativeTo, float threshold = 0.01f, bool debug = false)
	{
		return LeftRightCheck(position, relativeTo, threshold, debug) == Direction.Right;
	}
	#endregion
	#region POSITION-RELATED HELPER METHODS
	/// <summary>
	/// Computes Cross(direction, baseVector) · reference, the triple product of the offset, the
	/// base axis and the reference axis. Normalizing the cross product keeps its sign, so the
	/// result depends only on which side of a plane the offset lies.
	/// </summary>
	private static Direction DirectionCheck(Vector3 baseVector, Vector3 reference, Vector3 direction, Direction negativeResult
		, Direction positiveResult, float threshold)
	{
		var rightLocal = OrthagonalDirection(baseVector, direction);
		var dot = DirectionDot(rightLocal, reference);
		if (dot > 0)
		{
			return positiveResult;
		}
		else if (dot < 0)
		{
			return negativeResult;
		}
		return Direction.NoneOfTheAbove;
	}

	private static Vector3 OrthagonalDirection(Vector3 baseVector, Vector3 direction)
	{
		return Vector3.Cross(direction, baseVector).normalized;
	}

	private static float DirectionDot(Vector3 orthagonalDirection, Vector3 reference)
	{
		return Vector3.Dot(orthagonalDirection, reference);
	}

	/// <summary>
	/// Returns the raw signed value that DirectionCheck compares with zero.
	/// </summary>
	private static float AngleDirection(Vector3 baseVector, Vector3 reference, Vector3 direction)
	{
		var orth = OrthagonalDirection(baseVector, direction);
		return DirectionDot(orth, reference);
	}

	/// <summary>
	/// Cross(offset, forward) · right equals offset · up, so a positive up component gives Above.
	/// Example: an offset of (0, 1, 0) in relativeTo's axes gives Cross(up, forward) = right and a
	/// dot of 1.
	/// </summary>
	private static Direction AboveBelowCheck(this Vector3 toCheck, Transform relativeTo, float threshold, bool debug = false)
	{
		var toCheckVector = (toCheck - relativeTo.position).normalized;
		var reference = toCheckVector;
		var fwd = relativeTo.forward;
		var right = relativeTo.right;

		if (debug)
		{
			Debug.DrawRay(relativeTo.position, fwd * 4.2f, Color.blue);
			Debug.DrawRay(relativeTo.position, right * 4, Color.green);
			Debug.DrawRay(relativeTo.position, toCheckVector * 3.8f, Color.black);

			// The magenta ray shows the normalized cross product that DirectionCheck dots with
			// right.
			var rightLocal = OrthagonalDirection(fwd, reference);

			Debug.DrawRay(relativeTo.position, rightLocal * 3.6f, Color.magenta);
		}
		
		return DirectionCheck(fwd, right, toCheckVector, Direction.Below, Direction.Above, threshold);
	}

	/// <summary>
	/// Cross(offset, up) · -right reduces to offset · forward, so a positive forward component
	/// gives Ahead and a negative one gives Behind.
	/// </summary>
	private static Direction AheadBehindCheck(this Vector3 toCheck, Transform relativeTo, float threshold, bool debug = false)
	{
		var toCheckVector = (toCheck - relativeTo.position).normalized;
		var reference = toCheckVector;
		var up = relativeTo.up;
		var backRight = -relativeTo.right;

		if (debug)
		{
			Debug.DrawRay(relativeTo.position, up * 4.2f, Color.blue);
			Debug.DrawRay(relativeTo.position, backRight * 4, Color.green);
			Debug.DrawRay(relativeTo.position, toCheckVector * 3.8f, Color.black);

			var rightLocal = OrthagonalDirection(up, reference);

			Debug.DrawRay(relativeTo.position, rightLocal * 3.4f, Color.red);
		}

		return DirectionCheck(up, backRight, toCheckVector, Direction.Behind, Direction.Ahead, threshold);
	}

	/// <summary>
	/// Cross(offset, forward) · up reduces to -(offset · right), so a positive value means the
	/// offset points to relativeTo's left, and a negative result is therefore Right.
	/// </summary>
	private static Direction LeftRightCheck(this Vector3 toCheck, Transform relativeTo, float threshold, bool debug = false)
	{
		var toCheckVector = (toCheck - relativeTo.position).normalized;
		var reference = toCheckVector;
		var fwd = relativeTo.forward;
		var up = relativeTo.up;

		if (debug)
		{
			Debug.DrawRay(relativeTo.position, fwd * 4.2f, Color.blue);
			Debug.DrawRay(relativeTo.position, up * 4, Color.green);
			Debug.DrawRay(relativeTo.position, toCheckVector * 3.8f, Color.black);

			var rightLocal = OrthagonalDirection(fwd, reference);

			Debug.DrawRay(relativeTo.position, rightLocal * 3.2f, Color.yellow);
		}

		return DirectionCheck(fwd, up, toCheckVector, Direction.Right, Direction.Left, threshold);
	}
	#endregion
}
