using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Class <c>SecurityCameraFollowLocalSnail</c>
/// Used for limited single player; ignores all multiplayer functionality.
/// <para>
/// Description as per Original Class:
/// </para>
/// <para>
/// Video recording camera tracks a snail,
/// then if not tracking a snail, sweeps back and 
/// forth at a fixed speed.
/// </para>
/// </summary>
public class SecurityCameraFollowsLocalSnail : MonoBehaviour {
    #region private fields
    private Transform _toTrack;
    private Quaternion _correctRotation;
    #endregion
    #region serialized
    [SerializeField] private Vector2 _minAngle = Vector3.zero;
    [SerializeField] private Vector2 _maxAngle = Vector3.zero;
    [SerializeField] private float   _rotateSpeed = 0.5f;
    [SerializeField] private Vector3 _leftAngle = Vector3.zero;
    [SerializeField] private Vector3 _rightAngle = Vector3.zero;
    #endregion


    private bool _sweepRight = true;

    /// <summary>
    /// Waits two seconds so the local player has time to be registered before it is looked up; if
    /// none is found, the camera keeps sweeping.
    /// </summary>
    private IEnumerator Start() {
        yield return new WaitForSeconds(2);
        IPlayer player = IdManager.GetPlayer(PhotonNetwork.player);
        if(player != null) {
            _toTrack = player.transform;
        }
    }

    private void FixedUpdate() {
        if(_toTrack != null) {
            TrackSnail();
        } else {
            Sweep();
        }
    }

    private void TrackSnail() {
        // Looks from the camera toward the snail; afterwards the local angles are clamped and roll
        // is removed.
        Quaternion toRotation = Quaternion.LookRotation(_toTrack.position - transform.position, transform.up);

        transform.rotation = Quaternion.RotateTowards(transform.rotation, toRotation, _rotateSpeed);
        Vector3 ourEuler = transform.localEulerAngles;
        // Clamping local angles keeps the camera within its allowed pitch and yaw even when the
        // snail is out of range.
        ourEuler.x = ourEuler.x.ClampAngle(_minAngle.x, _maxAngle.x);
        ourEuler.y = ourEuler.y.ClampAngle(_minAngle.y, _maxAngle.y);
        ourEuler.z = 0;
        transform.localEulerAngles = ourEuler;
    }

    /// <summary> Sweeps the Security Camera back and forth. </summary>
    private void Sweep() {
        Vector3 targetEuler = _sweepRight ? _rightAngle : _leftAngle;
        Quaternion target = Quaternion.Euler(targetEuler);
        // The direction flips once the camera is within 10 degrees of its target, so it never
        // stalls exactly at an end.
        if(Quaternion.Angle(target, transform.localRotation) < 10.0f) {
            _sweepRight = !_sweepRight;
        }

        // RotateTowards moves at most the rotate speed in degrees per physics step.
        transform.localRotation = Quaternion.RotateTowards(transform.localRotation, target, _rotateSpeed);
    }
}
