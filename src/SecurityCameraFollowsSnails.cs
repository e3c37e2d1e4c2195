/*
 * Security camera steered by the master client, or by any client outside a room. It turns toward a
 * randomly chosen snail, or sweeps between two angles when none is chosen. Other clients ease
 * toward the rotation the steering client streams through OnPhotonSerializeView. Target choice
 * runs in a coroutine started on enable for a master in a room and restarted on whichever client
 * becomes master.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Class <c>SecurityCameraFollowSnails</c>
/// <para> 
/// Description as per Original Class:
/// </para>
/// <para>
/// Video recording camera tracks a snail,
/// then if not tracking a snail, sweeps back and 
/// forth at a fixed speed.
/// </para>
/// </summary>
public class SecurityCameraFollowsSnails : Photon.PunBehaviour, IPunObservable {

    #region private fields
    private Transform _toTrack;
    private Quaternion _correctRotation;
    #endregion
    #region serialized
    [SerializeField] private Vector2 _minAngle = Vector3.zero;
    [SerializeField] private Vector2 _maxAngle = Vector3.zero;
    [SerializeField] private float   _rotateSpeed = 0.5f;
    [SerializeField] private float   _minTrackTime = 5.0f;
    [SerializeField] private float   _maxTrackTime = 25.0f;
    [SerializeField] private Vector3 _leftAngle = Vector3.zero;
    [SerializeField] private Vector3 _rightAngle = Vector3.zero;
    #endregion

    private bool _sweepRight = true;

    private void OnEnable() {
        // Outside a room the coroutine is not started, so _toTrack stays unset and the camera
        // sweeps.
        if(!PhotonNetwork.player.IsMasterClient || !PhotonNetwork.inRoom) {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(SwitchTargetsRandomly());
    }

    private void FixedUpdate() {
        if(PhotonNetwork.player.IsMasterClient || !PhotonNetwork.inRoom) {
            if(_toTrack != null) {
                TrackSnail();
            } else {
                Sweep();
            }
        } else {
            // Non-master clients slerp part of the way toward the last received rotation each
            // physics step; Time.deltaTime here returns the fixed timestep.
            transform.rotation = Quaternion.Slerp(transform.rotation, _correctRotation, Time.deltaTime * 5);
        }
    }

    private void TrackSnail() {
        Quaternion toRotation = Quaternion.LookRotation(_toTrack.position - transform.position, transform.up);
        // Turns at most _rotateSpeed degrees per physics step, then clamps local pitch and yaw
        // with ClampAngle and zeroes roll.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, toRotation, _rotateSpeed);
        Vector3 ourEuler = transform.localEulerAngles;
        ourEuler.x = ourEuler.x.ClampAngle(_minAngle.x, _maxAngle.x);
        ourEuler.y = ourEuler.y.ClampAngle(_minAngle.y, _maxAngle.y);
        ourEuler.z = 0;
        transform.localEulerAngles = ourEuler;
    }

    /// <summary> Sweeps the Security Camera back and forth. </summary>
    private void Sweep() {
        Vector3 targetEuler = _sweepRight ? _rightAngle : _leftAngle;
        Quaternion target = Quaternion.Euler(targetEuler);
        // The sweep direction flips once the camera is within 10 degrees of the current target,
        // before that step's rotation.
        if(Quaternion.Angle(target, transform.localRotation) < 10.0f) {
            _sweepRight = !_sweepRight;
        }
        
        transform.localRotation = Quaternion.RotateTowards(transform.localRotation, target, _rotateSpeed);
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        StopAllCoroutines();
        if(newMasterClient == PhotonNetwork.player) {
            StartCoroutine(SwitchTargetsRandomly());
        }
    }

    private IEnumerator SwitchTargetsRandomly() {
        while(true) {
            SnailController[] snails = FindObjectsOfType<SnailController>();
            // The index range is twice the snail count, so any index past the end means no target
            // and a sweep. With 3 snails, picks 3, 4 and 5 out of 0 to 5 clear _toTrack.
            int snailIndex = Random.Range(0, snails.Length * 2);
            if(snails.Length == 0 || snailIndex >= snails.Length) {
                _toTrack = null;
            } else {
                _toTrack = snails[snailIndex].transform;
            }
            // Each choice is held for a random time between _minTrackTime and _maxTrackTime
            // seconds.
            yield return new WaitForSeconds(Random.Range(_minTrackTime, _maxTrackTime));
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if(stream.isWriting) {
            stream.SendNext(transform.rotation);
        } else {
            _correctRotation = (Quaternion)stream.ReceiveNext();
        }
    }
}
