using UnityEngine;

/// <summary>
/// The match's interface, as the match and the local snail reach its pieces.
/// </summary>
public class GameModeUIManager : Utils.MonoBehaviourSingleton<GameModeUIManager>
{
    [SerializeField] private UIMatchEndPopup _matchEndPopup;
    [SerializeField] private HealthBarController _localHealthBar;
    [SerializeField] private UIReloadTimer _reloadTimer;
    [SerializeField] private UILockOnController _lockIndicator;
    [SerializeField] private CrosshairsController _crosshairs;
    [SerializeField] private HitIndicationManager _hitIndicator;
    [SerializeField] private UIAimIndicator _aimIndicator;
    [SerializeField] private UIWeaponDisplay _weaponDisplay;
    [SerializeField] private Transform _selfDamageTextStart;

    /// <summary>
    /// The crosshairs' accuracy for the shot being fired; full outside a match.
    /// </summary>
    public static float Accuracy
    {
        get { return IsInstantiated ? Instance.Crosshairs.Accuracy : 1f; }
    }

    public UIMatchEndPopup MatchEndPopup
    {
        get { return _matchEndPopup; }
    }

    public HealthBarController LocalHealthBar
    {
        get { return _localHealthBar; }
    }

    public UIReloadTimer ReloadTimer
    {
        get { return _reloadTimer; }
    }

    public UILockOnController LockIndicator
    {
        get { return _lockIndicator; }
    }

    public CrosshairsController Crosshairs
    {
        get { return _crosshairs; }
    }

    public HitIndicationManager HitIndicator
    {
        get { return _hitIndicator; }
    }

    public UIAimIndicator AimIndicator
    {
        get { return _aimIndicator; }
    }

    public UIWeaponDisplay WeaponDisplay
    {
        get { return _weaponDisplay; }
    }

    /// <summary>
    /// Where the local snail's own damage numbers start on screen.
    /// </summary>
    public Vector3 SelfDamageTextStartPos
    {
        get { return _selfDamageTextStart.position; }
    }
}
