using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Chimera.Core
{
    public delegate void LoadAssetCallback<T>(T asset);

    /// <summary>
    /// An option of a load: what to give back when the asset cannot be had.
    /// </summary>
    public class AssetLoadOption
    {
        public object fallback;
    }

    public interface IAssetLoader
    {
        bool CanLoadAsset(string path, Type type, params AssetLoadOption[] options);
        object LoadAsset(string path, Type type, params AssetLoadOption[] options);
        void LoadAssetAsync(string path, Type type, LoadAssetCallback<object> callback, params AssetLoadOption[] options);
        Sprite LoadSprite(string spritePath, params AssetLoadOption[] options);
        Sprite LoadSprite(string atlasPath, string spriteName, params AssetLoadOption[] options);
        void LoadSpriteAsync(string spritePath, LoadAssetCallback<Sprite> callback, params AssetLoadOption[] options);
        void LoadSpriteAsync(string atlasPath, string spriteName, LoadAssetCallback<Sprite> callback, params AssetLoadOption[] options);
    }

    public interface IJsonDataLoader
    {
        bool CanLoadJson(string path, Type type, params AssetLoadOption[] options);
        object LoadJsonData(string path, Type type, params AssetLoadOption[] options);
        void LoadJsonDataAsync(string path, Type type, LoadAssetCallback<object> callback, params AssetLoadOption[] options);
    }

    /// <summary>
    /// The registry of loaders (modules add themselves when they load) and the loads that go through it.
    /// </summary>
    public static class KoAssetLoader
    {
        public static readonly List<IAssetLoader> assetLoaders = new List<IAssetLoader>();
        public static readonly List<IJsonDataLoader> jsonDataLoaders = new List<IJsonDataLoader>();

        /// <summary>
        /// The first option's fallback that is a T; else null, or a value type's default.
        /// </summary>
        public static object GetFallback(Type type, params AssetLoadOption[] options)
        {
            AssetLoadOption option = (options ?? new AssetLoadOption[0]).FirstOrDefault(o => o != null && type.IsInstanceOfType(o.fallback));
            if (option != null)
            {
                return option.fallback;
            }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Through the first JSON loader that can load it; the fallback when none can.
        /// </summary>
        public static T LoadJsonData<T>(string path, params AssetLoadOption[] options)
        {
            IJsonDataLoader loader = jsonDataLoaders.FirstOrDefault(l => l.CanLoadJson(path, typeof(T), options));
            return (T)(loader != null ? loader.LoadJsonData(path, typeof(T), options) : GetFallback(typeof(T), options));
        }

        /// <summary>
        /// Downloads the asset; the callback gets null when the download fails.
        /// </summary>
        public static void LoadExternalAssetAsync<T>(Uri uri, Action<T> callback) where T : class
        {
            KoModuleLoader.instance.StartCoroutine(Download(uri, callback));
        }

        private static IEnumerator Download<T>(Uri uri, Action<T> callback) where T : class
        {
            using (var request = new WWW(uri.AbsoluteUri))
            {
                yield return request;
                if (!string.IsNullOrEmpty(request.error))
                {
                    KoLogger.LogWarning("Assets", "Could not download " + uri + ": " + request.error);
                    callback(null);
                }
                else
                {
                    callback(request.texture as T);
                }
            }
        }
    }
}
