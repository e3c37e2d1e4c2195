/*
 * Exposes Unity's Resources loading as a registered asset loader and JSON data loader, and also
 * loads sprites addressed as "atlas@sprite". LoadModule registers the instance with KoAssetLoader,
 * then starts the Heartbeat coroutine and a background deserializer thread. Asynchronous JSON
 * loads read a TextAsset through Resources.LoadAsync and hand its text to that thread through
 * pendingJsonTasks. The thread moves finished tasks to completedJsonTasks, and Heartbeat invokes
 * their callbacks on the Unity main thread. Both queues are guarded by jsonQueueMutex, and Dispose
 * stops and joins the thread before it clears them.
 */
namespace Chimera.Unity
{
  using UnityEngine;
  using Core;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Threading;
  using Object=UnityEngine.Object;
  using System.Reflection;

  /// <summary>
  /// A very basic loader that just exposes Unity's Resources API through the Asset Loader for general asset loading & unloading.
  /// </summary>
  [KoModuleName("Basic Unity Asset Loader")][KoModuleGuid("d68eadb4-e53b-4d8d-b0e8-3fb0ac8062af")]
  [KoModuleDescription("Enables KoAssetLoader to load Unity Objects")][KoModulePriority(-1000)]
  [KoModuleEnabledByDefault]
  public class KoUnityResourceAssetLoader : KoNonBehaviourSingletonModule<KoUnityResourceAssetLoader>, IAssetLoader, ILoadableModuleWithSettings, IJsonDataLoader
  {
    /// <summary>
    /// Separates the atlas path from the sprite name. Split with a count of 2 keeps everything
    /// after the first '@' as the name, so "ui/icons@a@b" gives the atlas "ui/icons" and the sprite
    /// "a@b".
    /// </summary>
    public static readonly char[] SPRITE_ATLAS_DELIMITERS = new char[] {'@'};

    /// <summary>
    /// Non-Unity types that CanLoadAsset also accepts. Because string is sealed, this entry matches
    /// only string itself.
    /// </summary>
    protected static readonly Type[] MARTIALED_TYPES = new Type[]
    {
      typeof(string)
    };

    /// <summary>
    /// Used to help get / set the spriteAtlas from 
    /// </summary>
    private Type spriteAtlasType;

    /// <summary>
    /// Cached reflection handle for the atlas type's public instance GetSprite. It and
    /// spriteAtlasType are filled together on the first atlas lookup, by either the sync or the
    /// async path, and reused afterwards.
    /// </summary>
    private MethodInfo getSpriteMethod;

    #region Pseudo-Async Stuff

    /// <summary>
    /// Written by the main thread and read by the worker loop. Volatile makes the cleared value
    /// visible to the worker, so its loop exits after Dispose.
    /// </summary>
    protected volatile bool            helperThreadAlive;
    protected Thread                   jsonThread;
    /// <summary>
    /// Lock object for both queues; every enqueue and dequeue on either queue happens inside a lock
    /// on it.
    /// </summary>
    protected object                   jsonQueueMutex = new object();
    /// <summary>
    /// Tasks waiting for the worker thread. Only tasks with non-empty JSON text are ever added
    /// here.
    /// </summary>
    protected Queue<DeserializeJsonTask> pendingJsonTasks = new Queue<DeserializeJsonTask>();
    /// <summary>
    /// Tasks the worker has finished, with their result or fallback filled in, waiting for
    /// Heartbeat to deliver them.
    /// </summary>
    protected Queue<DeserializeJsonTask> completedJsonTasks = new Queue<DeserializeJsonTask>();

    #endregion

    public override IEnumerator LoadModule(LoadModuleContext context)
    {
      // Both lists are appended together, based only on whether the instance is already in
      // assetLoaders, so a repeated LoadModule call does not register the instance twice.
      if(!KoAssetLoader.assetLoaders.Contains(this))
      {
        KoAssetLoader.assetLoaders.Add(this);
        KoAssetLoader.jsonDataLoaders.Add(this);
      }
      // Async JSON callbacks fire only while this coroutine runs, because it is the only code that
      // drains completedJsonTasks.
      StartCoroutine(this.Heartbeat());

      // The flag is set before Start so the worker's loop condition is true on its first check.
      // IsBackground lets the process exit without joining the thread.
      helperThreadAlive = true;
      this.jsonThread = new Thread(this.JsonDeserializerThread) { IsBackground = true };
      this.jsonThread.Start();

      context.isSuccessful = true;

      yield break;
    }

