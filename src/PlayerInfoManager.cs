using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The local player's profile and the room's per-player match statistics, keyed by Photon
/// nickname. An entry is made on first use for any player in the room and dropped when the player
/// leaves. At the match end the local player's statistics go to cloud script MatchEndReport, which
/// grants the rewards.
/// </summary>
public class PlayerInfoManager : Utils.SelfInstantiatingSingleton<PlayerInfoManager>
{
    private Dictionary<string, PlayerInfo> _playerInfos = new Dictionary<string, PlayerInfo>();

    public event Action<PlayerInfo> PlayerInfoAdded;
    public event Action<PlayerInfo> PlayerInfoUpdated;
    public event Action<PlayerInfo> PlayerInfoRemoved;

    public PlayerInfoManager()
    {
        LocalPlayerStats = new PlayerStatsProfile();
        PhotonConnectionManager.Instance.PhotonPlayerDisconnected += OnPhotonPlayerDisconnected;
        PhotonConnectionManager.Instance.LeftRoom += OnLeftRoom;
    }

    public PlayerStatsProfile LocalPlayerStats { get; private set; }

    /// <summary>
    /// Setting merges the given statistics (such as the master client's, for a late joiner) into
    /// the entries kept here: an existing entry is updated, a new one added.
    /// </summary>
    public Dictionary<string, PlayerInfo> PlayerInfos
    {
        get { return _playerInfos; }
        set
        {
            foreach (KeyValuePair<string, PlayerInfo> pair in value)
            {
                PlayerInfo playerInfo;
                if (_playerInfos.TryGetValue(pair.Key, out playerInfo))
                {
                    playerInfo.Update(pair.Value);
                    RaiseUpdated(playerInfo);
                }
                else
                {
                    Add(pair.Key, pair.Value);
                }
            }
        }
    }

    public PlayerInfo GetPlayerInfoByPhotonPlayer(PhotonPlayer player)
    {
        PlayerInfo playerInfo;
        if (!_playerInfos.TryGetValue(player.NickName, out playerInfo))
        {
            playerInfo = new PlayerInfo(player, PhotonNetwork.inRoom ? PhotonNetwork.room.Name : string.Empty);
            playerInfo.teamId = player.TeamId();
            playerInfo.weaponId = player.WeaponId();
            playerInfo.weapon = ProfileManager.Instance.GetWeaponProfile(playerInfo.weaponId);
            Add(player.NickName, playerInfo);
        }
        return playerInfo;
    }

    /// <summary>
    /// Null when no such player is known here or in the room.
    /// </summary>
    public PlayerInfo GetPlayerInfoByName(string playerName)
    {
        PlayerInfo playerInfo;
        if (_playerInfos.TryGetValue(playerName, out playerInfo))
        {
            return playerInfo;
        }
        PhotonPlayer player = PhotonNetwork.playerList.FirstOrDefault(p => p.NickName == playerName);
        return player != null ? GetPlayerInfoByPhotonPlayer(player) : null;
    }

    public void RecordShot(string playerName, int shots)
    {
        Record(playerName, playerInfo => playerInfo.shots += shots);
    }

    public void RecordHit(string playerName)
    {
        Record(playerName, playerInfo => playerInfo.hits++);
    }

    public void RecordDamage(string playerName, int damage)
    {
        Record(playerName, playerInfo => playerInfo.damage += damage);
    }

    public void RecordScore(string playerName, int score)
    {
        Record(playerName, playerInfo => playerInfo.score += score);
    }

    public void UpdateScore(string playerName, int score)
    {
        Record(playerName, playerInfo => playerInfo.score = score);
    }

    /// <summary>
    /// The victim dies; unless it was a suicide, the killer gets the kill and its streak grows.
    /// </summary>
    public void RecordKill(string killerName, string victimName, DamageInfo info)
    {
        Record(victimName, victim =>
        {
            victim.deaths++;
            victim.killStreak = 0;
        });
        if (info.TypeOfDamage == Enums.DamageType.BySuicide || killerName == victimName)
        {
            return;
        }
        Record(killerName, killer =>
        {
            killer.kills++;
            killer.killStreak++;
            killer.highestKillStreak = Math.Max(killer.highestKillStreak, killer.killStreak);
            int killCount;
            killer.playerKillCount.TryGetValue(victimName, out killCount);
            killer.playerKillCount[victimName] = killCount + 1;
        });
    }

