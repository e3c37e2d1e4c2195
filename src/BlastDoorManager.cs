/*
 * Opens both blast doors when any collider on the trigger layers lies inside a sphere around this
 * object, and closes them once none remain. The check runs every frame. _isOpen records the last
 * command, so the doors move and a sound plays only when presence changes, not every frame.
 */
using UnityEngine;

public class BlastDoorManager : MonoBehaviour
{

    [SerializeField]
    private BlastDoorController _leftDoor;

    [SerializeField]
    private BlastDoorController _rightDoor;

    [SerializeField]
    private float _doorSpeed = 1.0f;

    [SerializeField]
    private AnimationCurve _movementCurve;

    [SerializeField]
    private float _presenceCheckRadius = 17.8f;

    [SerializeField]
    private AudioSource _audio;
    [SerializeField]
    private AudioClip _openingSound;
    [SerializeField]
    private AudioClip _closingSound;

    [SerializeField]
    private LayerMask _triggerableLayer;

    private bool _isOpen = false;

    private void Start()
    {
        _leftDoor.Init();
        _rightDoor.Init();
    }

    private void Update()
    {
        OpenDoorForPresence();
    }

    private void OpenDoorForPresence()
    {
        bool isPresence = CheckForPresence();
        // Each door restarts from its current position, so doors that are partway closed turn
        // around smoothly.
        if (!_isOpen && isPresence)
        {
            _isOpen = true;
            _leftDoor.Open(_doorSpeed, _movementCurve);
            _rightDoor.Open(_doorSpeed, _movementCurve);
            PlayClip(_openingSound);
        }
        else if (_isOpen && !isPresence)
        {
            _isOpen = false;
            _leftDoor.Close(_doorSpeed, _movementCurve);
            _rightDoor.Close(_doorSpeed, _movementCurve);
            PlayClip(_closingSound);
        }
    }

    private bool CheckForPresence()
    {
        return Physics.OverlapSphere(transform.position, _presenceCheckRadius, _triggerableLayer).Length > 0;
    }

    private void PlayClip(AudioClip clip)
    {
        // Stopping first cuts off a sound that is still playing when the doors reverse.
        _audio.Stop();
        _audio.clip = clip;
        _audio.Play();
    }
}
