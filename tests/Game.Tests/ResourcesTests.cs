/*
 * Checks which loads the SkyVuResources singleton serves from a patched bundle and which it leaves
 * to Resources. Each bundle test writes a JSON container under DataPath and wraps it in a patch
 * (WritePatch). It then pushes the patch with its own AssetBundleManager (Push) and loads through
 * the singleton (LoadFromBundle), in that order, since a path only reaches a bundle after a patch
 * that maps it has been pushed. The later facts log in before fetching remote files for the news
 * plate. The last fact checks PrefabManager lookups by game item id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ResourcesTests : TestWorld
    {
        /// <summary>
        /// Runs before every fact, because xUnit builds a new instance per fact, so each fact
        /// starts from a reset title rather than one left behind by an earlier fact.
        /// </summary>
        public ResourcesTests()
        {
            PlayFabTitle.Reset();
        }

        /// <summary>Writes a bundle container whose "patch mapping" lists the given paths; returns its patch.</summary>
        private SkyVuPatch WritePatch(string fileName, int gameVersion, string mapping, string serverAddress)
        {
            // The container is an object whose assets key maps asset paths to entries. The mapping
            // entry's text lists the mapped paths one per line, as the newline-separated pair in
            // the second fact shows.
            var assets = new JObject();
            // A null mapping writes no mapping entry, which gives a patch that maps no path. The
            // third fact relies on this for its unmapped patch.
            if (mapping != null)
            {
                assets["patch mapping"] = new JObject { ["text"] = mapping };
            }
            // Every container holds a settings asset with a server address of its own, so
            // ServerAddress on the loaded asset tells which bundle served it.
            assets["Settings/Api"] = new JObject { ["type"] = "APIConnectionSettings", ["fields"] = new JObject { ["_serverAddress"] = serverAddress } };
            Directory.CreateDirectory(DataPath);
            string file = Path.Combine(DataPath, fileName);
            File.WriteAllText(file, new JObject { ["assets"] = assets }.ToString());
            // The patch reaches the file through a file URI, and GameVersion orders patches: 101
            // is out of date next to 102.
            return SkyVuPatch.FromURL(new PatchEntity { PatchLocation = new Uri(file).AbsoluteUri, GameVersion = gameVersion }, DataPath);
        }

        private static AssetBundleManager Push(SkyVuPatch patch)
        {
            var manager = new AssetBundleManager(patch);
            // LoadFromCacheOrDownload keys its cache by URL and version, so bundles written to
            // different files or versions load separately.
            WWW www = WWW.LoadFromCacheOrDownload(patch.DownloadURL, patch.Version);
            // The manager is returned so facts can read its IsDone, Error and ActiveDispose after
            // loading.
            SkyVuResources.Instance.PushAssetBundle(patch, www.assetBundle, manager);
            return manager;
        }

        private static APIConnectionSettings LoadFromBundle(string path)
        {
            ResourceHandle<APIConnectionSettings> handle = SkyVuResources.Instance.LoadAsync<APIConnectionSettings>(path);
            // The handle type shows the path was routed to a bundle rather than to Resources.
            Assert.IsType<BundleResourceHandle<APIConnectionSettings>>(handle);
            // Bundle loads complete over frames, so the host runs frames until the handle is done
            // and fails the fact at the limit of 100.
            Assert.True(UnityHost.RunUntil(() => handle.isDone, 100));
            return handle.Resource;
        }

        [Fact]
        public void MappedPathLoadsFromItsBundleAndOtherPathsFromResources()
        {
            // Only Settings/Api is mapped, so Icons/Cannon must come from Resources through a
            // handle that is already done.
            Push(WritePatch("settings_1.bundle", 101, "Settings/Api", "patched.example"));

            APIConnectionSettings patched = LoadFromBundle("Settings/Api");
            ResourceHandle<Sprite> icon = SkyVuResources.Instance.LoadAsync<Sprite>("Icons/Cannon");

            Assert.Equal("patched.example", patched.ServerAddress);
            // Once the asset is loaded, the synchronous Load returns the same instance, and
            // LoadAll on its folder returns only the bundled asset.
            Assert.Same(patched, SkyVuResources.Instance.Load<APIConnectionSettings>("Settings/Api"));
            Assert.Equal(new UnityEngine.Object[] { patched }, SkyVuResources.Instance.LoadAll("Settings"));
            Assert.IsType<DefaultResourceHandle<Sprite>>(icon);
            Assert.True(icon.isDone);
            Assert.Same(Resources.Load<Sprite>("Icons/Cannon"), icon.Resource);
        }

        [Fact]
        public void EmptyKeyWarnsAndMissingBundleAssetFallsBackToResourcesForGood()
        {
            // Icons/Cannon is mapped here, but the container holds no asset for it, so loading it
            // must fall back.
            Push(WritePatch("settings_1.bundle", 101, "Settings/Api\nIcons/Cannon", "patched.example"));
            LoadFromBundle("Settings/Api");
            var warnings = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Warning) warnings.Add(text); };
            Application.logMessageReceived += log;

            // An empty path counts as a null identifier: the result is null and a warning is
            // logged.
            Sprite empty = SkyVuResources.Instance.Load<Sprite>("");
            Sprite cannon = SkyVuResources.Instance.Load<Sprite>("Icons/Cannon");
            // After the failed bundle lookup, later async loads of that path go straight to
            // Resources, as the default handle type shows.
            ResourceHandle<Sprite> again = SkyVuResources.Instance.LoadAsync<Sprite>("Icons/Cannon");
            Application.logMessageReceived -= log;

            Assert.Null(empty);
            Assert.Contains("Tried to load a resource with a null identifier", warnings);
            Assert.Same(Resources.Load<Sprite>("Icons/Cannon"), cannon);
            Assert.IsType<DefaultResourceHandle<Sprite>>(again);
        }

        [Fact]
        public void LaterPatchServesTheAssetsItMapsBetweenBeginAndFinishLoading()
        {
            SkyVuPatch older = WritePatch("settings_1.bundle", 101, "Settings/Api", "older.example");
            SkyVuPatch newer = WritePatch("settings_2.bundle", 102, "Settings/Api", "newer.example");
            SkyVuPatch unmapped = WritePatch("other_3.bundle", 103, null, "unmapped.example");

            // OutOfDate compares game versions: 101 is out of date against 102, and 102 is not out
            // of date against 101.
            Assert.True(older.OutOfDate(newer));
            Assert.False(newer.OutOfDate(older));
            AssetBundleManager olderManager = Push(older);
            AssetBundleManager newerManager = Push(newer);
            Push(unmapped);
            // Between BeginLoading and FinishLoading the path is served by the latest patch that
            // maps it. Patch 103 is the newest but maps nothing, so it is passed over.
            SkyVuResources.Instance.BeginLoading();
            APIConnectionSettings settings = LoadFromBundle("Settings/Api");
            SkyVuResources.Instance.FinishLoading();

            Assert.Equal("newer.example", settings.ServerAddress);
            // Both mapping managers are marked for disposal once loading finishes.
            Assert.True(olderManager.ActiveDispose && newerManager.ActiveDispose);
        }

        [Fact]
        public void FailedBundleDownloadEndsTheLoadsWithNoAssetAndTellsItsError()
        {
            SkyVuPatch patch = WritePatch("settings_1.bundle", 101, "Settings/Api", "patched.example");
            AssetBundleManager manager = Push(patch);
            // Deleting the file after the push makes the bundle fail to open when the first load
            // needs it.
            File.Delete(new Uri(patch.DownloadURL).LocalPath);

            ResourceHandle<APIConnectionSettings> handle = SkyVuResources.Instance.LoadAsync<APIConnectionSettings>("Settings/Api");
            // The manager's own untyped load must end the same way, with no asset.
            ResourceHandle<UnityEngine.Object> untyped = manager.LoadAsync("Settings/Api", typeof(APIConnectionSettings));

            Assert.True(UnityHost.RunUntil(() => handle.isDone && untyped.isDone, 100));
            Assert.Null(handle.Resource);
            Assert.Null(untyped.Resource);
            Assert.True(manager.IsDone);
            Assert.StartsWith("Couldn't open file", manager.Error);
        }

        private static void LogIn()
        {
            PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
            new PlayFabLogin().LoginSeamlessly(true);
            // Remote file fetches need a logged-in client, so login is awaited up to a limit of
            // 10.
            Assert.True(UnityHost.RunUntil(PlayFabClientAPI.IsClientLoggedIn, 10));
        }

        [Fact]
        public void NewsPlateShowsTheImageFetchedByItsFileId()
        {
            LogIn();
            var plateObject = new GameObject("NewsPlate");
            UINewsPlate plate = plateObject.AddComponent<UINewsPlate>();
            var overlay = new GameObject("Loading");
            var image = new GameObject("Image").AddComponent<UnityEngine.UI.Image>();
            SetField(plate, "_loadingOverlay", overlay);
            SetField(plate, "_messageText", new GameObject("Message").AddComponent<TMPro.TextMeshProUGUI>());
            SetField(plate, "_image", image);

            // The news body is JSON whose ImageFileId names the remote file. The loading overlay
            // stays shown until that image has been applied.
            plate.Populate(new TitleNewsData("Welcome", "{\"Message\": \"Hi\", \"ImageFileId\": \"news/welcome.png\"}", DateTime.UtcNow));
            Assert.True(overlay.activeSelf);
            Assert.True(UnityHost.RunUntil(() => !overlay.activeSelf, 100));

            // welcome.png is 8x4 pixels: the texture was sized from the downloaded bytes.
            Assert.Equal(8, image.sprite.texture.width);
            Assert.Equal(4, image.sprite.texture.height);
        }

        [Fact]
        public void UnknownRemoteFileIdFails()
        {
            LogIn();
            string failedId = null, error = null;
            bool fetched = false;
            Action<string, byte[]> onFetched = (id, bytes) => fetched = true;
            Action<string, string> onFailed = (id, message) => { failedId = id; error = message; };
            RemoteFileManager.FileFetched += onFetched;
            RemoteFileManager.FileFetchFailed += onFailed;

            RemoteFileManager.FetchFile("news/missing.png");
            // The wait's result is not asserted: the assertions below tell a failure apart from a
            // fetch or a timeout.
            UnityHost.RunUntil(() => failedId != null || fetched, 100);
            // The static events are unsubscribed before asserting, so this fact's handlers do not
            // fire in later facts.
            RemoteFileManager.FileFetched -= onFetched;
            RemoteFileManager.FileFetchFailed -= onFailed;

            Assert.False(fetched);
            Assert.Equal("news/missing.png", failedId);
            Assert.NotNull(error);
        }

        [Fact]
        public void PrefabIsFoundByItsGameItemIdAndAnUnknownIdGivesNothing()
        {
            var cannon = new GameObject("Cannon");
            Rigidbody body = cannon.AddComponent<Rigidbody>();
            var managerObject = new GameObject("PrefabManager");
            // The object stays inactive while the prefab list is set, so the manager's startup
            // runs at SetActive(true) with the list already in place.
            managerObject.SetActive(false);
            PrefabManager manager = managerObject.AddComponent<PrefabManager>();
            SetField(manager, "_prefabs", new List<PrefabManager.PrefabDetails> { new PrefabManager.PrefabDetails { gameItemId = "cannon", go = cannon } });
            managerObject.SetActive(true);

            Assert.Same(cannon, PrefabManager.Instance.GetPrefab("cannon"));
            Assert.Same(body, PrefabManager.Instance.GetGenericPrefab<Rigidbody>("cannon"));
            // An unknown id gives null from both the GameObject lookup and the component lookup.
            Assert.Null(PrefabManager.Instance.GetPrefab("hammer"));
            Assert.Null(PrefabManager.Instance.GetGenericPrefab<Rigidbody>("hammer"));
        }
    }
}
