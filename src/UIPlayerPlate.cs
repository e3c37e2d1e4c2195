/*
 * Exposes a player plate's reload timer and sets its avatar image; Icon is write-only and assigns
 * the sprite to the avatar Image.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Chimera.Photon;

using Hats;
using CustomCharacters;
using Snails.GameData.Player;

public class UIPlayerPlate : MonoBehaviour
{
    [SerializeField] private UIReloadTimer _reloadTimer;
    [SerializeField] private Image _avatarIcon;

    public UIReloadTimer ReloadTimer
    {
        get { return _reloadTimer; }
    }

    public Sprite Icon
    {
        set { _avatarIcon.sprite = value; }
    }
}
