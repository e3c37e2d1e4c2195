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
}
