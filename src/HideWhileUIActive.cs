/*
 * Deactivates its GameObject whenever any ToggledUI is shown, through ToggledUIManager's static
 * events. It reactivates once no managed UI remains active and raises ActiveStateChanged with the
 * new state each time. Subclasses override the two handlers to hide in a different way.
 */
using System;
using UnityEngine;

public class HideWhileUIActive : MonoBehaviour
{
    private event Action<bool> _activeStateChanged;
    public event Action<bool> ActiveStateChanged
    {
        add
        {
            _activeStateChanged += value;
        }
        remove
        {
            _activeStateChanged -= value;
        }
    }

    protected void RaiseActiveStateChanged(bool isActive)
    {
        if (_activeStateChanged != null)
        {
            _activeStateChanged(isActive);
        }
    }

    #region MonoBehaviour

    private void Awake()
    {
        ToggledUIManager.ToggledUIHidden += OnToggledUIHidden;
        ToggledUIManager.ToggledUIShown += OnToggledUIShown;
    }

    private void OnDestroy()
    {
        ToggledUIManager.ToggledUIHidden -= OnToggledUIHidden;
        ToggledUIManager.ToggledUIShown -= OnToggledUIShown;
    }

    #endregion

    protected virtual void OnToggledUIShown(ToggledUI obj)
    {
        this.gameObject.SetActive(false);
        RaiseActiveStateChanged(false);
    }

    protected virtual void OnToggledUIHidden(ToggledUI obj)
    {
        // With several UIs open, closing one leaves HasActiveUI true, so the object stays hidden
        // until the last one closes.
        if (!ToggledUIManager.HasActiveUI)
        {
            this.gameObject.SetActive(true);
            RaiseActiveStateChanged(true);
        }
    }
}
