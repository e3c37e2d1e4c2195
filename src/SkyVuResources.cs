/*
 * Global resource loader that prefers assets from registered asset bundles and falls back to
 * Unity's Resources folder. Each pushed bundle carries a text mapping asset listing the paths it
 * provides, and each listed path is mapped to that bundle's manager. A later bundle overrides an
 * earlier one for the same path. Load calls consult this map first, and a bundle miss removes the
 * path from the map so later calls go straight to Resources. BeginLoading and FinishLoading clear
 * and then set ActiveDispose on every registered manager around a loading phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SkyVuResources : MonoBehaviour
{
    private static SkyVuResources _instance = null;
    /// <summary>
    /// Lazily creates a persistent GameObject hosting the component when none exists; Awake also
    /// claims the slot if a scene-placed instance wakes first.
    /// </summary>
    public static SkyVuResources Instance
    {
        get
        {
			if (_instance == null)
            {
				GameObject instanceObj = new GameObject("SkyVuResources");
				_instance = instanceObj.AddComponent<SkyVuResources>();
                DontDestroyOnLoad(instanceObj);
            }
            return _instance;
        }
    }

    private List<AssetBundleManager> _assetBundleManagers;
    private Dictionary<string, AssetBundleManager> _assetMap;
    public const string PATCH_MAPPING_NAME = "patch mapping";

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        // AddComponent in Instance runs Awake immediately, so the getter always returns an object
        // whose collections already exist.
        _assetBundleManagers = new List<AssetBundleManager>();
        _assetMap = new Dictionary<string, AssetBundleManager>();
    }

    public void DisposeOfBundle()
    {
        if (_assetBundleManagers.Count > 0)
        {
        }
    }

    public void RunResourceCoroutine(IEnumerator routine)
    {
        StartCoroutine(routine);
    }

    public void PushAssetBundle(SkyVuPatch patch, AssetBundle bundle, AssetBundleManager bundleManager)
    {
        if (bundle == null)
        {
            Debug.LogError("Loaded AssetBundle is null!");
            return;
        }

        TextAsset textAsset = null;
        // A bundle without the mapping asset, or whose mapping is not a TextAsset, is neither
        // registered nor mapped.
        if (bundle.Contains(PATCH_MAPPING_NAME))
        {
            textAsset = bundle.LoadAsset(PATCH_MAPPING_NAME) as TextAsset;
        }

        if (textAsset != null)
        {
            // Managers are registered only when their bundle carried a usable mapping, so
            // BeginLoading and FinishLoading touch only those.
            _assetBundleManagers.Add(bundleManager);

            StringReader reader = new StringReader(textAsset.text);
            string assetPath;
            // Each mapping line is one asset path; a path listed again, in this or a later bundle,
            // is remapped to the newest manager.
            while ((assetPath = reader.ReadLine()) != null)
            {
                if (_assetMap.ContainsKey(assetPath))
                {
                    _assetMap[assetPath] = bundleManager;
                }
                else
                {
                    _assetMap.Add(assetPath, bundleManager);
                }
            }
        }
    }

    public void BeginLoading()
    {
        foreach (AssetBundleManager bundle in _assetBundleManagers)
        {
            bundle.ActiveDispose = false;
        }
    }

    public Object Load(string resource)
    {
        if (_assetMap.ContainsKey(resource))
        {
            AssetBundleManager abm = _assetMap[resource];
            Object asset = abm.Load(resource);
            // A null from the bundle drops the mapping permanently, so this call and every later
            // one for the path use Resources.Load.
            if (asset != null)
            {
                return asset;
            }
            else
            {
                _assetMap.Remove(resource);
                return Resources.Load(resource);
            }
        }
        else
        {
            return Resources.Load(resource);
        }
    }

    public T Load<T>(string resource) where T : Object
    {
        if (string.IsNullOrEmpty(resource))
        {
            Debug.LogWarningFormat("Tried to load a resource with a null identifier");
            return null;
        }

        if (_assetMap.ContainsKey(resource))
        {
            AssetBundleManager abm = _assetMap[resource];
            T asset = abm.Load<T>(resource);
            if (asset != null)
            {
                return asset;
            }
            else
            {
                // As in the untyped Load, a bundle miss removes the path so later lookups skip the
                // bundle.
                _assetMap.Remove(resource);
                return Resources.Load(resource, typeof(T)) as T;
            }
        }
        else
        {
            return Resources.Load(resource, typeof(T)) as T;
        }
    }

    public Object[] LoadAll(string directory)
    {
        return LoadAll(directory, typeof(UnityEngine.Object));
    }

    public Object[] LoadAll(string directory, System.Type type)
    {
        List<Object> objs = new List<Object>();
        // Matching is a plain string prefix, so "UI" also picks up "UIExtra/..." paths; bundle
        // matches go through the untyped load whatever the type argument, and Resources is
        // searched only when no mapped path matched.
        foreach (KeyValuePair<string, AssetBundleManager> kvp in _assetMap)
        {
            if (kvp.Key.StartsWith(directory))
            {
                objs.Add(kvp.Value.Load(kvp.Key));
            }
        }

        if (objs.Count <= 0)
        {
            objs = new List<Object>(Resources.LoadAll(directory, type));
        }

        return objs.ToArray();
    }

    public ResourceHandle<Object> LoadAsync(string resource)
    {
        if (_assetMap.ContainsKey(resource))
        {
            AssetBundleManager abm = _assetMap[resource];
            return abm.LoadAsync<Object>(resource);
        }
        else
        {
            Debug.LogWarning("No AssetBundle found, instead loading from Resources!");
            Object resourceObj = Resources.Load(resource, typeof(Object));
            // Resources.Load here is synchronous, so the handle is returned already marked done.
            return new DefaultResourceHandle<Object>() { isDone = true, Resource = resourceObj };
        }
    }

    public ResourceHandle<T> LoadAsync<T>(string resource) where T : Object
    {
        if (_assetMap.ContainsKey(resource))
        {
            AssetBundleManager abm = _assetMap[resource];
            return abm.LoadAsync<T>(resource);
        }
        else
        {
            Debug.LogWarning("No AssetBundle found, instead loading from Resources!");
            T resourceObj = (T)Resources.Load(resource, typeof(T));
            return new DefaultResourceHandle<T>() { isDone = true, Resource = resourceObj };
        }
    }

    public void FinishLoading()
    {
        foreach (AssetBundleManager bundle in _assetBundleManagers)
        {
            bundle.ActiveDispose = true;
        }
    }
}
