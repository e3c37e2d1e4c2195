using System;

[Serializable]
public class MovableData {
	/// <summary>
	/// Serializable set of float values for movement: speed limits, acceleration, rotation, jump
	/// strength and a rotation override range.
	/// </summary>
	public float MaxSpeed;
	public float Acceleration;
	public float Deceleration;
	public float RotateSpeed;
	public float JumpStrength;
	public float RotationOverrideRange;
}