    #region ILoadableModuleWithSettings

    bool ILoadableModuleWithSettings.blockNewModulesUntilDone
    {
      get { return true; }
    }

    bool ILoadableModuleWithSettings.waitForNoModulesBeforeStarting
    {
      get { return false; }
    }

    #endregion

    public override void Dispose()
    {
      base.Dispose();

      // Clearing the flag lets the worker finish its current pass and its 10 ms sleep and then
      // leave its loop, and Join blocks until it returns.
      if (this.jsonThread != null && this.jsonThread.IsAlive)
      {
        this.helperThreadAlive = false;
        this.jsonThread.Join();
      }

      // The queues are cleared only after Join, when the worker can no longer touch them. Any
      // pending callbacks are dropped without being invoked.
      this.pendingJsonTasks.Clear();
      this.completedJsonTasks.Clear();

      this.jsonQueueMutex = null;
      this.jsonThread = null;
    }

    #region IAssetLoader

    public bool CanLoadAsset(string path, Type type, params AssetLoadOption[] options)
    {
      // Any UnityEngine.Object subtype qualifies, for example Texture2D or Sprite. Otherwise the
      // loop tries MARTIALED_TYPES, so string passes and int fails.
      var canLoad = typeof(Object).IsAssignableFrom(type);
      for(int i = 0; i < MARTIALED_TYPES.Length && !canLoad; ++i)
        canLoad |= MARTIALED_TYPES[i].IsAssignableFrom(type);
      return canLoad;
    }

    /// <summary>
    /// Returns Resources.Load's result, which is null when nothing matching exists at the path.
    /// Only an exception switches to KoAssetLoader's fallback for the type, after the exception is
    /// logged.
    /// </summary>
    public virtual object LoadAsset(string path, Type type, params AssetLoadOption[] options)
    {
      object asset = null;

      if(object.Equals(asset, null))
      {
        try
        {
          asset = Resources.Load(path, type);
        }
        catch(Exception e)
        {
          KoLogger.LogException(e);
          asset = KoAssetLoader.GetFallback(type, options);
        }
      }

      return asset;
    }

    /// <summary>
    /// Returns at once, and the callback fires from a coroutine some frames later. It must be
    /// called on the Unity main thread, where coroutines can be started.
    /// </summary>
    public void LoadAssetAsync(string path, Type type, LoadAssetCallback<object> callback, params AssetLoadOption[] options)
    {
      this.StartCoroutine(this.LoadAssetAsyncCoroutine(path, type, callback, options));
    }

    /// <summary>
    /// Example: "ui/icons@Coin" goes to the atlas overload with "ui/icons" and "Coin", while
    /// "ui/coin" has no '@' and is loaded directly as a Sprite at that path.
    /// </summary>
    public Sprite LoadSprite(string spritePath, params AssetLoadOption[] options)
    {
      var sprite = (Sprite)null;

      // if we need to split it because there is an atlas 
      string[] parts = spritePath.Split(SPRITE_ATLAS_DELIMITERS, 2);
      if(parts.Length == 2)
      {
        sprite = LoadSprite(parts[0], parts[1], options);
      }
      // otherwise it's just a concrete sprite resource
      else
      {
        sprite = LoadAsset(spritePath, typeof(Sprite), options) as Sprite;
      }

      return sprite;
    }

