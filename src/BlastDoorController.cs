/*
 * Moves a door's local position between its closed and open points along an animation curve, one
 * move at a time.
 */
using System.Collections;
using UnityEngine;

public class BlastDoorController : MonoBehaviour
{
    [SerializeField]
    private Vector3 _openPosition;

    [SerializeField]
    private Vector3 _closedPosition = Vector3.zero;

    public void Open(float speed, AnimationCurve movementCurve)
    {
        // Cancels any move in progress; the new move starts from the door's current position.
        StopAllCoroutines();
        StartCoroutine(MoveToNewPosition(_openPosition, speed, movementCurve));
    }

    public void Close(float speed, AnimationCurve movementCurve)
    {
        StopAllCoroutines();
        StartCoroutine(MoveToNewPosition(_closedPosition, speed, movementCurve));
    }

    public void Init()
    {
        transform.localPosition = _closedPosition;
    }

    private IEnumerator MoveToNewPosition(Vector3 end, float speed, AnimationCurve movementCurve)
    {
        Vector3 start = transform.localPosition;
        float distance = Vector3.Distance(start, end);
        // The step per second is speed over distance: a 4-unit move at speed 2 advances t by 0.5
        // each second and takes 2 seconds.
        float step = speed / distance;
        for (float t = 0f; t <= 1f; t += Time.deltaTime * step)
        {
            transform.localPosition = Vector3.Lerp(start, end, movementCurve.Evaluate(t));
            yield return null;
        }
        // Snaps to the exact end, because the loop exits as soon as t passes 1.
        transform.localPosition = end;
    }
}
