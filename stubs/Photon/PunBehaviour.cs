// Stand-in for Photon PUN's Photon.MonoBehaviour (photonView) and Photon.PunBehaviour (the callbacks as virtual methods).
using ExitGames.Client.Photon;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView _pvCache;

        public PhotonView photonView
        {
            get
            {
                if (_pvCache == null)
                {
                    _pvCache = GetComponent<PhotonView>();
                }
                return _pvCache;
            }
        }
    }

    /// <summary>
    /// PUN's PunBehaviour also has callbacks such as OnCustomAuthenticationFailed,
    /// OnOwnershipRequest, OnUpdatedFriendList and OnWebRpcResponse, which this stub lacks, so
    /// overrides of them build only against PUN.
    /// </summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton()
        {
        }

        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
        }

        public virtual void OnConnectionFail(DisconnectCause cause)
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnReceivedRoomListUpdate()
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
        }

        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
        }

        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
        }

        public virtual void OnPhotonInstantiate(PhotonMessageInfo info)
        {
        }
    }
}
