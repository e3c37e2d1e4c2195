/*
 * Shows one player's row on the match end screen: name, score, team MVP marker, a highlight when
 * the row is the local player's, emotes and a marker that the player left.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Utils;

public class UIMatchEndPlayerPlate : MonoBehaviour
{
    [SerializeField] private Image           _selfIcon;
    [SerializeField] private Image           _nameBG;
    [SerializeField] private TextMeshProUGUI _displayName;
    [SerializeField] private TextMeshProUGUI _score;
    [SerializeField] private Color           _selfBGColor;
    [SerializeField] private EmoteDisplay    _emoteDisplay;
    [SerializeField] private Image           _playerLeftIcon;
    [SerializeField] private GameObject      _mvpIcon;

    private void Awake()
    {
        _playerLeftIcon.gameObject.SetActive(false);
    }

    public void Populate(PhotonPlayer player)
    {
        // Hidden again on each populate so a left marker from an earlier use does not carry over.
        _playerLeftIcon.gameObject.SetActive(false);

        _displayName.text = player.NickName;
        // Score is found by nickname and printed with group separators and no decimals.
        _score.text       = PlayerInfoManager.Instance.Score(player.NickName).ToString("n0");

        // MVP is checked within the player's own team.
        _mvpIcon.SetActive(PlayerInfoManager.Instance.IsTeamMVP(player.NickName, player.TeamId()));

        // Plate is of current player
        if (player.ID == PhotonNetwork.player.ID)
        {
            _selfIcon.enabled = true;
            _nameBG.color = _selfBGColor;
        }
        else
        {
            _selfIcon.enabled = false;
        }
    }

    public void DisplayEmote(EmoticonData emoteData)
    {
        _emoteDisplay.DisplayEmote(emoteData);
    }

    public void ShowPlayerLeft()
    {
        _playerLeftIcon.gameObject.SetActive(true);
    }
}
