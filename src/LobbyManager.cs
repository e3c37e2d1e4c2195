/*
 * Sets up the lobby scene: on Awake it destroys any active game mode, runs the base singleton
 * setup, then spawns the player's snail at the transform for the game manager's chosen lobby
 * spawn.
 */
using UnityEngine;

public class LobbyManager : Utils.MonoBehaviourSingleton<LobbyManager>
{
	[SerializeField]
	private Transform _startingSpawnPoint;
	[SerializeField]
	private Transform _matchmakingGateSpawnPoint;

    public void Quit()
    {
        Snails.GameManager.Instance.Quit();
    }

    protected override void Awake()
    {
        Snails.GameManager.Instance.DestroyGameMode();
        base.Awake ();
        SpawnPlayerObject(Snails.GameManager.Instance.LobbySpawn);
    }

    public void SpawnPlayerObject(Enums.LobbySpawn spawnLocation)
    {
        switch(spawnLocation)
        {
            case Enums.LobbySpawn.Starting :
                SpawnManager.Instance.SpawnSnail(_startingSpawnPoint);
                break;

            case Enums.LobbySpawn.MatchmakingGate :
                SpawnManager.Instance.SpawnSnail(_matchmakingGateSpawnPoint);
                break;

            // Any spawn value not listed above falls back to the starting point.
            default :
                SpawnManager.Instance.SpawnSnail(_startingSpawnPoint);
                break;
        }
    }
}
