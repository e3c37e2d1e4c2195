/*
 * Maps game item ids to prefab GameObjects set in the inspector, built once in Awake and then
 * looked up by id.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class PrefabManager : MonoBehaviourSingleton<PrefabManager>
{
    [SerializeField]
    private List<PrefabDetails> _prefabs;

    private Dictionary<string, GameObject> _prefabsById = new Dictionary<string, GameObject>();

    [System.Serializable]
    public struct PrefabDetails
    {
        public string gameItemId;
        public GameObject go;
    }

    protected override void Awake()
    {
        base.Awake();
        if (_prefabs != null)
            _prefabs.ForEach(prefab => {
                // Dictionary.Add throws on a repeated gameItemId, so each id in the list must be
                // unique.
                _prefabsById.Add(prefab.gameItemId, prefab.go);
                });
    }

    public GameObject GetPrefab(string gameItemId)
    {
        // A missing id leaves prefab null, which is what GetPrefab returns.
        _prefabsById.TryGetValue(gameItemId, out var prefab);
        return prefab;
    }

    public T GetGenericPrefab<T>(string gameItemId)
    {
        _prefabsById.TryGetValue(gameItemId, out var prefab);
        // Returns default(T) when the id is unknown, otherwise the component found on the prefab.
        return prefab != null ? prefab.GetComponent<T>() : default(T);

    }

}
