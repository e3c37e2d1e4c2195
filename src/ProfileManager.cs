/*
 * Builds and caches item profiles from the game item catalog, which is fetched through a network
 * proxy. Each successful login starts a fetch. On success, HandleGameItemsPopulated rebuilds every
 * per-type dictionary and a combined map keyed by game item id, loading bundles last. It then sets
 * HasPopulated and raises LoadProfilesCompleted. A failed fetch schedules a retry after a fixed
 * delay, and lookups return null for empty or unknown ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Utils;

// This handles loading profiles data from remote datasources and then caching them locally for easy use during play
public class ProfileManager : SelfInstantiatingSingleton<ProfileManager> {
    private const string ENEMY_DEFAULT_PREFAB_NAME = "huggable_basic_AI";
    private const float ENEMY_DEFAULT_FORWARD_SPEED = 3.5f;
    public const string DEFAULT_LABEL = "default";
    public const string AUGMENT_PAGE_DEFAULT_LABEL = "apg00";

    /// <summary>
    /// Seconds to wait before asking the proxy again after a failed fetch. Each failure schedules
    /// one retry, so repeated failures keep retrying at this interval.
    /// </summary>
    private const float RETRY_AFTER_SECONDS = 30.0f;

    /// <summary>
    /// Per-type maps keyed by game item id. ClearDictionaries replaces them with new instances, so
    /// a reference taken before a rebuild keeps the old contents. Weapons, Helmets, Faces, Ears,
    /// Eyes and ShellSkins always begin with their "no item" placeholder.
    /// </summary>
    public Dictionary<string, WeaponProfile> Weapons { get; private set; }
    public Dictionary<string, HelmetProfile> Helmets { get; private set; }
    public Dictionary<string, FaceProfile> Faces { get; private set; }
    public Dictionary<string, EarsProfile> Ears { get; private set; }
    public Dictionary<string, EyesProfile> Eyes { get; private set; }
    public Dictionary<string, BagProfile> Bags { get; private set; }
    public Dictionary<string, HealthPickupProfile> HealthPickups { get; private set; }
    public Dictionary<string, IAPProfile> IAPProfiles { get; private set; }
    public Dictionary<string, TombstoneProfile> Tombstones { get; private set; }
    public Dictionary<string, LootBoxProfile> LootBoxes { get; private set; }
    public Dictionary<string, ShellProfile> ShellSkins { get; private set; }
    public Dictionary<string, BundleProfile> Bundles { get; private set; }
    /// <summary>
    /// Set to true after the first completed load and never reset in this class, even while a later
    /// fetch is rebuilding the maps.
    /// </summary>
    public bool HasPopulated { get; private set; }

    /// <summary>
    /// Returns a shallow copy so callers cannot change the cached list. _allGameItems stays null
    /// until the first successful fetch, so reading this earlier throws ArgumentNullException.
    /// </summary>
    public List<GameItem> AllGameItems {
        get { return new List<GameItem>(_allGameItems); }
    }

    /// <summary>
    /// Holds every profile that went through LoadProfile. The static placeholders and bundle
    /// profiles never enter this map, so GetProfile and GetProfilesByType cannot return them.
    /// </summary>
    private Dictionary<string, BaseProfile> _allProfilesByGameItemId;
    private List<GameItem> _allGameItems;

    private RarityToColorList _rarityToColorList;

    /// <summary>
    /// Shared placeholder profiles built from GameItem.NoGameItem for each slot type.
    /// ClearDictionaries re-inserts them under their own GameItemId on every rebuild.
    /// </summary>
    public static readonly ShellProfile NoShellProfile =
        new ShellProfile(GameItem.NoGameItem(Constants.ItemType.shellSkin));
    public static readonly WeaponProfile NoWeaponProfile =
        new WeaponProfile(GameItem.NoGameItem(Constants.ItemType.weapon));
    public static readonly HelmetProfile NoHelmetProfile =
        new HelmetProfile(GameItem.NoGameItem(Constants.ItemType.helmet));
    public static readonly FaceProfile NoFaceProfile =
        new FaceProfile(GameItem.NoGameItem(Constants.ItemType.face));
    public static readonly EarsProfile NoEarsProfile =
        new EarsProfile(GameItem.NoGameItem(Constants.ItemType.ears));
    public static readonly EyesProfile NoEyesProfile =
        new EyesProfile(GameItem.NoGameItem(Constants.ItemType.eyes));

    // The game item network proxy object
    private NetworkGameItemProxy _gameItemProxy = new PlayFabGameItemProxy();

    /// <summary>
    /// Private backing events with explicit public accessors. They are invoked only inside this
    /// class, after a null check.
    /// </summary>
    private event Action _loadProfilesCompleted;
    public event Action LoadProfilesCompleted {
        add { _loadProfilesCompleted += value; }
        remove { _loadProfilesCompleted -= value; }
    }

    private event Action<List<GameItem>> _gameItemsPopulated;
    public event Action<List<GameItem>> GameItemsPopulated {
        add { _gameItemsPopulated += value; }
        remove { _gameItemsPopulated -= value; }
    }

    /// <summary>
    /// Resets the maps first so getters work before any catalog arrives. Then it wires the proxy
    /// callbacks and the login hook, so every successful login triggers a full refetch and rebuild.
    /// </summary>
    public ProfileManager() : base() {
        ClearDictionaries();

        _gameItemProxy.FetchGameItemsSucceeded += HandleGameItemsPopulated;
        _gameItemProxy.FetchGameItemsFailed += OnFetchGameItemsFailed;
        LoginManager.UserLoginSucceeded += FetchProfiles;
    }

    /// <summary>
    /// The player id is not used, because the whole catalog is fetched regardless of who logged in.
    /// </summary>
    private void FetchProfiles(string playFabId) {
        _gameItemProxy.FetchAllGameItems();
    }

    // Profile Getters
    public BaseProfile GetUnknownProfile(string label) {
        // Searches the combined map, so placeholders and bundles are not found here.
        return GetProfile<BaseProfile>(label);
    }

    /// <summary>
    /// Supports only six types. Any other type, including bag, bundle or shellSkin, throws
    /// ArgumentException.
    /// </summary>
    public BaseProfile GetUnknownProfile(string label, Constants.ItemType type) {
        switch (type) {
            case Constants.ItemType.weapon:
                return GetProfileFromContainer(label, Weapons);
            case Constants.ItemType.helmet:
                return GetProfileFromContainer(label, Helmets);
            case Constants.ItemType.face:
                return GetProfileFromContainer(label, Faces);
            case Constants.ItemType.ears:
                return GetProfileFromContainer(label, Ears);
            case Constants.ItemType.eyes:
                return GetProfileFromContainer(label, Eyes);
            case Constants.ItemType.tombstone:
                return GetProfileFromContainer(label, Tombstones);
            default:
                throw new ArgumentException($"Unknown item type: {type}");
        }
    }

    /// <summary>
    /// Scans the combined map on every call and builds a new list each time.
    /// </summary>
    public List<BaseProfile> GetProfilesByType(Constants.ItemType type) {
        return _allProfilesByGameItemId.Values.Where(profile => profile.ProfileType == type).ToList();
    }

    /// <summary>
    /// The "as T" cast yields null when the id exists but belongs to another type. For example,
    /// GetProfile&lt;WeaponProfile&gt; with a helmet's id returns null.
    /// </summary>
    public T GetProfile<T>(string label) where T : BaseProfile {
        return GetProfileFromContainer(label, _allProfilesByGameItemId) as T;
    }

    public List<WeaponProfile> GetWeaponProfiles() {
        return Weapons.Values.ToList();
    }

    public WeaponProfile GetWeaponProfile(string label) {
        return GetProfileFromContainer(label, Weapons);
    }

    public List<HelmetProfile> GetHelmetProfiles() {
        return Helmets.Values.ToList();
    }

    public HelmetProfile GetHelmetProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, Helmets);
    }

    public FaceProfile GetFaceProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, Faces);
    }

    public EarsProfile GetEarsProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, Ears);
    }

    public EyesProfile GetEyesProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, Eyes);
    }

    public ShellProfile GetShellSkinProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, ShellSkins);
    }

    public List<BagProfile> GetBagProfiles() {
        return Bags.Values.ToList();
    }

    public BagProfile GetBagProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, Bags);
    }


    public HealthPickupProfile GetHealthPickupProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, HealthPickups);
    }

    public IAPProfile GetIAPProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, IAPProfiles);
    }

    public TombstoneProfile GetTombstoneProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, Tombstones);
    }

    public List<TombstoneProfile> GetTombstoneProfiles() {
        return Tombstones.Values.ToList();
    }

    public LootBoxProfile GetLootBoxProfile(string gameItemId) {
        return GetProfileFromContainer(gameItemId, LootBoxes);
    }

    /// <summary>
    /// Looks up the bundle whose id comes from config. Returns null when no bundle has that id.
    /// </summary>
    public BundleProfile GetFeaturedDLC() {
        BundleProfile result;
        Bundles.TryGetValue(ConfigDataManager.GetConfigDataString(Enums.ConfigDataKeys.dlcBundleToFeature),
            out result);
        return result;
    }

    public BundleProfile GetDLCBundleByAppId(uint appId) {
        // When nothing matches, FirstOrDefault yields a default KeyValuePair whose Value is null.
        // If several bundles share the app id, the first in dictionary enumeration order wins.
        return Bundles.FirstOrDefault(bundle => bundle.Value.DLCAppId == appId).Value;
    }

    /// <summary>
    /// Empty or null ids return null early, because Dictionary.TryGetValue throws on a null key.
    /// </summary>
    private T GetProfileFromContainer<T>(string gameItemId, Dictionary<string, T> container) where T : BaseProfile {
        if(String.IsNullOrEmpty(gameItemId)) {
            return null;
        }

        T profile = null;
        container.TryGetValue(gameItemId, out profile);
        return profile;
    }

    private void OnFetchGameItemsFailed(string error) {
        // Schedules one delayed refetch for each failure reported by the proxy.
        RunnerObject.RunCoroutine(FetchGameItemsAfterDelay, true);
    }

    /// <summary>
    /// The retried fetch reports through the same success and failure handlers, so a further
    /// failure schedules another retry.
    /// </summary>
    private IEnumerator FetchGameItemsAfterDelay() {
        yield return new WaitForSeconds(RETRY_AFTER_SECONDS);
        _gameItemProxy.FetchAllGameItems();
    }

    /// <summary>
    /// Creates fresh dictionaries instead of clearing the old ones. Because placeholders are
    /// inserted first, a catalog item sharing a placeholder's GameItemId is rejected as a duplicate
    /// by HaveNotAddedProfile.
    /// </summary>
    private void ClearDictionaries() {
        // special None Profiles
        Weapons = new Dictionary<string, WeaponProfile>();
        Weapons.Add(NoWeaponProfile.GameItemId, NoWeaponProfile);
        Helmets = new Dictionary<string, HelmetProfile>();
        Helmets.Add(NoHelmetProfile.GameItemId, NoHelmetProfile);
        Faces = new Dictionary<string, FaceProfile>();
        Faces.Add(NoFaceProfile.GameItemId, NoFaceProfile);
        Ears = new Dictionary<string, EarsProfile>();
        Ears.Add(NoEarsProfile.GameItemId, NoEarsProfile);
        Eyes = new Dictionary<string, EyesProfile>();
        Eyes.Add(NoEyesProfile.GameItemId, NoEyesProfile);
        Bags = new Dictionary<string, BagProfile>();
        HealthPickups = new Dictionary<string, HealthPickupProfile>();
        IAPProfiles = new Dictionary<string, IAPProfile>();
        Tombstones = new Dictionary<string, TombstoneProfile>();
        LootBoxes = new Dictionary<string, LootBoxProfile>();
        ShellSkins = new Dictionary<string, ShellProfile>();
        ShellSkins.Add(NoShellProfile.GameItemId, NoShellProfile);
        Bundles = new Dictionary<string, BundleProfile>();
        _allProfilesByGameItemId = new Dictionary<string, BaseProfile>();
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws ArgumentException for a type string not in ItemType,
    /// which stops the rebuild partway through. A known type with no case here gets a loader
    /// returning null, so that item is skipped.
    /// </summary>
    private Func<GameItem, BaseProfile> ProfileLoadMethodFromType(string gameItemType) {
        switch ((Constants.ItemType) Enum.Parse(typeof(Constants.ItemType), gameItemType)) {
            case Constants.ItemType.weapon:
                return LoadWeaponProfile;
            case Constants.ItemType.helmet:
                return LoadHelmet;
            case Constants.ItemType.bag:
                return LoadBag;
            case Constants.ItemType.healthPickup:
                return LoadHealthPickup;
            case Constants.ItemType.tombstone:
                return LoadTombstone;
            case Constants.ItemType.lootbox:
                return LoadLootBox;
            case Constants.ItemType.shellSkin:
                return LoadShellSkin;
            case Constants.ItemType.face:
                return LoadFace;
            case Constants.ItemType.ears:
                return LoadEars;
            case Constants.ItemType.eyes:
                return LoadEyes;
            case Constants.ItemType.bundle:
                return LoadBundle;
            case Constants.ItemType.inAppPurchase:
                return LoadIAPProfile;
            default:
                return gameItem => { return null; };
        }
    }

    /// <summary>
    /// Stores the raw list and raises GameItemsPopulated before any profile is built. Listeners of
    /// that event therefore still see the previous maps, or the empty ones from construction.
    /// </summary>
    private void HandleGameItemsPopulated(List<GameItem> gameItems) {
        _allGameItems = gameItems;

        if(_gameItemsPopulated != null) {
            _gameItemsPopulated(gameItems);
        }

        ClearDictionaries();
        List<GameItem> bundles = new List<GameItem>();

        foreach (GameItem gameItem in gameItems) {
            // Compares the item's type string with the enum name to set bundles aside.
            if(gameItem.ItemType == Constants.ItemType.bundle.ToString()) {
                bundles.Add(gameItem);
                continue;
            }

            Func<GameItem, BaseProfile> loadMethod = ProfileLoadMethodFromType(gameItem.ItemType);
            LoadProfile(gameItem, loadMethod);
        }

        // We need bundles to be loaded after all other profiles
        // as they reference those profiles.
        foreach (var bundle in bundles) {
            // Bundles are loaded directly instead of through LoadProfile. As a result, they get no
            // RarityColor and are not added to the combined map.
            LoadBundle(bundle);
        }

        AddNoneProfiles();

        // Set before raising the event, so completion handlers already see true.
        HasPopulated = true;
        
        if(_loadProfilesCompleted != null) {
            _loadProfilesCompleted();
        }
    }

    private void AddNoneProfiles() {
    }

    /// <summary>
    /// Only a non-null profile gets a rarity color and an entry in the combined map. Per-type
    /// duplicate checks do not span types, so two items of different types with the same id both
    /// pass, and the second Add here throws ArgumentException.
    /// </summary>
    private void LoadProfile(GameItem gameItem, Func<GameItem, BaseProfile> loadMethod) {
        BaseProfile profile = loadMethod(gameItem);
      
        if(profile != null) {
            profile.RarityColor = GetColorForRarity(profile.Rarity);
            _allProfilesByGameItemId.Add(gameItem.GameItemId, profile);
        }
    }

    /// <summary>
    /// Loads the RarityToColorList asset from Resources on first use and caches it. The asset must
    /// exist under that name in a Resources folder.
    /// </summary>
    private Color GetColorForRarity(Rarity rarity) {
        if (_rarityToColorList == null)
        {
            _rarityToColorList = Resources.Load<RarityToColorList>("RarityToColorList");
        }
        return _rarityToColorList.GetColorForRarity(rarity);
    }

    /// <summary>
    /// Every loader follows this pattern: build the profile, check it with HaveNotAddedProfile, add
    /// it to its per-type map, and return it so LoadProfile can register it. A rejected profile
    /// returns null.
    /// </summary>
    private BaseProfile LoadWeaponProfile(GameItem gameItem) {
        WeaponProfile profile = new WeaponProfile(gameItem);
        if(HaveNotAddedProfile(Weapons, profile)) {
            Weapons.Add(profile.GameItemId, profile);
            return profile;
        }
        return null;
    }

    private BaseProfile LoadHelmet(GameItem gameItem) {
        HelmetProfile profile = new HelmetProfile(gameItem);
        if (HaveNotAddedProfile(Helmets, profile)) {
            Helmets.Add(gameItem.GameItemId, profile);
            return profile;
        }
        return null;
    }

    private BaseProfile LoadBag(GameItem gameItem) {
        BagProfile profile = new BagProfile(gameItem);
        if (HaveNotAddedProfile(Bags, profile)) {
            Bags.Add(gameItem.GameItemId, profile);
            return profile;
        }
        return null;
    }

    private HealthPickupProfile LoadHealthPickup(GameItem gameItem) {
        HealthPickupProfile profile = new HealthPickupProfile(gameItem);
        if(HaveNotAddedProfile(HealthPickups, profile)) {
            HealthPickups.Add(gameItem.GameItemId, profile);
            return profile;
        }
        return null;
    }

    private IAPProfile LoadIAPProfile(GameItem gameItem) {
        IAPProfile profile = new IAPProfile(gameItem);
        if (HaveNotAddedProfile(IAPProfiles, profile)) {
            IAPProfiles.Add(gameItem.GameItemId, profile);
            return profile;
        }
        return null;
    }

    private TombstoneProfile LoadTombstone(GameItem gameItem) {
        TombstoneProfile profile = new TombstoneProfile(gameItem);
        if (HaveNotAddedProfile(Tombstones, profile)) {
            Tombstones.Add(gameItem.GameItemId, profile);
            return profile;
        }
        return null;
    }

    private LootBoxProfile LoadLootBox(GameItem gameItem) {
        return LoadGameItemProfile(gameItem, LootBoxes);
    }

    private ShellProfile LoadShellSkin(GameItem gameItem) {
        return LoadGameItemProfile(gameItem, ShellSkins);
    }

    private FaceProfile LoadFace(GameItem gameItem) {
        return LoadGameItemProfile(gameItem, Faces);
    }

    private EarsProfile LoadEars(GameItem gameItem) {
        return LoadGameItemProfile(gameItem, Ears);
    }

    private EyesProfile LoadEyes(GameItem gameItem) {
        return LoadGameItemProfile(gameItem, Eyes);
    }

    private BundleProfile LoadBundle(GameItem gameItem) {
        return LoadGameItemProfile(gameItem, Bundles);
    }

    /// <summary>
    /// Activator.CreateInstance needs T to have a public constructor taking a GameItem. Without one
    /// it throws MissingMethodException at runtime.
    /// </summary>
    private T LoadGameItemProfile<T>(GameItem gameItem, Dictionary<string, T> container) where T : BaseProfile {
        T profile = (T) Activator.CreateInstance(typeof(T), gameItem);
        if(HaveNotAddedProfile(container, profile)) {
            container.Add(gameItem.GameItemId, profile);
            return profile;
        }

        return null;
    }

    /// <summary>
    /// Rejects a profile in two cases. The first is when its ReleaseVersion exceeds the running
    /// game version: release 5 on game version 4 is skipped with a warning, while 4 on 4 is kept.
    /// The second is when its id is already in this per-type map, which logs an error.
    /// </summary>
    private bool HaveNotAddedProfile<T>(Dictionary<string, T> dict, BaseProfile profile) {
        if (profile.ReleaseVersion > Snails.GameManager.PhotonNetworkGameVersionNumber) {
            Debug.LogWarningFormat("ProfileManager: Skipping {0} as the release version ({1}) is greater than the current game version ({2})"
                , profile.GameItemId, profile.ReleaseVersion, Snails.GameManager.PhotonNetworkGameVersionNumber);
            return false;
        }
        
        if (dict.ContainsKey(profile.GameItemId)) {
            Debug.LogErrorFormat(
                "ProfileManager: Duplicate game item label, could not add profile {0} catalog", typeof(T).Name);
            return false;
        }
        return true;
    }

}