    /// <summary>
    /// Tries a SpriteAtlas asset first when the platform supports atlases. Otherwise it searches
    /// all sprites stored at the path, such as a sliced texture, and takes the first whose name
    /// matches ignoring case. It returns null if neither step finds the sprite.
    /// </summary>
    public Sprite LoadSprite(string atlasPath, string spriteName, params AssetLoadOption[] options)
    {
      var sprite = (Sprite)null;
      if(UnityCapabilities.supportsSpriteAtlases)
      {
        sprite = this.LoadSpriteFromAtlas(atlasPath, spriteName);
      }

      if(!sprite)
      {
        // Lowercased once here because the loop lowercases each sprite name before comparing, so
        // "Coin" matches a sprite named "coin".
        spriteName = spriteName.ToLower();

        var allSprites = Resources.LoadAll<Sprite>(atlasPath);
        if(allSprites != null)
        {
          for(int i = 0, counti = allSprites.Length; i < counti; ++i)
          {
            var nextSprite = allSprites[i];
            if(nextSprite && nextSprite.name.ToLower() == spriteName)
            {
              sprite = nextSprite;
              break;
            }
          }
        }
      }

      return sprite;
    }

    /// <summary>
    /// Uses the same "atlas@sprite" split as LoadSprite. With no '@' the whole string becomes the
    /// sprite name with a null atlas, which LoadSpriteCoroutine treats as a direct asset load.
    /// </summary>
    public void LoadSpriteAsync(string spritePath, LoadAssetCallback<Sprite> callback, params AssetLoadOption[] options)
    {
      string[] parts = spritePath.Split(SPRITE_ATLAS_DELIMITERS, 2);
      if(parts.Length == 2)
      {
        this.StartCoroutine(this.LoadSpriteCoroutine(parts[0], parts[1], callback, options));
      }
      else
      {
        this.StartCoroutine(this.LoadSpriteCoroutine(null, spritePath, callback, options));
      }
    }

    public void LoadSpriteAsync(string atlasPath, string spriteName, LoadAssetCallback<Sprite> callback, params AssetLoadOption[] options)
    {
      this.StartCoroutine(this.LoadSpriteCoroutine(atlasPath, spriteName, callback, options));
    }



    /// <summary>
    /// Yields the ResourceRequest so the coroutine resumes once Unity finishes loading. The
    /// callback always runs and receives null when the asset is missing.
    /// </summary>
    protected virtual IEnumerator LoadAssetAsyncCoroutine(string path, Type type, LoadAssetCallback<object> callback, params AssetLoadOption[] options)
    {
      object result = null;

      if(object.Equals(result, null))
      {
        var request = Resources.LoadAsync(path, type);
        yield return request;
        if(request.isDone && request.asset != null)
        {
          result = request.asset;
        }
      }

      if(callback != null)
      {
        callback(result);
      }
    }

    /// <summary>
    /// With an atlas path, this mirrors the synchronous LoadSprite: an atlas lookup, then a name
    /// search through Resources.LoadAll, then one callback with whatever was found, possibly null.
    /// Without an atlas path it delegates to LoadAssetAsync for a plain Sprite.
    /// </summary>
    private IEnumerator LoadSpriteCoroutine(string atlasPath, string spriteName, LoadAssetCallback<Sprite> callback, params AssetLoadOption[] options)
    {
      var result = (Sprite)null;

      if(!string.IsNullOrEmpty(atlasPath))
      {
        if(UnityCapabilities.supportsSpriteAtlases)
        {
          bool isWaiting = true;
          // use the async method
          this.LoadSpriteFromAtlasAsync(atlasPath, spriteName, (sprite) =>
          {
            result = sprite;
            isWaiting = false;
          });
          // The atlas callback clears isWaiting, and WaitWhile rechecks it each frame, so the
          // coroutine pauses until the atlas request completes.
          yield return new WaitWhile(()=>isWaiting);
        }

        if(!result)
        {
          spriteName = spriteName.ToLower();

          // This fallback load is synchronous, so it blocks the frame even though it runs inside
          // the coroutine.
          var allSprites = Resources.LoadAll<Sprite>(atlasPath);
          if(allSprites != null)
          {
            for(int i = 0, counti = allSprites.Length; i < counti; ++i)
            {
              var nextSprite = allSprites[i];
              if(nextSprite && nextSprite.name.ToLower() == spriteName)
              {
                result = nextSprite;
                break;
              }
            }
          }
        }

        if(callback != null)
        {
          callback(result);
        }
      }
      else
      {
        this.LoadAssetAsync(spriteName, typeof(Sprite), (asset) =>
        {
          if(callback != null)
          {
            callback(asset as Sprite);
          }
        }, options);
      }
    }

