/*
 * Loads assets from one downloadable asset bundle described by a SkyVuPatch. The bundle is fetched
 * once, from Unity's cache or by download keyed on the patch URL and version, in a coroutine run
 * through SkyVuResources. GetBundleAsync starts that fetch and shares one handle among all
 * callers. The synchronous Load overloads only work after the fetch has finished. The LoadAsync
 * overloads wait on the shared handle and then start an async asset request on a
 * BundleResourceHandle. _bundleClaims counts loads and downloads in progress.
 */
using System;
using System.Collections;
using UnityEngine;

public class AssetBundleManager
{
    const string COMPATIBLE_STRING = "compatible";

    SkyVuPatch _patch;

    AssetBundle _bundle;
    DefaultResourceHandle<AssetBundle> _bundleHandle;

    WWW _www;

    bool _activeDispose = false;
    /// <summary>
    /// Incremented when a load or the download starts and decremented when it ends, so a nonzero
    /// value means work is in flight.
    /// </summary>
    int _bundleClaims = 0;


    public AssetBundleManager(SkyVuPatch patch)
    {
        _patch = patch;

        IsDone = false;
    }


    public bool HasBundle { get { return _bundle != null; } }

    public bool IsDone { get; private set; }


    public float Progress
    {
        // Reports download progress from 0 to 1, and 0 before any download has started.
        get { if (_www != null) return _www.progress; else return 0; }
    }
    
    public string Error
    {
        get { if (_www != null) return _www.error; else return null; }
    }


    /// <summary>
    /// Never starts a download. It returns null until GetBundleAsync has started one and that one
    /// has completed, so a Load before any LoadAsync always logs an error and returns null.
    /// </summary>
    AssetBundle GetBundle()
    {
        if (_bundle == null)
        {
            if (_bundleHandle != null)
            {
                if (_bundleHandle.isDone)
                {
                    _bundle = _bundleHandle.Resource;
                }
            }
            else
            {
                Debug.LogError("bundle and bundleHandle is null!");
            }
        }
        return _bundle;
    }

    DefaultResourceHandle<AssetBundle> GetBundleAsync()
    {
        // The handle is created only once, so concurrent async loads wait on the same single
        // download.
        if (_bundleHandle == null)
        {
            _bundleHandle = new DefaultResourceHandle<AssetBundle>();

            if (_bundle == null)
            {
                _bundleHandle = new DefaultResourceHandle<AssetBundle>();

                SkyVuResources.Instance.RunResourceCoroutine(LoadBundleAsyncRoutine());
            }
            else
            {
                // An already-loaded bundle completes the handle at once, without a coroutine.
                _bundleHandle.Resource = _bundle;
                _bundleHandle.isDone = true;
            }
        }

        return _bundleHandle;
    }

    IEnumerator LoadBundleAsyncRoutine()
    {
        _bundleClaims++;

        // LoadFromCacheOrDownload reuses a cached bundle when the patch version matches and
        // downloads it otherwise.
        WWW www = _www = WWW.LoadFromCacheOrDownload(_patch.DownloadURL, _patch.Version);

        yield return www;
        
        _bundleHandle.Resource = _bundle = www.assetBundle;
        // The handle is marked done even when the download failed, so waiting routines stop
        // polling and see a null Resource.
        _bundleHandle.isDone = true;
        IsDone = true;

        _bundleClaims--;

        // The WWW is disposed only after the bundle reference has been taken from it.
        www.Dispose();
    }

    public bool ActiveDispose
    {
        get { return _activeDispose; }
        set { _activeDispose = value; }
    }

    void AddBundleClaim()
    {
        _bundleClaims++;
    }
    void ReleaseBundleClaim()
    {
        _bundleClaims--;
    }




    public UnityEngine.Object Load(string name)
    {
        // The claim is held only while the synchronous call runs.
        AddBundleClaim();

        AssetBundle bundle = GetBundle();
        UnityEngine.Object result = null;

        if (bundle != null)
        {
            result = bundle.LoadAsset(name);

        } else
        {
            Debug.LogError("Failed to load bundle asset: " + name);
        }

        ReleaseBundleClaim();

        return result;
    }

    public UnityEngine.Object Load(string name, Type type)
    {
        AddBundleClaim();

        AssetBundle bundle = GetBundle();
        UnityEngine.Object result = null;

        if (bundle != null)
        {
            result = bundle.LoadAsset(name, type);

        } else
        {
            Debug.LogError("Failed to load bundle asset: " + name);
        }

        ReleaseBundleClaim();

        return result;
    }

    public T Load<T>(string name) where T : UnityEngine.Object
    {
        AddBundleClaim();

        AssetBundle bundle = GetBundle();
        T result = null;

        if (bundle != null)
        {
            result = bundle.LoadAsset(name, typeof(T)) as T;
        }
        else
        {
            Debug.LogError("Failed to load bundle asset: " + name);
        }

        ReleaseBundleClaim();

        return result;
    }
    


    public ResourceHandle<UnityEngine.Object> LoadAsync(string name, Type type)
    {
        // The handle is returned at once. This claim is released by the coroutine after the asset
        // request ends.
        AddBundleClaim();

        var handle = new BundleResourceHandle<UnityEngine.Object>();

        SkyVuResources.Instance.RunResourceCoroutine(LoadAsyncRoutine(name, type, handle));

        return handle;
    }

    IEnumerator LoadAsyncRoutine(string name, Type type, BundleResourceHandle<UnityEngine.Object> handle)
    {
        var bundleHandle = GetBundleAsync();

        // Polls the shared handle every 0.05 s, because it is a plain flag and not something a
        // coroutine can yield on.
        while (!bundleHandle.isDone)
            yield return new WaitForSeconds(0.05f);

        // A failed download leaves no bundle: the handle is then done with no asset.
        if (bundleHandle.Resource == null)
        {
            handle.BundleFailed = true;
        }
        else
        {
            handle.Request = bundleHandle.Resource.LoadAssetAsync(name, type);
        }

        while (!handle.isDone)
            yield return new WaitForSeconds(0.1f);

        ReleaseBundleClaim();
    }


    public ResourceHandle<T> LoadAsync<T>(string name) where T : UnityEngine.Object
    {
        AddBundleClaim();

        var handle = new BundleResourceHandle<T>();

        SkyVuResources.Instance.RunResourceCoroutine(LoadAsyncRoutine(name, handle));

        return handle;
    }


    IEnumerator LoadAsyncRoutine<T>(string name, BundleResourceHandle<T> handle) where T : UnityEngine.Object
    {
        var bundleHandle = GetBundleAsync();

        while (!bundleHandle.isDone)
            yield return new WaitForSeconds(0.05f);

        if (bundleHandle.Resource == null)
        {
            handle.BundleFailed = true;
        }
        else
        {
            handle.Request = bundleHandle.Resource.LoadAssetAsync(name, typeof(T));
        }

        // Unlike the non-generic routine, this waits by yielding the request itself rather than
        // polling isDone.
        yield return handle.Request;

        ReleaseBundleClaim();
    }
}
