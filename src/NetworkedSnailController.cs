using System.Linq;
using UnityEngine;

/// <summary>
/// A representation of a player Snail in the multiplayer network.
/// It contains the ability to move local player snail controllers,
/// whilst also lerping corresponding global position variables of external player 
/// snail controllers.
/// </summary>
[RequireComponent(typeof(SnailController))]
public class NetworkedSnailController : Photon.PunBehaviour
     , IPunObservable
{
    [SerializeField] private SnailController _snail;
    private PhotonPlayer _lockedOnBy;
    private Vector3 _correctPosition = Vector3.zero;
    private Quaternion _correctRotation = Quaternion.identity;
    private bool _isInitialized;


    /// <summary>
    /// Component Getter
    /// </summary>
    private void Awake()
    {
        // The serialized reference is overwritten here. The current transform is captured so a
        // remote snail does not drift toward the origin before its first update arrives.
        _snail = GetComponent<SnailController>();
        _correctPosition = transform.position;
        _correctRotation = transform.rotation;
    }

    /// <summary>
    /// Adds this player to the player ID management system. 
    /// Only should be called after an instantiation to fully network this player
    /// </summary>
    public void Init()
    {
        // add to the player manager only if in a networked room, otherwise the list will just add itself
        if (PhotonNetwork.inRoom)
        {
            // Outside a room the snail is not registered, but it is still marked initialized.
            IdManager.AddPlayer(photonView, _snail);
        }
        _isInitialized = true;
    }

    /// <summary>
    /// Lerps movement and rotation for non-local player's snails
    /// </summary>
    private void Update()
    {
        // Before Init, and for the local snail, nothing is interpolated. The local snail moves
        // under its own controller.
        if (_isInitialized && !_snail.IsLocal)
        {
            LerpToCorrectValue();
        }
    }

    private void OnDestroy()
    {
        IdManager.RemovePlayer(_snail.PhotonOwnerId);
    }

    /// <summary>
    /// Photon Serialisation method, determines whether to send or receive information
    /// representing this player's snail. If sending, send the transform position and rotation.
    /// If receiving, save the inbound transform information. This method is only triggered on
    /// this instantiated Prefab, as it is a Component.
    /// </summary>
    /// <param name="stream"> Serialised stream of transformation information </param>
    /// <param name="info"> Seriailsed transform data </param>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // Our player
            stream.SendNext(transform.position);
            // The write order, position then rotation, must match the read order below.
            stream.SendNext(transform.rotation);
        }
        else
        {
            // Someone else's player
            _correctPosition = (Vector3)stream.ReceiveNext();
            _correctRotation = (Quaternion)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Interpolates the local instance's transformation to match the corresponding
    /// received in-game network player snail's last transform.
    /// This correction contains two IF statements - it will move the local player's position
    /// instantaneously if they are far away from their last correct position. Additionally,
    /// the rotation is always lerped as any gradual adjustments to the player's rotation
    /// between frames is much less noticable when compared to rubber-band snapping 
    /// of a player's location. 
    /// </summary>
    private void LerpToCorrectValue()
    {
        // Beyond 10 units the snail snaps instead of sliding. Otherwise at 60 fps the factor is
        // about 8/60 ≈ 0.13, closing roughly 13% of the gap each frame.
        if (Vector3.Distance(transform.position, _correctPosition) > 10.0f)
        {
            transform.position = _correctPosition;
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, _correctPosition, Time.deltaTime * 8);
        }

        // At 60 fps the factor is 5/60 ≈ 0.08, so about 8% of the angle is closed per frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, _correctRotation, Time.deltaTime * 5);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // The lock is cleared only if the departing player held it on this snail. The indicator is
        // then recomputed across all snails.
        if(Utils.MonoBehaviourSingleton<GameModeUIManager>.IsInstantiated && otherPlayer == _lockedOnBy)
        {
            _lockedOnBy = null;
            Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.LockIndicator.LockedOnUpdated(IsLockedOnByAnyone());
        }
    }

    /// <summary>
    /// Each opponent's lock is held on that opponent's snail, so the indicator stays while any of
    /// them still holds one.
    /// </summary>
    private static bool IsLockedOnByAnyone()
    {
        return FindObjectsOfType<NetworkedSnailController>().Any(snail => snail._lockedOnBy != null);
    }

    public void SendLockedOnRPC(PhotonPlayer player, bool isLockedOn)
    {
        //don't display crosshair on the owner snail + prevent a self-invoking RPC bug
        if (PhotonNetwork.player == player)
        {
            return;
        }
        // The RPC goes only to the targeted player and carries the sender as the locker.
        photonView.RPC("LockedOnUpdatedRPC", player, PhotonNetwork.player, isLockedOn);
    }

    [PunRPC]
    private void LockedOnUpdatedRPC(PhotonPlayer lockedOnBy, bool isLockedOn)
    {
        // Each snail stores only one locker. A newer lock replaces the earlier one, and any unlock
        // clears it, whichever player sent it.
        if(isLockedOn)
        {
            _lockedOnBy = lockedOnBy;
        }
        else
        {
            _lockedOnBy = null;
        }

        if(Utils.MonoBehaviourSingleton<GameModeUIManager>.IsInstantiated)
        {
            Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.LockIndicator.LockedOnUpdated(IsLockedOnByAnyone());
        }
    }
}
