using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Chimera.Core
{
    public interface ISavableSystem
    {
        void Save(KoSavingContext context);
        void Load(KoLoadingContext context);
    }

    /// <summary>
    /// Saves the registered systems into one JSON object, each value under its own key, kept in
    /// KoSaveSystem.json under Application.persistentDataPath. It loads first of all modules, so the
    /// others can load from lastLoadingContext.
    /// </summary>
    [KoModuleName("KoSaveSystem")]
    [KoModulePriority(-10000)]
    public class KoSaveSystem : KoNonBehaviourSingletonModule<KoSaveSystem>
    {
        public const string EVENT_GAME_SAVED = "gameSavedSuccessfully";

        private readonly List<ISavableSystem> _systems = new List<ISavableSystem>();

        /// <summary>
        /// The saved data as last read or written.
        /// </summary>
        public KoLoadingContext lastLoadingContext { get; private set; } = new KoLoadingContext(new JObject());

        /// <summary>
        /// When the save last went to a cloud store; this game has none.
        /// </summary>
        public DateTime lastCloudSaveTime { get; set; }

        private static string savePath
        {
            get { return Path.Combine(Application.persistentDataPath, "KoSaveSystem.json"); }
        }

        public override IEnumerator LoadModule(LoadModuleContext context)
        {
            lastLoadingContext = new KoLoadingContext(File.Exists(savePath) ? JObject.Parse(File.ReadAllText(savePath)) : new JObject());
            context.isSuccessful = true;
            yield break;
        }

        public void RegisterSystem(ISavableSystem system)
        {
            if (!_systems.Contains(system))
            {
                _systems.Add(system);
            }
        }

        /// <summary>
        /// Keys saved earlier by systems not registered now are kept.
        /// </summary>
        public void Save()
        {
            var context = new KoSavingContext((JObject)lastLoadingContext.data.DeepClone());
            _systems.RemoveAll(s => s is UnityEngine.Object && (UnityEngine.Object)s == null);
            foreach (ISavableSystem system in _systems)
            {
                system.Save(context);
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(savePath, context.data.ToString());
            lastLoadingContext = new KoLoadingContext(context.data);
            KoEvents.DispatchEvent(EVENT_GAME_SAVED);
        }
    }

    public class KoSavingContext
    {
        internal KoSavingContext(JObject data)
        {
            this.data = data;
        }

        internal JObject data { get; private set; }

        public void SaveObject(string key, object value)
        {
            data[key] = JToken.Parse(KoTextTools.jsonSerializer.Serialize(value));
        }
    }

    public class KoLoadingContext
    {
        internal KoLoadingContext(JObject data)
        {
            this.data = data;
        }

        internal JObject data { get; private set; }

        /// <summary>
        /// The value saved under the key, or defaultValue when there is none.
        /// </summary>
        public T LoadObject<T>(string key, T defaultValue)
        {
            JToken token;
            return data.TryGetValue(key, out token) ? KoTextTools.jsonSerializer.Deserialize<T>(token.ToString(global::Newtonsoft.Json.Formatting.None)) : defaultValue;
        }
    }
}
