using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;
using PhotonHashTable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Owns the player's loadout. After each login, once the user data, the profiles and the inventory
/// are in, it puts on the loadout saved in the user data, keeping only owned items; a type with no
/// valid saved item stays empty, except the weapon and the tombstone, which get the first owned
/// one. The loadout is then pushed to the Photon player and IsInitialized set.
/// </summary>
public static class EquipmentManager
{
    /// <summary>
    /// The user data key and the Photon player property that hold CurrentLoadout.
    /// </summary>
    private const string LoadoutKey = "CurrentLoadout";

    private static readonly PlayerLoadout _loadout = new PlayerLoadout();
    private static Dictionary<string, string> _savedLoadout;
    private static bool _userDataFetched;

    public static ILoadout Loadout
    {
        get { return _loadout; }
    }

    public static bool IsInitialized { get; private set; }

    /// <summary>
    /// Raised when Loadout changes.
    /// </summary>
    public static event Action LoadoutChanged;

    /// <summary>
    /// The loadout as JSON: each equippable type with the id of its item, null when empty.
    /// </summary>
    public static string CurrentLoadout
    {
        get
        {
            return JsonWrapper.SerializeObject(PlayerLoadout.EquippableTypes.ToDictionary(type => type.ToString(),
                type => _loadout.Get(type) == null ? null : _loadout.Get(type).GameItemId));
        }
    }

    public static void Init()
    {
        IsInitialized = false;
        LoginManager.UserLoginSucceeded -= OnUserLoginSucceeded;
        UserManager.CustomDataFetchSucceeded -= OnCustomDataFetched;
        ProfileManager.Instance.LoadProfilesCompleted -= TryInitialize;
        UserInventoryManager.FetchInventorySucceeded -= TryInitialize;
        _loadout.LoadoutChanged -= RaiseLoadoutChanged;

        LoginManager.UserLoginSucceeded += OnUserLoginSucceeded;
        UserManager.CustomDataFetchSucceeded += OnCustomDataFetched;
        ProfileManager.Instance.LoadProfilesCompleted += TryInitialize;
        UserInventoryManager.FetchInventorySucceeded += TryInitialize;
        _loadout.LoadoutChanged += RaiseLoadoutChanged;
    }

    public static void Save()
    {
        UserManager.UpdateUserCustomData(new Dictionary<string, string> { { LoadoutKey, CurrentLoadout } }, false, true);
    }

    public static void UpdatePhotonPlayerLoadoutProperties()
    {
        PhotonNetwork.player.SetCustomProperties(new PhotonHashTable { { LoadoutKey, CurrentLoadout } });
    }

    private static void OnUserLoginSucceeded(string playFabId)
    {
        IsInitialized = false;
        _userDataFetched = false;
        _savedLoadout = null;
    }

    private static void OnCustomDataFetched(Dictionary<string, string> data)
    {
        string savedLoadout;
        _savedLoadout = data.TryGetValue(LoadoutKey, out savedLoadout) && !string.IsNullOrEmpty(savedLoadout)
            ? JsonWrapper.DeserializeObject<Dictionary<string, string>>(savedLoadout) : null;
        _userDataFetched = true;
        TryInitialize();
    }

    private static void TryInitialize()
    {
        if (IsInitialized || !_userDataFetched || !ProfileManager.Instance.HasPopulated || !UserInventoryManager.IsFullyLoaded)
        {
            return;
        }

        var loadout = new PlayerLoadout();
        foreach (Constants.ItemType type in PlayerLoadout.EquippableTypes)
        {
            string savedId;
            if (_savedLoadout != null && _savedLoadout.TryGetValue(type.ToString(), out savedId) && IsValidSavedItem(type, savedId))
            {
                // An empty type's id finds no catalog profile, so the type keeps its empty start.
                loadout.TrySet(ProfileManager.Instance.GetProfile<BaseProfile>(savedId), false);
            }
            else if (type == Constants.ItemType.weapon || type == Constants.ItemType.tombstone)
            {
                loadout.TrySet(ProfileManager.Instance.GetProfilesByType(type).Where(profile => profile.IsOwned)
                    .OrderBy(profile => profile.SortOrder).FirstOrDefault(), false);
            }
        }
        _loadout.Set(loadout, true);

        IsInitialized = true;
        UpdatePhotonPlayerLoadoutProperties();
    }

    /// <summary>
    /// Empty (null or the type's None profile), or an owned item of that type.
    /// </summary>
    private static bool IsValidSavedItem(Constants.ItemType type, string gameItemId)
    {
        BaseProfile empty = PlayerLoadout.EmptyProfile(type);
        if (gameItemId == null || (empty != null && empty.GameItemId == gameItemId))
        {
            return true;
        }
        BaseProfile profile = ProfileManager.Instance.GetProfile<BaseProfile>(gameItemId);
        return profile != null && profile.ProfileType == type && profile.IsOwned;
    }

    private static void RaiseLoadoutChanged()
    {
        LoadoutChanged?.Invoke();
    }
}