    /// <summary>
    /// Tries to load a sprite from a Sprite Atlas using the 2017.2 API via reflection.
    /// </summary>
    /// <param name="atlasPath">The path to the SpriteAtlas so it can be loaded with the AssetLoader.</param>
    /// <param name="spriteName">The name of the sprite to load from the atlas.</param>
    /// <returns></returns>
    private Sprite LoadSpriteFromAtlas(string atlasPath, string spriteName)
    {
      // try to cache the reflections 
      if(this.spriteAtlasType == null)
      {
        this.spriteAtlasType = KoReflectionTools.GetTypeByName("UnityEngine.U2D.SpriteAtlas", false);
        this.getSpriteMethod = this.spriteAtlasType.GetMethod("GetSprite", BindingFlags.Instance|BindingFlags.Public);
      }
      // The atlas is loaded through LoadAsset, so a missing atlas comes back null here. GetSprite
      // receives the sprite name as its only argument.
      var atlas = this.LoadAsset(atlasPath, this.spriteAtlasType);
      if(atlas != null)
      {
        return this.getSpriteMethod.Invoke(atlas, new[]{spriteName}) as Sprite;
      }
      return null;
    }

    private void LoadSpriteFromAtlasAsync(string atlasPath, string spriteName, Action<Sprite> callback)
    {
      // try to cache the reflections 
      if(this.spriteAtlasType == null)
      {
        this.spriteAtlasType = KoReflectionTools.GetTypeByName("UnityEngine.U2D.SpriteAtlas", false);
        this.getSpriteMethod = this.spriteAtlasType.GetMethod("GetSprite", BindingFlags.Instance|BindingFlags.Public);
      }
      // Reuses LoadAssetAsync with the reflected atlas type. The sprite lookup happens inside its
      // callback, and a null atlas is passed on as a null sprite.
      this.LoadAssetAsync(
        atlasPath, 
        this.spriteAtlasType,
        (atlas)=>
        {
          callback(atlas != null ? this.getSpriteMethod.Invoke(atlas, new[]{spriteName}) as Sprite : null);  
        });
    }

    #endregion

    #region IJsonDataLoader

    /// <summary>
    /// Reports ready whenever a serializer is configured; the path and type are not checked.
    /// </summary>
    public bool CanLoadJson(string path, Type type, params AssetLoadOption[] options)
    {
      return KoTextTools.jsonSerializer != null;
    }

    /// <summary>
    /// The synchronous route loads the path as a TextAsset and deserializes its text into the given
    /// type. A missing asset, empty text, a missing serializer or any thrown exception yields
    /// KoAssetLoader's fallback for the type instead.
    /// </summary>
    public virtual object LoadJsonData(string path, Type type, params AssetLoadOption[] options)
    {
      object result = null;

      try
      {
        if(KoTextTools.jsonSerializer != null)
        {
          string jsonSource = null;

          if(string.IsNullOrEmpty(jsonSource))
          {
            var textAsset = this.LoadAsset(path, typeof(TextAsset), options) as TextAsset;
            if(textAsset)
            {
              jsonSource = textAsset.text;
            }  
          }

          if(!string.IsNullOrEmpty(jsonSource))
          {
            result = KoTextTools.jsonSerializer.Deserialize(jsonSource, type);
          }
          else
          {
            result = KoAssetLoader.GetFallback(type, options);
          }  
        }
        else
        {
          KoLogger.LogError("[KoUnityAssetLoader] There is no IJsonSerializer provided in KoTextTools.");
          result = KoAssetLoader.GetFallback(type, options);
        }
      }
      catch(Exception e)
      {
        KoLogger.LogException(e);
        result = KoAssetLoader.GetFallback(type, options);
      }

      return result;
    }

