/*
 * Tracks one player's match statistics and moves them between clients as JSON. JsonUtility cannot
 * serialize a Dictionary, so at runtime the per-victim kill counts live in playerKillCount. They
 * travel as the paired lists playersKilled and playersKilledNum, which ToJson fills and FromJson
 * turns back into the dictionary. PlayerInfoDataPacket bundles the team scores with every player's
 * info, and for the same reason it flattens the name-to-info dictionary into a list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Photon;

[Serializable]
public class PlayerInfo
{
    public PlayerInfo(PhotonPlayer player, string matchId)
    {
        playerName = player.NickName;
        this.matchId = matchId;
    }

    public static PlayerInfo FromJson(string json)
    {
        PlayerInfo pInfo = JsonUtility.FromJson<PlayerInfo>(json);
        // The lists are paired by index, so playersKilled ["A","B"] with playersKilledNum [2,1]
        // becomes {A:2, B:1}. A repeated name makes Add throw.
        pInfo.playerKillCount = new Dictionary<string, int>();
        int count = pInfo.playersKilled.Count;
        for (int i = 0; i < count; i++)
        {
            pInfo.playerKillCount.Add(pInfo.playersKilled[i], pInfo.playersKilledNum[i]);
        }
        
        return pInfo;
    }

    public string playerName;
    public string matchId;
    public float timeInMatch;
    public string weaponId;
    /// <summary>
    /// This is a property, so JsonUtility skips it, and Update looks it up again from weaponId
    /// after every merge.
    /// </summary>
    public WeaponProfile weapon { get; set; }
    public int score;
    public int damage;
    public int shots;
    public int hits;
    public int kills;
    public int deaths;
    public PlayerStatsProfile profile;
    public int killStreakCount;
    public int doubleKills;
    public int highestKillStreak;
    public float lastKillTime;

    //Rolling off streak display
    public int killStreak;
    public List<int> killStreaks = new List<int>();

    //Players killed
    public List<string> playersKilled;
    public List<int> playersKilledNum;
    public Dictionary<string, int> playerKillCount = new Dictionary<string, int>();
    public int flagCaptures;
    public int numKillStreaks;
    public int teamId;
    public int winningTeam;
    public int numPlayers;
    public bool isMVP;

    public string ToJson()
    {
        // The lists are new on each call, so entries from an earlier serialization never linger.
        playersKilled = new List<string>();
        playersKilledNum = new List<int>();

        foreach (var pair in playerKillCount)
        {
            playersKilled.Add(pair.Key);
            playersKilledNum.Add(pair.Value);
        }

        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Merges an incoming update: score, damage and shots accumulate, while hits, kills, deaths,
    /// streaks, captures and kill counts are replaced by the newer values.
    /// </summary>
    public void Update(PlayerInfo newInfo)
    {
        weaponId = newInfo.weaponId;
        weapon = Utils.SelfInstantiatingSingleton<ProfileManager>.Instance.GetWeaponProfile(weaponId);
        matchId = newInfo.matchId;
        timeInMatch = newInfo.timeInMatch;
        // With a score of 10 and an incoming score of 5, the result is 15, while an incoming kills
        // of 3 just sets kills to 3.
        score += newInfo.score;
        damage += newInfo.damage;//damage add not override
        shots += newInfo.shots;
        hits = newInfo.hits;
        kills = newInfo.kills;
        deaths = newInfo.deaths;
        killStreakCount = newInfo.killStreakCount;
        doubleKills = newInfo.doubleKills;
        highestKillStreak = newInfo.highestKillStreak;
        killStreak = newInfo.killStreak;
        // These lines assign newInfo's own list and dictionary, so both objects share them
        // afterwards and a change through one shows in the other.
        killStreaks = newInfo.killStreaks;
        playerKillCount = newInfo.playerKillCount;
        flagCaptures = newInfo.flagCaptures;
        numKillStreaks = newInfo.numKillStreaks;

        teamId = newInfo.teamId;
    }

    public void Update(string json)
    {
        // The JSON must carry both kill lists, because FromJson rebuilds the dictionary from them
        // before the merge.
        PlayerInfo pInfo = FromJson(json);
        Update(pInfo);
    }
}

[Serializable]
public class PlayerInfoDataPacket
{
    /// <summary>
    /// Each dictionary entry becomes a PlayerInfoData whose playerName is the entry's key.
    /// </summary>
    public PlayerInfoDataPacket(int blueTeamScore, int redTeamScore, Dictionary<string, PlayerInfo> playerInfos)
    {
        this.blueTeamScore = blueTeamScore;
        this.redTeamScore = redTeamScore;
        playerInfoDatas = new List<PlayerInfoData>();
        foreach (var kvp in playerInfos)
        {
            playerInfoDatas.Add(new PlayerInfoData()
            {
                playerName = kvp.Key,
                playerInfo = kvp.Value
            });
        }
    }

    public static PlayerInfoDataPacket FromJson(string json)
    {
        PlayerInfoDataPacket packet = JsonUtility.FromJson<PlayerInfoDataPacket>(json);
        // Each info goes through PlayerInfo.FromJson, which rebuilds its kill counts from the lists.
        if (packet.playerInfoDatas != null)
        {
            foreach (var playerInfoData in packet.playerInfoDatas)
            {
                playerInfoData.playerInfo = PlayerInfo.FromJson(JsonUtility.ToJson(playerInfoData.playerInfo));
            }
        }
        return packet;
    }

    /// <summary>
    /// Builds a new dictionary on every read, so edits to the result do not reach the packet. Two
    /// entries with the same playerName make Add throw.
    /// </summary>
    public Dictionary<string, PlayerInfo> playerInfos
    {
        get
        {
            Dictionary<string, PlayerInfo> dict = new Dictionary<string, PlayerInfo>();

            if (playerInfoDatas != null)
            {
                foreach (var playerInfoData in playerInfoDatas)
                {
                    dict.Add(playerInfoData.playerName, playerInfoData.playerInfo);
                }
            }

            return dict;
        }
    }

    public string ToJson()
    {
        // Each info's ToJson refreshes the lists that carry its kill counts.
        foreach (var playerInfoData in playerInfoDatas)
        {
            // The returned string is discarded, because the call runs only to refill that info's
            // lists before this packet is serialized.
            playerInfoData.playerInfo.ToJson();
        }
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// These two scores are copied as given and are not checked against the players' own totals.
    /// </summary>
    public int blueTeamScore;
    public int redTeamScore;
    public List<PlayerInfoData> playerInfoDatas; 

}
