using UnityEngine;
using TMPro;
using SkyVuEngine.Utils;

public class UIDisplayTeamScore : MonoBehaviour
{
    [SerializeField]
    private Enums.TeamColors _teamColor = Enums.TeamColors.Orange;
    [SerializeField]
    private TextMeshProUGUI _scoreText = null;

    // Use this for initialization
    void Awake()
    {
        Team.ScoreUpdated += TeamScoreUpdated;

        // The serialized colour is relative to the local player's side: Orange is its own team
        // and Red the other. For a player whose team id is Red, Orange maps to Red and Red maps
        // to Blue; otherwise Orange maps to Blue.
        Enums.TeamColors teamColor = (Enums.TeamColors)PhotonNetwork.player.TeamId();
        if (teamColor == Enums.TeamColors.Red)
        {
            if (_teamColor == Enums.TeamColors.Orange)
            {
                _teamColor = Enums.TeamColors.Red;
            }
            else if (_teamColor == Enums.TeamColors.Red)
            {
                _teamColor = Enums.TeamColors.Blue;
            }
        }
        else if (_teamColor == Enums.TeamColors.Orange)
        {
            _teamColor = Enums.TeamColors.Blue;
        }
    }

    private void TeamScoreUpdated(Enums.TeamColors teamColor, int updatedScore)
    {
        if (teamColor == _teamColor)
        {
            // "n0" adds group separators and no decimals, e.g. 12345 shows as "12,345".
            _scoreText.text = updatedScore.ToString("n0");
        }
    }

    private void OnDestroy()
    {
        Team.ScoreUpdated -= TeamScoreUpdated;
    }
}
