/*
 * Fills the end-of-match stats panel with the local player's kills, damage, deaths and accuracy,
 * each read from PlayerInfoManager by nick name.
 */
using Chimera.Photon;

using TMPro;

using UnityEngine;

public class UIMatchEndStatsDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _kills;
    [SerializeField] private TextMeshProUGUI _damage;
    [SerializeField] private TextMeshProUGUI _deaths;
    [SerializeField] private TextMeshProUGUI _accuracy;

    public void UpdateStats()
    {
        var player = PhotonNetwork.player;

        _kills.text = PlayerInfoManager.Instance.Kills(player.NickName).ToString();
        _damage.text = PlayerInfoManager.Instance.Damage(player.NickName).ToString();
        _deaths.text = PlayerInfoManager.Instance.Deaths(player.NickName).ToString();
        // "p1" shows the value as a percentage with one decimal, e.g. 0.456 becomes about "45.6
        // %", depending on culture.
        _accuracy.text = PlayerInfoManager.Instance.ShotAccuracy(player.NickName).ToString("p1");
    }
}
