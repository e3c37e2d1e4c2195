/*
 * Creates the player's snail at a spawn transform. In a Photon room it is instantiated over the
 * network, and otherwise as a local object.
 */
using UnityEngine;
using Utils;

/**
 * Manages the creation and spawning of [@link SnailController]s.
 **/
public class SpawnManager : PunBehaviourSingleton<SpawnManager>
{
    [SerializeField]
    protected SnailController _snailPrefab;
    [SerializeField]
    protected Transform _defaultSpawn;
    [SerializeField]
    protected bool _spawnOnStart = true;

    protected virtual void Start()
    {
        if (_spawnOnStart)
            SpawnPlayer(true);
    }

    /// <summary>
    /// The base version ignores whether this is the first spawn; subclasses can override it to act
    /// on that flag.
    /// </summary>
    protected virtual void SpawnPlayer(bool isInitalSpawn)
    {
        SpawnSnail(_defaultSpawn);
    }

    public void SpawnSnail(Transform spawnPoint)
    {

        // When no spawn point is given, the snail appears at this object's own position and
        // rotation.
        Vector3 spawnPosition = (spawnPoint != null) ? spawnPoint.position : this.transform.position;
        Quaternion spawnRotation = (spawnPoint != null) ? spawnPoint.rotation : this.transform.rotation;
        if (PhotonNetwork.inRoom)
        {
            // PhotonNetwork.Instantiate loads the prefab by name, so the prefab must be loadable
            // by that name for networked spawns. The last argument is interest group 0.
            PhotonNetwork.Instantiate(_snailPrefab.name, spawnPosition, spawnRotation, 0);
        }
        else
        {
            Instantiate(_snailPrefab, spawnPosition, spawnRotation);
        }
    }
}
