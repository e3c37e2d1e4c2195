// Stand-in for UnityEngine's WWW (downloads and posts) and AssetBundle. A download reads a local file (a file:// URL);
// any other host cannot be reached, so its download ends with an error, as offline. A bundle is this stand-in's
// own container, one JSON file: {"assets": {"name": asset, ...}} where an asset is written as in Resources (see
// AssetJson), or {"text": "..."} for a TextAsset, or {"type": "UnityEngine.AudioClip"} for a blank piece of art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] _bytes;
        private AssetBundle _assetBundle;

        /// <summary>Downloads the URL; here the download ends at once.</summary>
        public WWW(string url)
        {
            this.url = url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.IsFile)
            {
                error = "Cannot connect to destination host";
            }
            else if (!File.Exists(uri.LocalPath))
            {
                error = "Couldn't open file " + uri.LocalPath;
            }
            else
            {
                _bytes = File.ReadAllBytes(uri.LocalPath);
            }
        }

        /// <summary>Posts the data with the headers; only a local file URL can be reached, whose content is the answer.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url)
        {
        }

        public string url { get; }

        /// <summary>Set when the download failed.</summary>
        public string error { get; }

        public float progress
        {
            get { return 1f; }
        }

        public byte[] bytes
        {
            get { return _bytes ?? new byte[0]; }
        }

        /// <summary>The downloaded bundle; null when the download failed or its bytes are no bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && _bytes != null)
                {
                    _assetBundle = AssetBundle.FromBytes(_bytes, Path.GetFileNameWithoutExtension(new Uri(url).LocalPath));
                }
                return _assetBundle;
            }
        }

        /// <summary>The downloaded image; null when the download failed.</summary>
        public Texture2D texture
        {
            get
            {
                if (_bytes == null)
                {
                    return null;
                }
                var image = new Texture2D(2, 2);
                image.LoadImage(_bytes);
                return image;
            }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        /// <summary>The version only keys Unity's cache; here the file is read anew.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A loaded bundle: its assets are built on first load and then handed out again.</summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, JObject> _entries = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        private AssetBundle()
        {
        }

        internal static AssetBundle FromBytes(byte[] bytes, string name)
        {
            JObject assets;
            try
            {
                assets = JObject.Parse(Encoding.UTF8.GetString(bytes))["assets"] as JObject;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                assets = null;
            }
            if (assets == null)
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded: its data is not a bundle.");
                return null;
            }
            var bundle = new AssetBundle { name = name };
            foreach (JProperty asset in assets.Properties())
            {
                bundle._entries[asset.Name] = (JObject)asset.Value;
            }
            return bundle;
        }

        public bool Contains(string name)
        {
            return _entries.ContainsKey(name);
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (!_loaded.TryGetValue(name, out Object asset))
            {
                if (!_entries.TryGetValue(name, out JObject json))
                {
                    return null;
                }
                asset = Build(json, name);
                _loaded[name] = asset;
            }
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type))
            {
                return prefab.GetComponent(type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static Object Build(JObject json, string name)
        {
            if (json["text"] != null)
            {
                return new TextAsset((string)json["text"]) { name = Path.GetFileName(name) };
            }
            Type type = json["type"] != null ? AssetJson.FindType((string)json["type"]) : null;
            if (type != null && Resources.IsArt(type))
            {
                var art = (Object)Activator.CreateInstance(type, true);
                art.name = Path.GetFileName(name);
                return art;
            }
            return AssetJson.Load(json, name);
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
