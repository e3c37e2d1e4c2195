using System;
using UnityEngine;

/// <summary>
/// A panel that is shown and hidden as a whole. Its content (its own object when none is set) is
/// activated on Show and deactivated on Hide; ToggledUIManager tracks the one active panel.
/// </summary>
public class ToggledUI : MonoBehaviour
{
    [SerializeField]
    protected bool _closesOthersOnOpen = true;
    [SerializeField]
    private GameObject _content = null;
    [SerializeField]
    private bool _unlocksCursor = false;

    private IToggleVerifiable _verifier;

    public event Action<ToggledUI> Shown;
    public event Action<ToggledUI> Hidden;

    public bool IsShown { get; set; }

    /// <summary>
    /// Whether the panel needs the cursor free (a menu) rather than leaving play's input to the game.
    /// </summary>
    public bool UnlocksCursor
    {
        get { return _unlocksCursor; }
    }

    public bool ClosesOthersOnOpen
    {
        get { return _closesOthersOnOpen; }
    }

    private GameObject Content
    {
        get { return _content != null ? _content : gameObject; }
    }

    protected virtual void Awake()
    {
        _verifier = GetComponent<IToggleVerifiable>();
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Shown is raised before Show returns. A verifier can refuse unless forced.
    /// </summary>
    public virtual void Show(bool force = false)
    {
        if (!force && _verifier != null && !_verifier.CanOpen())
        {
            _verifier.NotifyCantOpen();
            return;
        }
        ToggledUIManager.NotifyShowing(this);
        Content.SetActive(true);
        IsShown = true;
        RaiseShown();
    }

    public virtual void Hide()
    {
        if (_verifier != null && !_verifier.CanClose())
        {
            _verifier.NotifyCantClose();
            return;
        }
        Content.SetActive(false);
        IsShown = false;
        Hidden?.Invoke(this);
        ToggledUIManager.NotifyHidden(this);
    }

    public void RaiseShown()
    {
        Shown?.Invoke(this);
        ToggledUIManager.NotifyShown(this);
    }
}
