/*
 * Shows one leaderboard row from a PlayerInfo: name, weapon icon and emotes, with the score read
 * from the stored info.
 */
using Cloud;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILeaderboardController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _playerName;
    [SerializeField] private Image           _weaponIcon;
    [SerializeField] private EmoteDisplay    _emoteDisplay;

    private PlayerInfo _info;

    public int Score
    {
        // Reads the info given to Init, so Init must run first.
        get { return _info.score; }
    }

    public void Init(PlayerInfo info)
    {
        _info                = info;
        _playerName.text     = info.playerName;
        // The icon is loaded by the weapon's LoadingIconName.
        _weaponIcon.sprite = SkyVuResources.Instance.Load<Sprite>(info.weapon.LoadingIconName);
    }

    public void DisplayEmote(EmoticonData emoteData)
    {
        _emoteDisplay.DisplayEmote(emoteData);
    }
}
