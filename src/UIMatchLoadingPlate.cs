/*
 * Loading-screen plate for one player. Populate writes the name, shows the weapon icon in black
 * and subscribes to GameManager's PlayerConnectedToMatch. The icon turns white when that player,
 * matched by Photon ID, connects, and OnDestroy removes the subscription.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Chimera.Photon;

using Snails;

public class UIMatchLoadingPlate : MonoBehaviour
{
    [SerializeField] private Image _weaponIcon;
    [SerializeField] private TextMeshProUGUI _nameText;

    private int _playerId;

    public void Populate(PhotonPlayer player)
    {
        _nameText.text = player.NickName;
        _weaponIcon.sprite = player.WeaponLoadingIcon();
        // Black marks a player not yet connected; the connect event or the room flag below
        // switches it to white.
        _weaponIcon.color = Color.black;
        _weaponIcon.enabled = true;
        _playerId = player.ID;

        GameManager.Instance.PlayerConnectedToMatch += PlayerConnectedToMatch;

        Room room = PhotonNetwork.room;

        if (room.CustomProperties.ContainsKey("LoadingCompleted"))
        {
            bool bothReady = (bool)room.CustomProperties["LoadingCompleted"];

            // When the room's LoadingCompleted flag is already true, other players show as ready
            // at once, while the local player's icon waits for its own connect event.
            if (bothReady && !player.IsLocal)
            {
                _weaponIcon.color = Color.white;
            }
        }

        gameObject.SetActive(true);
    }

    private void PlayerConnectedToMatch(PhotonPlayer player)
    {
        if (player.ID == _playerId)
        {
            _weaponIcon.color = Color.white;
        }
    }

    private void OnDestroy()
    {
        if (Utils.MonoBehaviourSingleton<GameManager>.IsInstantiated)
        {
            Utils.MonoBehaviourSingleton<GameManager>.Instance.PlayerConnectedToMatch -= PlayerConnectedToMatch;
        }
    }
}
