/*
 * Plays the camera move around a snail's death. The camera is detached from its parent and backs
 * off above the snail. It then rises straight up to look down while clouds fade in. Later it
 * descends onto a camera mode's desired pose while the clouds fade out. Init must supply the snail
 * before ZoomOut, because the zoom-out reads the snail's position and up vector. ZoomOut activates
 * the object and ZoomIn deactivates it at the end. Each routine calls its callback only while the
 * snail reference is still set.
 */
using Snails;
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DeathCamera : MonoBehaviour
{
    [SerializeField] private float _zoomHeight = 30f;
    [SerializeField] private float _backoffHeight = 5f;
    [SerializeField] private float _zoomOutDuration = 0.5f;
    [SerializeField] private float _backoffDuration = 2f;
    [SerializeField] private float _zoomInDuration = 2.5f;
    [SerializeField] private float _backInDuration = 0.5f;

    [SerializeField] private DeathCameraClouds _clouds;
    [SerializeField] private AnimationCurve _backoffCurve;
    [SerializeField] private AnimationCurve _zoomOutCurve;
    [SerializeField] private AnimationCurve _zoomInCurve;
    [SerializeField] private AnimationCurve _smoothInCurve;
    [SerializeField] private AnimationCurve _cloudCurve;

    private Transform _snail;

    private void Awake()
    {
        // Unparenting means the camera's world pose no longer follows the object it was placed
        // under.
        transform.SetParent(null);
    }

    public void Init(SnailController snail)
    {
        _snail = snail.transform;
    }

    public void ZoomOut(Vector3 initialPosition, Quaternion initialRotation, Action onComplete)
    {
        gameObject.SetActive(true);
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        StartCoroutine(ZoomOutRoutine(onComplete));
    }

    public void ZoomIn(CameraModeController cameraMode, Action onComplete)
    {
        StartCoroutine(ZoomInRoutine(cameraMode, onComplete));
    }

    private IEnumerator ZoomOutRoutine(Action onComplete)
    {
        var start = transform.position;
        // The backoff point rises along the snail's own up by _backoffHeight (5 by default), so on
        // a slope it lifts off the surface rather than straight up in world space.
        var backoff = _snail.position + _snail.up * _backoffHeight;
        // The top point is measured straight up in world space from the camera's starting
        // position, not from the snail.
        var end = start + new Vector3(0, _zoomHeight, 0);
        // The look target is captured once, so later movement of the snail does not change it.
        var lookPosition = _snail.position;

        // The debug markers stay visible for the whole zoom-out.
        DebugExtension.DebugPoint(start, Color.green, 1f, _zoomOutDuration + _backoffDuration, true);
        DebugExtension.DebugPoint(end, Color.red, 1f, _zoomOutDuration + _backoffDuration, true);
        DebugExtension.DebugPoint(backoff, Color.yellow, 1f, _zoomOutDuration + _backoffDuration, true);

        var startRot = transform.rotation;
        // t advances by deltaTime divided by the duration, so the default 2 s backoff reaches 1
        // after about 2 s. This first phase ends on the last evaluated frame without a final snap.
        var step = 1f / _backoffDuration;
        for (float t = 0; t <= 1.0f; t += Time.deltaTime * step)
        {
            var smoothStep = _backoffCurve.Evaluate(t);
            transform.position = Vector3.Lerp(start, backoff, smoothStep);

            // The look rotation is recomputed from the current position each frame so the camera
            // keeps facing the captured snail point while it moves.
            var rot = Quaternion.LookRotation(lookPosition - transform.position, Vector3.up);
            transform.rotation = Quaternion.Slerp(startRot, rot, smoothStep);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // The cloud fade starts 0.25 s after this call and lasts 0.25 s, so it overlaps the start
        // of the rise.
        _clouds.FadeIn(0.25f, 0.25f);

        start = transform.position;
        startRot = transform.rotation;

        // The camera looks straight down, and its current forward becomes the screen's up, so the
        // top of the view points where the camera was facing.
        var endRot = Quaternion.LookRotation(-Vector3.up, transform.forward);

        step = 1f / _zoomOutDuration;
        for (float t = 0; t <= 1.0f; t += Time.deltaTime * step)
        {
            var smoothStep = _zoomOutCurve.Evaluate(t);
            transform.position = Vector3.Lerp(start, end, smoothStep);

            transform.rotation = Quaternion.Slerp(startRot, endRot, smoothStep);
            yield return null;
        }

        // Snaps to the exact end pose, because the loop can stop with t just under 1.
        transform.position = end;
        transform.rotation = endRot;

        if (_snail != null)
        {
            onComplete();
        }
    }

    private IEnumerator ZoomInRoutine(CameraModeController cameraMode, Action onComplete)
    {
        _clouds.FadeOut(0.25f, 0.25f);
        var start = cameraMode.DesiredPosition();
        // The descent starts above the mode's desired position at the camera's current height, so
        // it is mostly a vertical drop.
        start.y = transform.position.y;

        var desiredRotation = cameraMode.DesiredRoation();
        // The camera is set instantly to look down with the mode's forward as screen-up, so
        // heading is already aligned before the descent.
        transform.rotation = Quaternion.LookRotation(-Vector3.up, desiredRotation * Vector3.forward);

        var startRot = transform.rotation;
        // With the defaults, 2.5 + 0.5 gives a 3 s descent.
        var totalDuration = _zoomInDuration + _backInDuration;

        var step = 1f / totalDuration;
        for (float t = 0; t <= 1.0f; t += Time.deltaTime * step)
        {
            var smoothStep = _zoomInCurve.Evaluate(t);
            // The target is read again each frame so a moving mode pose is followed.
            transform.position = Vector3.Lerp(start, cameraMode.DesiredPosition(), smoothStep);
            // Rotation passes the position curve's value through a second curve, so it can lead or
            // lag the position.
            transform.rotation = Quaternion.Slerp(startRot, cameraMode.DesiredRoation(), _smoothInCurve.Evaluate(smoothStep));

            yield return null;
        }

        // There is no final snap here; the object is simply hidden once the loop ends.
        gameObject.SetActive(false);

        if (_snail != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Draws a rotation's forward, up and right axes at a point as blue, green and red debug
    /// arrows.
    /// </summary>
    private void DrawRotation(Vector3 position, Quaternion rotation)
    {
        DebugExtension.DebugArrow(position, rotation * Vector3.forward, Color.blue, 0, true);
        DebugExtension.DebugArrow(position, rotation * Vector3.up, Color.green, 0, true);
        DebugExtension.DebugArrow(position, rotation * Vector3.right, Color.red, 0, true);
    }
}