    /// <summary>
    /// Takes the threaded route only while the worker is running. Otherwise it uses LoadJsonData
    /// and invokes the callback before returning; with no callback that route does nothing.
    /// </summary>
    public virtual void LoadJsonDataAsync(string path, Type type, LoadAssetCallback<object> callback, params AssetLoadOption[] options)
    {
      if(this.jsonThread != null && this.jsonThread.IsAlive && this.helperThreadAlive)
      {
        this.LoadAssetAsync(
          path, 
          typeof(TextAsset), 
          (asset) =>
          {
            var textAsset = asset as TextAsset;
            // Runs in the LoadAssetAsync coroutine on the main thread. A missing TextAsset becomes
            // null text, which ParseJsonDataAsync answers at once with the fallback.
            this.ParseJsonDataAsync((textAsset) ? textAsset.text : null, type, callback, options);
          }, 
          options);
      }
      else if(callback != null)
      {
        callback(this.LoadJsonData(path, type, options));
      }
    }

    /// <summary>
    /// Queues non-empty text for the worker thread. The fallback is computed here, on the calling
    /// thread, and carried in the task, so the worker never calls KoAssetLoader. Empty text skips
    /// the queue and gets the fallback straight away.
    /// </summary>
    protected void ParseJsonDataAsync(string jsonSource, Type type, LoadAssetCallback<object> callback, AssetLoadOption[] options)
    {
      if(!string.IsNullOrEmpty(jsonSource))
      {
        lock(this.jsonQueueMutex)
        {
          this.pendingJsonTasks.Enqueue(
            new DeserializeJsonTask
            {
              jsonSource = jsonSource,
              callback = callback,
              deserializeType = type,
              fallback = KoAssetLoader.GetFallback(type, options)
            });
        }
      }
      else if(callback != null)
      {
        callback(KoAssetLoader.GetFallback(type, options));
      }
    }

    /// <summary>
    /// Tasks move between the queues by value, so the worker fills result on its own copy and
    /// enqueues that copy. The callback is stored as a plain Delegate, so Heartbeat calls it with
    /// DynamicInvoke.
    /// </summary>
    protected struct DeserializeJsonTask
    {
      public string jsonSource;
      public Delegate callback;
      public Type deserializeType;
      public object result;
      public object fallback;
    }

    #endregion

    /// <summary>
    /// Delivers at most one completed task per pass, about every 0.1 seconds, so ten queued results
    /// take roughly a second to reach all their callbacks.
    /// </summary>
    private IEnumerator Heartbeat()
    {
      var waitForHeartbeat = new WaitForSeconds(0.1f);
      while(true)
      {
        var task = default(DeserializeJsonTask);
        
        lock(this.jsonQueueMutex)
        {
          if(this.completedJsonTasks.Count > 0)
          {
            task = this.completedJsonTasks.Dequeue();
          }
        }

        // A dequeued task always has a non-null jsonSource, so comparing against default tells an
        // empty queue apart from a real task. Callback exceptions are logged, so one failing
        // callback does not end the loop.
        if(!task.Equals(default(DeserializeJsonTask)) && task.callback != null)
        {
          try
          {
            task.callback.DynamicInvoke(task.result);
          }
          catch(Exception e)
          {
            KoLogger.LogException(e);
          }
        }

        yield return waitForHeartbeat;
      }
    }

    /// <summary>
    /// Polls pendingJsonTasks about every 10 ms and deserializes at most one task per pass, outside
    /// the lock, before pushing it to completedJsonTasks. A deserialization failure substitutes the
    /// task's precomputed fallback. Without a serializer the loop only sleeps.
    /// </summary>
    private void JsonDeserializerThread()
    {
      while(this.helperThreadAlive)
      {
        try
        {
          if(KoTextTools.jsonSerializer != null)
          {
            var task = default(DeserializeJsonTask);  
            lock(this.jsonQueueMutex)
            {
              if(this.pendingJsonTasks.Count > 0)
              {
                task = this.pendingJsonTasks.Dequeue();
              }
            }

            if(!task.Equals(default(DeserializeJsonTask)))
            {
              try
              {
                task.result = KoTextTools.jsonSerializer.Deserialize(task.jsonSource, task.deserializeType);
              }
              catch
              {
                task.result = task.fallback;
              }

              lock(this.jsonQueueMutex)
              {
                this.completedJsonTasks.Enqueue(task);
              }
            }
          }
        }
        finally
        {
          // always sleep the thread because Unity likes to dispose this class all the damn time
          Thread.Sleep(10);
        }
      }
    }
  }
}
