/*
 * Rotates a preview model while the pointer drags. Horizontal drag turns it about the Y axis and
 * vertical drag about the X axis, each scaled by its own multiplier.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EquipmentPreviewSpinner : MonoBehaviour
{

    [SerializeField]
    private Transform _modelToSpin = null;

    [SerializeField]
    private float _horizontalSpinMultiplier = 1f;

    [SerializeField]
    private float _verticalSpinMultiplier = 1f;

    public void Drag(BaseEventData eventData)
    {
        // Drag takes BaseEventData, so it is cast to reach the pointer delta.
        PointerEventData pointerData = eventData as PointerEventData;

        Vector2 vector = pointerData.delta;
        // Both axes are negated; a drag delta of (10, 0) with multiplier 1 changes Y rotation by
        // -10 degrees.
        float rotateHorizontal = -vector.x * _horizontalSpinMultiplier;
        float rotateVertical = -vector.y * _verticalSpinMultiplier;

        _modelToSpin.localEulerAngles += new Vector3(rotateVertical, rotateHorizontal, 0);
    }
    
}
