/*
 * Extension methods on Transform that say where a position lies relative to another transform,
 * tilt an aim upward so a projectile launched at a given speed covers the horizontal distance to a
 * point, and walk or reset the child hierarchy. The position queries pass this transform's world
 * position on to Vector3Extentions. Both aiming helpers get their pitch from AngleOfReach, which
 * reduces the aim to a horizontal distance before solving for the launch angle. The hierarchy
 * helpers act on direct children unless their names say recursive, and several of them return null
 * when nothing is found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class TransformExtensions
{
	#region "DetectPosition"
	/// <summary>
	/// Each of these six checks uses only this transform's world position and ignores its rotation;
	/// comparedTo's rotation supplies the axes.
	/// </summary>
	public static bool IsAbove(this Transform toCheck, Transform comparedTo, float threshold = 0.01f, bool debug = false)
	{
		return Vector3Extentions.IsAbove(toCheck.position, comparedTo, threshold, debug);
	}

	public static bool IsBelow(this Transform toCheck, Transform comparedTo, float threshold = 0.01f, bool debug = false)
	{
		return Vector3Extentions.IsBelow(toCheck.position, comparedTo, threshold, debug);
	}

	public static bool IsAheadOf(this Transform toCheck, Transform comparedTo, float threshold = 0.01f, bool debug = false)
	{
		return Vector3Extentions.IsAheadOf(toCheck.position, comparedTo, threshold, debug);
	}

	public static bool IsBehind(this Transform toCheck, Transform comparedTo , float threshold = 0.01f, bool debug = false)
	{
		return Vector3Extentions.IsBehind(toCheck.position, comparedTo, threshold, debug);
	}

	public static bool IsToTheLeftOf(this Transform toCheck, Transform comparedTo, float threshold = 0.01f, bool debug = false)
	{
		return Vector3Extentions.IsToTheLeftOf(toCheck.position, comparedTo, threshold, debug);
	}

	public static bool IsToTheRightOf(this Transform toCheck, Transform comparedTo, float threshold = 0.01f, bool debug = false)
	{
		return Vector3Extentions.IsToTheRightOf(toCheck.position, comparedTo, threshold, debug);
	}
	#endregion

	#region "AngleOfReach"

	/// <summary>
	/// Only the local x angle (pitch) changes and yaw is kept, so the transform should already face
	/// aimPoint horizontally. Subtracting the angle raises the nose, because a positive x Euler
	/// angle pitches down in Unity.
	/// </summary>
	public static void AdjustForAngleOfReach(this Transform transform, Vector3 aimPoint, float initialVelocity)
	{
		var originalEulerAngles = transform.localEulerAngles;

		var aor = AngleOfReach(transform, aimPoint, initialVelocity, false);

		var newEuler = transform.localEulerAngles;

		newEuler.x -= aor;
		newEuler.x = FloatExtensions.ClampAngle(newEuler.x, -360, 360);

		newEuler.y = originalEulerAngles.y;
		newEuler.z = originalEulerAngles.z;

		transform.localEulerAngles = newEuler;
	}

	/// <summary>
	/// Unlike AdjustForAngleOfReach, this leaves the transform untouched. It returns a unit
	/// direction: the straight line to aimPoint, rotated by the angle of reach about a horizontal
	/// right axis.
	/// </summary>
	public static Vector3 AdjustedForwardForAngleOfReach(this Transform transform, Vector3 aimPoint, float initialVelocity, bool debug = false)
	{
		var aor = AngleOfReach(transform, aimPoint, initialVelocity, debug);

		var aimVector = (aimPoint - transform.position).normalized;
		var lookRot = Quaternion.LookRotation(aimVector);

		var up = Vector3.up;
		var forwardLocal = (lookRot * Vector3.forward).normalized;
		// Cross(up, forward) gives a horizontal axis to the right of the aim, so the rotation
		// pitches without rolling, and the negative angle tilts the direction upward.
		var rightLocal = Vector3.Cross(up, forwardLocal).normalized;
		var aorRot = Quaternion.AngleAxis(-aor, rightLocal);

		var aorForward = (aorRot * forwardLocal).normalized;

		if (debug)
		{
			Debug.DrawLine(transform.position, aimPoint, Color.white);
			DebugExtension.DebugArrow(transform.position, up, Color.green);
			DebugExtension.DebugArrow(transform.position, forwardLocal, Color.black);
			DebugExtension.DebugArrow(transform.position, rightLocal, Color.red);
			DebugExtension.DebugArrow(transform.position, aorForward, Color.cyan);
		}

		return aorForward;
	}

	/// <summary>
	/// debug defaults to true here, unlike the other methods, so a call that leaves it out draws
	/// the aim point and the horizontal and vertical legs of the aim vector.
	/// </summary>
	public static float AngleOfReach(this Transform transform, Vector3 aimPoint, float initialVelocity, bool debug = true)
	{
		var aimVector = aimPoint - transform.position;
		var xzDelta = Vector3.ProjectOnPlane(aimVector, Vector3.up);

		var x = xzDelta.magnitude;
		// Height is fixed at 0, so the angle is solved as if aimPoint were level with the
		// transform; the vertical leg is only drawn, never used.
		var y = 0;

		if (debug)
		{
			DebugExtension.DebugPoint(aimPoint, Color.red);

			var yOnlyAimVector = aimVector - xzDelta;

			Debug.DrawRay(transform.position, xzDelta, Color.blue);
			Debug.DrawRay(transform.position + xzDelta, yOnlyAimVector, Color.green);
		}

		var aor = AngleOfReach(initialVelocity, y, x);

		return aor;
	}

	/// <summary>
	/// Returns the low-arc launch angle in degrees from the projectile formula, with g taken from
	/// Physics.gravity. For v = 10, x = 5, y = 0 and g = 9.81: v^4 = 10000, g(gx^2) ≈ 2405.9, the
	/// root ≈ 87.14, and Atan2(12.86, 49.05) ≈ 14.7 degrees. When the target is out of reach, the
	/// value under the root is negative, Sqrt returns NaN, and so does the result.
	/// </summary>
	private static float AngleOfReach(float v, float y, float x)
	{
		var vSquared = v * v;
		var vFourth = vSquared * vSquared;
		var xSquared = x * x;
		var g = Physics.gravity.magnitude;
		var squareRoot = Mathf.Sqrt(vFourth - g * (g * xSquared + 2f * y * vSquared));

		return Mathf.Atan2(vSquared - squareRoot, g * x) * Mathf.Rad2Deg;
	}
	#endregion AngleOfReach

	#region "ManageTransformHierarchy"
	/// <summary>
	/// Destroy is deferred to the end of the frame, so the loop can run over the children while it
	/// destroys them, but childCount still counts them until then.
	/// </summary>
	public static void DestroyChildren(this Transform root)
	{
		foreach (Transform child in root)
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	public static void ResetTransformLocally(this Transform transform) 
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// CornersToAnchors runs only when the transform is a RectTransform; any other transform gets
	/// just the local reset.
	/// </summary>
	public static void ResetUITransformLocally(this Transform transform)
	{
		ResetTransformLocally(transform);
		var asRT = transform as RectTransform;
		if (asRT != null)
		{
			asRT.CornersToAnchors();
		}
	}

	/// <summary>
	/// Goes depth-first over the whole subtree, with one recursion level for each hierarchy level.
	/// </summary>
	public static void SetLayerRecursively(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;

		for (var i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).SetLayerRecursively(layer);
		}
	}

	/// <summary>
	/// Logs an error and returns null when Find has no match. Find looks only at direct children
	/// unless childName is a slash-separated path.
	/// </summary>
	public static Transform TryGetChildOf(this Transform transform, string childName)
	{
		var child = transform.Find(childName);
		if(child == null)
		{
			Debug.LogError("Child named " + childName + " of parent " + transform.name + " could not be found!");
		}

		return child;
	}

	/// <summary>
	/// Returns null rather than an empty array when there are no children, so callers must check
	/// for null, as RectChildren does.
	/// </summary>
	public static Transform[] Children(this Transform transform)
	{
		if(transform.childCount > 0)
		{
			var children = new Transform[transform.childCount];
			for (int i = 0; i < children.Length; i++)
			{
				children[i] = transform.GetChild(i);
			}
			return children;
		}
		return null;
	}

	/// <summary>
	/// Looks at direct children only. Children without a RectTransform are skipped, and the list is
	/// empty, never null, when none qualify.
	/// </summary>
	public static List<RectTransform> RectChildren(this Transform transform)
	{
		var children = new List<RectTransform>();
		var childTransforms = transform.Children();
		if(childTransforms != null)
		{
			for (int i = 0; i < childTransforms.Length; i++)
			{
				var childAsRect = childTransforms[i] as RectTransform;
				if(childAsRect != null)
				{
					children.Add(childAsRect);
				}
			}
		}
		return children;
	}

	/// <summary>
	/// For each direct child that has a T, the first T found is destroyed at once and a U is added;
	/// children without a T are skipped. DestroyImmediate removes T before U is added, so the two
	/// are never on the object together. The added U components are returned in child order.
	/// </summary>
	public static List<U> ReplaceTWithUInChildren<T, U>(this Transform transform)
		where T : Component
		where U : Component
	{
		var edited = new List<U>();
		for (int i = 0; i < transform.childCount; i++)
		{
			var current = transform.GetChild(i);
			T component = null;
			if ((component = current.GetComponent<T>()) != null)
			{
				Object.DestroyImmediate(component);
				edited.Add(current.gameObject.AddComponent<U>());
			}
		}
		return edited;
	}

	/// <summary>
	/// At each level the direct children are checked by name first, then each child's subtree is
	/// searched in order. The first hit wins, so a direct child beats a deeper one with the same
	/// name.
	/// </summary>
	public static Transform FindChildRecursively(this Transform transform, string childName)
	{
		var child = transform.Find(childName);
		if (child != null)
			return child;
		for (int i = 0; i < transform.childCount; i++)
		{
			child = FindChildRecursively(transform.GetChild(i), childName);
			if (child != null)
				return child;
		}
		return null;
	}

	/// <summary>
	/// Returns null when the transform is a plain Transform.
	/// </summary>
	public static RectTransform TryRectTransform(this Transform transform)
	{
		return transform as RectTransform;
	}
	#endregion
}
