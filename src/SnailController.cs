/*
 * Sets up a networked snail once in Start. The local path spawns a camera and keeps movement, and
 * the remote path destroys movement and may later pick an ally or enemy colour. Each path then
 * branches on whether the GameManager has a game mode. Battle setup initialises health and damage,
 * and lobby setup strips them and shows lobby player info. Photon IDs are cached first because
 * IsLocal and the emote filter read only the cache. Afterwards, other code toggles controls, fades
 * materials and shows or hides renderers through the public methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMF;
using DG.Tweening;
using Chimera.Collections.Generic;
using Constants;
using GameModes;
using Features.AdjustableSettings;
using Managers;
using Photon;
using Snails;
using Snails.Multiplayer;
using SnailAssets.Processor;
using TMPro;
using UI.Narration;
using UI.TouchControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

/// <summary>
/// Snail player controller. Handles multiplayer and single-unit snails for both battle and lobby modes
/// </summary>
public class SnailController : Photon.MonoBehaviour, IPlayer
{

    #region PhotonCached
    /// <summary>
    /// Filled by CachePhotonViewInfo in Start; until then they hold 0 and false, so IsLocal and the
    /// emote filter would read those defaults.
    /// </summary>
    int _photonViewIdCached;
    int _photonOwnerIdCached;
    bool _isMineCached;
    #endregion

    [SerializeField]
    Rigidbody _rigidBody;
    [SerializeField]
    MovableController _movable;
    [SerializeField]
    StickyMovableController _stickyMovable;
    [SerializeField]
    EquipmentController _equipmentController;
    [SerializeField]
    DamageableController _damageable;
    [SerializeField]
    TextMeshProUGUI _nameTag;
    [SerializeField]
    Health _health;
    [SerializeField]
    OnDeathController _onDeath;
    [SerializeField]
    HealthBarController _healthBar;
    [SerializeField]
    GameObject _localChildren;
    [SerializeField]
    GameObject _remoteChildren;
    [SerializeField]
    CameraStateController _cameraPrefab;
    [SerializeField]
    List<Renderer> _renderers;
    [SerializeField]
    SphereCollider _collider;
    [SerializeField]
    GameObject _lockOnCollider;
    [SerializeField]
    NetworkedSnailController _networkedSnail;
    [SerializeField]
    SnailAudioController _snailAudio;
    [SerializeField]
    Transform _orbitCamPosition;
    public Color CurrentTeamColor { get; private set; }
    [SerializeField]
    OrbitCameraPositionPhysicsRespecter _orbitCamPositioner;
    [SerializeField]
    Transform _sniperCamPosition;
    [SerializeField]
    BaseWeapon _weapon;

    /// <summary>
    /// The setters discard any assigned value; both properties read only the cached IDs.
    /// </summary>
    public int PhotonViewId { get { return _photonViewIdCached; } set { } }
    public int PhotonOwnerId { get { return _photonOwnerIdCached; } set { } }
    public bool IsLocal
    {
        // True outside a room, or when the view is owned here or has no owner (cached as ID 0).
        // Example: in a room, a view owned by another player with ID 3 gives false.
        get { return (!PhotonNetwork.inRoom || (photonView != null && (_isMineCached || _photonOwnerIdCached == 0))); }
        set { }
    }
    public Health health
    {
        get { return _health; }
    }

    public bool IsMineCached { get { return _isMineCached; } }
    public bool FreezeFade { get; set; } = false;
    public BaseWeapon Weapon { get { return _weapon; } private set { _weapon = value; } }
    public SphereCollider MovementCollider { get { return _collider; } }
    public List<Renderer> renderers { get { return _renderers; } }
    public CameraStateController Cam { get { return _camera; } }
    public MovableController Movable { get { return _movable; } }
    public NetworkedSnailController NetworkedSnail { get { return _networkedSnail; } }
    public Transform OrbitCamPosition { get { return _orbitCamPosition; } }
    public Transform SniperCamPosition { get { return _sniperCamPosition; } }

    /// <summary>
    /// Reads false and ignores writes while there is no camera, which holds for remote snails
    /// because only SetupLocalSnail creates one.
    /// </summary>
    public bool CameraFrozen
    {
        get
        {
            return _camera != null && _camera.CameraFrozen;
        }

        set
        {
            if (_camera != null)
                _camera.CameraFrozen = value;
        }
    }

    public float FadePercentage { get; private set; }

    /// <summary>
    /// Starts false, so if movement input is already accepted on the first Update, the weapon gets
    /// enabled on that frame.
    /// </summary>
    bool _lastPauseState = false;

    CameraStateController _camera;

    void Start()
    {
        // Fully opaque until Fade is called.
        FadePercentage = 1f;

        //cache some stuff now that we can
        CachePhotonViewInfo();
        

        // The cache must be filled before this branch, because IsLocal reads the cached ownership.
        if (IsLocal)
        {
            SetupLocalSnail();
        }
        else
        {
            SetupRemoteSnail();
        }

        RenameGameObject();

        // Runs after setup; Destroy only takes effect at the end of the frame, so renderers under
        // the child object being destroyed are still collected, and Fade and SetRendererState skip
        // them once they compare equal to null.
        GetRenderers();

        _equipmentController.Init();
        _networkedSnail.Init();
        // Unsubscribed in OnDestroy.
        EmoteBroadcaster.EmoteTriggered += OnEmoteBroadcasted;
    }

    /// <summary>
    /// Enables or disables the local player's weapon whenever the movement input state changes
    /// </summary>
    private void Update()
    {
        if (_isMineCached && Weapon != null)
        {
            // Acts only when the input flag changes, so other code that toggles the weapon between
            // changes is not overridden every frame. Example: a pause flips the flag to false, the
            // weapon is disabled once and stays so until the flag is true again.
            if (Snails.GameManager.AcceptMovementInput != _lastPauseState)
            {
                Weapon.enabled = Snails.GameManager.AcceptMovementInput;
                _lastPauseState = Snails.GameManager.AcceptMovementInput;
            }
        }
    }

    private void OnDestroy()
    {
        EmoteBroadcaster.EmoteTriggered -= OnEmoteBroadcasted;
        // A remote snail destroyed before the match starts must not be set up when it starts.
        if (GameManager.IsInstantiated)
        {
            GameManager.Instance.OnMatchStarted -= SetupRemoteBattleSnail;
        }
    }

    private void CachePhotonViewInfo()
    {
        //cache IDs so we aren't calling the rather slow property getters all the time
        _photonViewIdCached = photonView.viewID;
        // A missing owner is cached as ID 0, which IsLocal treats as local.
        _photonOwnerIdCached = photonView.owner != null ? photonView.owner.ID : 0;
        // Outside a room every snail counts as mine.
        _isMineCached = !PhotonNetwork.inRoom || photonView.isMine;
    }

    void OnWeaponInstantiated(BaseWeapon weapon)
    {
        Weapon = weapon;
    }

    /// <summary>
    /// Updates the player object's name in the Unity inspector to be more friendly for debugging
    /// </summary>
    void RenameGameObject()
    {
        if (photonView != null && photonView.owner != null)
        {
            if (photonView.isMine)
            {
                gameObject.name = "LocalPlayer_" + photonView.owner.NickName;
            }
            else
            {
                gameObject.name = "RemotePlayer_" + photonView.owner.NickName;
            }
        }
        else
        {
            Debug.LogWarningFormat("Trying to rename {0}, but there is insufficient Photon info to do so", name);
        }
    }

    /// <summary>
    /// Handles setup for when the snail is controlled by the local player
    /// </summary>
    void SetupLocalSnail()
    {
        // The camera spawns at the snail's pose, is then bound to this snail and reset.
        _camera = Instantiate(_cameraPrefab, transform.position, transform.rotation);

        _camera.SetSnail(this);
        _camera.ResetPositionAndRotation();
        _movable.enabled = true;
        _stickyMovable.enabled = true;

        CurrentTeamColor = TeamConstants.AllyColor;
        gameObject.layer = LayerMask.NameToLayer("Ally");
        // Remote snails keep their lock-on collider unless SetupRemoteBattleSnail finds them on
        // the same team.
        Destroy(_lockOnCollider);

        // Touch control state is InGame with a game mode; otherwise it is Lobby when the active
        // scene is named Lobby, else Matchmaking.
        if (GameManager.Instance.HasGameMode)
        {
            UITouchControlsManager.Instance.SetState(UITouchControlsState.InGame);
            SetupLocalBattleSnail();
        }
        else
        {
            if (SceneManager.GetActiveScene().name == "Lobby")
            {
                UITouchControlsManager.Instance.SetState(UITouchControlsState.Lobby);
            }
            else
            {
                UITouchControlsManager.Instance.SetState(UITouchControlsState.Matchmaking);
            }
            SetupLobbySnail();
        }
        // The local player gets an empty name tag over their own snail.
        _nameTag.text = string.Empty;
        Destroy(_remoteChildren);
    }

    /// <summary>
    /// Handles setup for when the snail is controlled by a remote player (not the local player)
    /// </summary>
    void SetupRemoteSnail()
    {
        // With these removed, DisableControls and EnableControls must not touch them on remote
        // snails, which their IsLocal check ensures.
        Destroy(_movable);
        Destroy(_stickyMovable);

        if (GameManager.Instance.HasGameMode)
        {
            if (GameManager.Instance.GameMode.MatchHasStarted)
            {
                SetupRemoteBattleSnail();
            }
            else
            {
                // Setup is deferred to match start; SetupRemoteBattleSnail unsubscribes itself,
                // and OnDestroy unsubscribes if the snail is destroyed first.
                GameManager.Instance.OnMatchStarted += SetupRemoteBattleSnail;
            }
        }
        else
        {
            SetupLobbySnail();
            SetupNameTag();
        }
        Destroy(_localChildren);
    }

    /// <summary>
    /// Does battle setup that should happen for both local and remote snails
    /// </summary>
    void SetupBattleSnail()
    {
        _health.Init(CurrentTeamColor);
        _damageable.Init();

        gameObject.AddComponent<DontDestroyOnLoad>();
    }

    void SetupLobbySnail()
    {
        Destroy(_onDeath);
        Destroy(_health);
        Destroy(_damageable);
        Destroy(_healthBar.gameObject);
        // Destroy is deferred to the end of the frame, so _damageable can still be called after
        // being queued for destruction.
        _damageable.DisableForLocalPlayer();
        // Passing true finds the info object while it is still inactive, since it is only
        // activated here.
        UILobbyPlayerInfo lobbyPlayerInfo = GetComponentInChildren<UILobbyPlayerInfo>(true);
        lobbyPlayerInfo.gameObject.SetActive(true);
        lobbyPlayerInfo.Init(transform, photonView);
    }

    void SetupLocalBattleSnail()
    {
        // Local health uses the UI bar, so the world-space health bar object is destroyed below.
        _health.SwitchToUIHealthBar();
        SetupBattleSnail();
        GameModeUIManager.Instance.Crosshairs.RegisterAccuracyAffector(_movable);
        GameModeUIManager.Instance.HitIndicator.Cam = Cam;
        _damageable.DisableForLocalPlayer();
        Destroy(_healthBar.gameObject);
    }

    void SetupRemoteBattleSnail()
    {
        // Unsubscribing first keeps this from running more than once, whether it was called
        // directly or through OnMatchStarted.
        GameManager.Instance.OnMatchStarted -= SetupRemoteBattleSnail;

        if (photonView != null && photonView.owner != null)
        {
            // The team comparison with the local player decides colour, layer and whether the
            // lock-on collider stays; without owner info, the colour keeps its default and the
            // layer is unchanged.
            bool isSameTeam = TeamManager.Instance.IsOnSameTeam(photonView.owner, PhotonNetwork.player);
            CurrentTeamColor = isSameTeam ? TeamConstants.AllyColor : TeamConstants.OpponentColor;
            gameObject.layer = LayerMask.NameToLayer(isSameTeam ? "Ally" : "Enemy");
            if (isSameTeam) Destroy(_lockOnCollider);
        }

        SetupNameTag();

        // Runs last so Health.Init receives the team colour chosen above.
        SetupBattleSnail();
    }

    void SetupNameTag()
    {
        Color renderTeamColor = Color.white;
        _nameTag.gameObject.SetActive(true);

        if (photonView != null && photonView.owner != null)
        {
            // Keeps at most 20 characters: a 25-character nickname becomes its first 20, an
            // 8-character one is kept whole.
            string name = photonView.owner.NickName.Substring(0, Mathf.Min(photonView.owner.NickName.Length, 20));
            _nameTag.text = name;

            if (GameManager.Instance.HasGameMode)
            {

                renderTeamColor = CurrentTeamColor;


            }
        }

        // CurrentTeamColor defaults to (0,0,0,0), which equals Color.clear when no team was
        // assigned, so that case falls back to white.
        if (renderTeamColor == Color.clear)
            renderTeamColor = Color.white;

        _nameTag.color = renderTeamColor;
    }

    public void GetRenderers()
    {
        _renderers = GetComponentsInChildren<Renderer>().ToList();
    }

    public void DisableControls()
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so calls on
        // a destroyed snail do nothing.
        if (this == null) return;

        if (!IsLocal)
            return;

        _movable.enabled = false;
        _stickyMovable.Disable();

        if (Weapon != null)
            Weapon.enabled = false;

        if (Cam != null)
            Cam.CanLock = false;
    }

    public void EnableControls()
    {
        if (this == null) return;

        if (!IsLocal)
            return;

        // Camera lock is restored from the weapon's own CanLock only when a weapon exists;
        // otherwise CanLock stays as DisableControls left it.
        _movable.enabled = true;
        _stickyMovable.Enable();

        if (Weapon != null)
        {
            Weapon.enabled = true;
            Cam.CanLock = Weapon.CanLock;
        }
    }

    public void ResetWeaponRotation()
    {
        if (_weapon != null)
        {
            _weapon.AimManager.ResetRotation();
        }
    }

    /// <summary>
    /// Sets alpha on each material of each cached renderer, through _Color when present or else a
    /// _Alpha float; materials with neither are left alone. FreezeFade blocks this unless force is
    /// true. Example: Fade(0.4f) sets alpha 0.4 and keeps renderers on, while Fade(0f) sets alpha 0
    /// and disables them.
    /// </summary>
    public void Fade(float opacity, bool force = false)
    {
        if (FreezeFade && !force)
            return;

        // With no cached renderers this returns before FadePercentage is updated.
        if (_renderers == null || _renderers.Count <= 0)
            return;
        foreach (Renderer renderer in _renderers)
        {
            if (renderer == null)
                continue;
            foreach (Material mat in renderer.materials)
            {
                if (mat.HasProperty("_Color"))
                {
                    Color c = mat.color;
                    c.a = opacity;
                    mat.color = c;
                }
                else if (mat.HasProperty("_Alpha"))
                {
                    mat.SetFloat("_Alpha", opacity);
                }
            }
        }

        FadePercentage = opacity;

        if (FadePercentage <= 0f)
        {
            SetRendererState(false);
        }
        else
        {
            SetRendererState(true);
        }
    }

    public void SetRendererState(bool isOn)
    {
        if (_renderers == null || _renderers.Count <= 0)
            return;
        foreach (Renderer renderer in _renderers)
        {
            if (renderer == null)
                continue;
            renderer.enabled = isOn;
        }
    }

    public void DisplayNameUpdated(string displayname)
    {

    }

    private void OnEmoteBroadcasted(EmoticonData emoteData, PhotonPlayer sender)
    {
        // Every snail receives all broadcast emotes; only the one owned by the sender plays the
        // sound.
        if (sender.ID == _photonOwnerIdCached)
        {
            _snailAudio.Play(emoteData.sound, false);
        }
    }

    /// <summary>
    /// Explicit IPlayer implementation returning the GameObject's transform.
    /// </summary>
    Transform IPlayer.transform
    {
        get
        {
            return gameObject.transform;
        }
    }
}