    /// <summary>
    /// Starts every player's statistics afresh for a new match.
    /// </summary>
    public void ClearKillHistory()
    {
        foreach (PlayerInfo playerInfo in _playerInfos.Values.ToList())
        {
            playerInfo.score = 0;
            playerInfo.damage = 0;
            playerInfo.shots = 0;
            playerInfo.hits = 0;
            playerInfo.kills = 0;
            playerInfo.deaths = 0;
            playerInfo.killStreak = 0;
            playerInfo.highestKillStreak = 0;
            playerInfo.playerKillCount.Clear();
            RaiseUpdated(playerInfo);
        }
    }

    /// <summary>
    /// Reports the local player's match; the rewards come back through
    /// CloudCodeManager.RunCloudScriptSucceeded.
    /// </summary>
    public void RecordMatchEnd(int winningTeam, int localTeam, float playTime)
    {
        PlayerInfo playerInfo = GetPlayerInfoByPhotonPlayer(PhotonNetwork.player);
        playerInfo.winningTeam = winningTeam;
        playerInfo.timeInMatch = playTime;

        Cloud.MatchEndReportRequest report = new Cloud.MatchEndReportRequest
        {
            winningTeam = winningTeam,
            localTeam = localTeam,
            playTime = playTime,
            score = playerInfo.score,
            kills = playerInfo.kills,
            deaths = playerInfo.deaths,
            damage = playerInfo.damage,
            shots = playerInfo.shots,
            hits = playerInfo.hits,
            highestKillStreak = playerInfo.highestKillStreak
        };
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.MatchEndReport, report);
    }

    public int Score(string playerName)
    {
        PlayerInfo playerInfo = GetPlayerInfoByName(playerName);
        return playerInfo != null ? playerInfo.score : 0;
    }

    public int Kills(string playerName)
    {
        PlayerInfo playerInfo = GetPlayerInfoByName(playerName);
        return playerInfo != null ? playerInfo.kills : 0;
    }

    public int Deaths(string playerName)
    {
        PlayerInfo playerInfo = GetPlayerInfoByName(playerName);
        return playerInfo != null ? playerInfo.deaths : 0;
    }

    public int Damage(string playerName)
    {
        PlayerInfo playerInfo = GetPlayerInfoByName(playerName);
        return playerInfo != null ? playerInfo.damage : 0;
    }

    /// <summary>
    /// Hits per shot, 0 before the first shot.
    /// </summary>
    public float ShotAccuracy(string playerName)
    {
        PlayerInfo playerInfo = GetPlayerInfoByName(playerName);
        return playerInfo != null && playerInfo.shots > 0 ? (float)playerInfo.hits / playerInfo.shots : 0f;
    }

    /// <summary>
    /// True when the player scored and no one in the room on that team scored more.
    /// </summary>
    public bool IsTeamMVP(string playerName, int teamId)
    {
        int score = Score(playerName);
        return score > 0 && PhotonNetwork.playerList.Where(p => p.TeamId() == teamId).All(p => Score(p.NickName) <= score);
    }

    private void Record(string playerName, Action<PlayerInfo> change)
    {
        PlayerInfo playerInfo = GetPlayerInfoByName(playerName);
        if (playerInfo == null)
        {
            return;
        }
        change(playerInfo);
        RaiseUpdated(playerInfo);
    }

    private void Add(string playerName, PlayerInfo playerInfo)
    {
        _playerInfos[playerName] = playerInfo;
        if (PlayerInfoAdded != null)
        {
            PlayerInfoAdded(playerInfo);
        }
    }

    private void Remove(string playerName)
    {
        PlayerInfo playerInfo;
        if (_playerInfos.TryGetValue(playerName, out playerInfo))
        {
            _playerInfos.Remove(playerName);
            if (PlayerInfoRemoved != null)
            {
                PlayerInfoRemoved(playerInfo);
            }
        }
    }

    private void RaiseUpdated(PlayerInfo playerInfo)
    {
        if (PlayerInfoUpdated != null)
        {
            PlayerInfoUpdated(playerInfo);
        }
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Remove(player.NickName);
    }

    /// <summary>
    /// The statistics belong to the room's match, so they go when the room is left.
    /// </summary>
    private void OnLeftRoom()
    {
        foreach (string playerName in _playerInfos.Keys.ToList())
        {
            Remove(playerName);
        }
    }
}
