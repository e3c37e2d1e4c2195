/*
 * Keeps team scores, kills and deaths matching across clients in a Photon room. A local hit enters
 * through the static RecordHit, which computes a score and broadcasts RpcRecordHit so that every
 * client, the sender included, applies the same change to TeamManager teams and PlayerInfoManager.
 * On Start, a client that is not the master asks the master for the current totals, and the master
 * answers that client alone with a JSON packet. Player connections are watched for as long as the
 * component exists.
 */
using Utils;
using Enums;
using System;

/// <summary>
/// A class that syncs up various accounting bits about the match. 
/// </summary>
[UnityEngine.RequireComponent(typeof(PhotonView))]
public class MatchInfoSyncer : PunBehaviourSingleton<MatchInfoSyncer>
{
    /// <summary>
    /// Each RPC name property caches a delegate to its RPC method and returns that method's name,
    /// so the string passed to photonView.RPC always matches the real method.
    /// </summary>
    private Action<PhotonPlayer, PhotonPlayer, int, bool> _rpcRecordHitMethod;
    private string RPC_RECORD_HIT
    {
        get
        {
            if (_rpcRecordHitMethod == null)
            {
                _rpcRecordHitMethod = RpcRecordHit;
            }

            return _rpcRecordHitMethod.Method.Name;
        }
    }

    private Action<PhotonPlayer> _rpcInitScoreRequest;
    private string RPC_INIT_SCORE_REQUEST
    {
        get
        {
            if(_rpcInitScoreRequest == null)
            {
                _rpcInitScoreRequest = RpcInitScoreRequest;
            }

            return _rpcInitScoreRequest.Method.Name;
        }
    }

    private Action<string> _rpcInitScoreResponse;
    private string RPC_INIT_SCORE_RESPONSE
    {
        get
        {
            if (_rpcInitScoreResponse == null)
            {
                _rpcInitScoreResponse = RpcInitScoreResponse;
            }

            return _rpcInitScoreResponse.Method.Name;
        }
    }

    /// <summary>
    /// Static method that registers a hit between two players
    /// </summary>
    /// <param name="info">The information about the attacker & victim in the hit</param>
    public static void RecordHit(DamageInfo info)
    {
        MatchInfoSyncer.Instance._RecordHit(info);
    }

    private void Start()
    {
        // A view ID below 1 counts as unassigned, so a fixed ID is given, letting RPCs reach this
        // view on each client.
        if(photonView.viewID < 1)
        {
            photonView.viewID = 743;
        }

        if(!PhotonNetwork.isMasterClient)
        {
            // The local player is passed along so the master knows whom to answer.
            photonView.RPC(RPC_INIT_SCORE_REQUEST, PhotonTargets.MasterClient, PhotonNetwork.player);
        }

        PhotonConnectionManager.Instance.PhotonPlayerConnected += PhotonPlayerConnected;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribing is skipped when the connection manager no longer exists.
        if(Utils.MonoBehaviourSingleton<PhotonConnectionManager>.IsInstantiated)
        {
            PhotonConnectionManager.Instance.PhotonPlayerConnected -= PhotonPlayerConnected;
        }
    }

    private void PhotonPlayerConnected(PhotonPlayer player)
    {
        StartCoroutine(AddPlayerAfterTeamIsSet(player));
    }

    private System.Collections.IEnumerator AddPlayerAfterTeamIsSet(PhotonPlayer player)
    {
        // The player info lookup runs two seconds after the connection, not at once.
        yield return new UnityEngine.WaitForSeconds(2f);
        if(PlayerInfoManager.Instance == null)
        {
            UnityEngine.Debug.LogError("PlayerInfoManager is null. This is a bad thing");
            yield break;
        }

       PlayerInfoManager.Instance.GetPlayerInfoByPhotonPlayer(player);
    }
    
    private void _RecordHit(DamageInfo info)
    {
        PhotonPlayer attacker = info.Attacker;
        PhotonPlayer victim = info.Victim;
        // Damage rounds up, so 12.1 gives 13; a killing blow then adds the configured kill bonus.
        int score = UnityEngine.Mathf.CeilToInt(info.DamageAmount);

        if(info.IsKillingBlow)
        {
            score += ConfigDataManager.GetConfigDataInt(ConfigDataKeys.killBonusScore);
        }

        // AllViaServer routes the RPC through the server, so this client applies the hit too and
        // not ahead of the others.
        photonView.RPC(RPC_RECORD_HIT, PhotonTargets.AllViaServer, attacker, victim, score, info.IsKillingBlow);
    }

    [PunRPC]
    private void RpcRecordHit(PhotonPlayer attacker, PhotonPlayer victim, int score, bool killingBlow)
    {
        var teams = TeamManager.Instance.Teams;
        // Teams are indexed by the player's TeamId.
        Team attackingTeam = teams[attacker.TeamId()];
        Team victimTeam = teams[victim.TeamId()];

        // check for suicide
        if (attacker == victim)
        {
            // only record victim kills in case of environmental death
            if(killingBlow)
            {
                // Self-inflicted deaths credit the kill to the other team, and a team id other
                // than 0 or 1 credits no one. Self-damage that does not kill records nothing.
                if (victim.TeamId() == 0)
                {
                    teams[1].Kills++;
                }
                else if (victim.TeamId() == 1)
                {
                    teams[0].Kills++;
                }

                // record the suicide with the playerinfo manager
                PlayerInfoManager.Instance.RecordKill(attacker.NickName, victim.NickName, new DamageInfo { TypeOfDamage = DamageType.BySuicide });
            }
        }
        else
        {
            // killer gets score
            attackingTeam.Score += score;
            // Every hit on another player adds score. Kills and deaths change only on a killing
            // blow.
            PlayerInfoManager.Instance.RecordScore(attacker.NickName, score);

            // only killing blows get the stats bump
            if (killingBlow)
            {
                attackingTeam.Kills++;
                victimTeam.Deaths++;
                // record the kill
                PlayerInfoManager.Instance.RecordKill(attacker.NickName, victim.NickName, new DamageInfo { TypeOfDamage = DamageType.ByWeapon });
            }
        }
    }

    [PunRPC]
    private void RpcInitScoreRequest(PhotonPlayer requestor)
    {
        // Index 0 supplies the blue score and index 1 the red score of the packet.
        int blueScore = TeamManager.Instance.Teams[0].Score;
        int redScore = TeamManager.Instance.Teams[1].Score;
        PlayerInfoDataPacket packet = new PlayerInfoDataPacket(blueScore, redScore, PlayerInfoManager.Instance.PlayerInfos);

        photonView.RPC(RPC_INIT_SCORE_RESPONSE, requestor, packet.ToJson());
    }

    [PunRPC]
    private void RpcInitScoreResponse(string scoreInitJson)
    {
        var info = PlayerInfoDataPacket.FromJson(scoreInitJson);
        // The master's player info list replaces the local one outright.
        PlayerInfoManager.Instance.PlayerInfos = info.playerInfos;
        TeamManager.Instance.Teams[0].Score += info.blueTeamScore;
        TeamManager.Instance.Teams[1].Score += info.redTeamScore;
    }
}
