// Stand-in for UnityEngine's WWW (downloads) and AssetBundle: outside hosts are offline, so a download ends with an error and no bundle or texture.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            error = "Cannot connect to destination host";
        }

        public string url { get; }

        /// <summary>Set when the download failed; here always, as the bundle's host cannot be reached.</summary>
        public string error { get; }

        public float progress
        {
            get { return 1f; }
        }

        public AssetBundle assetBundle
        {
            get { return null; }
        }

        public Texture2D texture
        {
            get { return null; }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A loaded bundle; none can be had here (see WWW), so one holds no assets.</summary>
    public class AssetBundle : Object
    {
        private AssetBundle()
        {
        }

        public bool Contains(string name)
        {
            return false;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public Object LoadAsset(string name, Type type)
        {
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
            request.Complete();
            return request;
        }
    }

    public class AssetBundleRequest : ResourceRequest
    {
    }
}
