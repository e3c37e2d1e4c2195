/*
 * Abstract trigger volume that counts colliders on chosen layers and forwards enter, stay and exit
 * to subclass callbacks. The count only gates exits: with _requireNoPresenseForExit set,
 * PresenceExited fires only once no counted collider remains.
 */
using UnityEngine;

/// <summary>
/// A base object for a trigger touch volume.
/// </summary>
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public abstract class PresenceTrigger : MonoBehaviour {

    [SerializeField] private LayerMask _triggerableLayer                = 0;
    [SerializeField] private Collider _collider                         = null;
    [SerializeField] private Rigidbody _rigidBody                       = null;
    [SerializeField] private bool _requireNoPresenseForExit             = false;

    private int _presences = 0;

    /// <summary>
    /// In the editor, makes the collider a trigger and the rigidbody a frozen kinematic body
    /// without gravity, so the volume gets trigger messages without moving.
    /// </summary>
    private void Reset() {
        _collider                   = GetComponent<Collider>();
        _rigidBody                  = GetComponent<Rigidbody>();

        _collider.isTrigger         = true;

        _rigidBody.useGravity       = false;
        _rigidBody.isKinematic      = true;
        _rigidBody.constraints      = RigidbodyConstraints.FreezeAll;
    }

    protected void OnTriggerEnter(Collider other)
    {
        if(_triggerableLayer.ContainsLayer(other.gameObject.layer))
        {
            ++_presences;
            PresenceEntered(other);
        }
    }

    protected void OnTriggerStay(Collider other)
    {
        if (_triggerableLayer.ContainsLayer(other.gameObject.layer))
        {
            PresenceStillHere(other);
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (_triggerableLayer.ContainsLayer(other.gameObject.layer))
        {
            --_presences;
            // With the flag set, two colliders entering give a count of 2. The first exit drops it
            // to 1 with no callback; the second drops it to 0 and PresenceExited fires with that
            // collider.
            if(!_requireNoPresenseForExit || _presences <= 0) {
                PresenceExited(other);
            }
        }
    }

    protected abstract void PresenceEntered(Collider other);
    protected abstract void PresenceStillHere(Collider other);
    protected abstract void PresenceExited(Collider other);
}
