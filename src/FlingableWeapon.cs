/*
 * A flingable weapon that, before being thrown, copies the world rotations of the aim manager's
 * pivots onto its own matching pivots. The thrown object therefore keeps the pose that was being
 * aimed.
 */
using UnityEngine;

public class FlingableWeapon : Flingable
{
    [SerializeField] Transform _horizontalPivot;
    [SerializeField] Transform _verticalPivot;

    public void Fling(WeaponAimManager aimManager, Vector3 direction, float lifetime)
    {
        // When the aim manager lacks a pivot, this weapon's matching pivot keeps its current
        // rotation.
        if (aimManager.HasHorizontalPivot)
        {
            RotatePivot(aimManager.HorizontalPivot.transform, _horizontalPivot);
        }

        if (aimManager.HasVerticalPivot)
        {
            RotatePivot(aimManager.VerticalPivot.transform, _verticalPivot);
        }

        Fling(direction, lifetime);
    }

    private void RotatePivot(Transform original, Transform mine)
    {
        mine.rotation = original.rotation;
    }
}
