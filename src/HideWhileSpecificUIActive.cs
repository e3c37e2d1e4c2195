/*
 * Hides its GameObject while the assigned ToggledUI is shown and shows it again once that UI is
 * hidden. The handlers live from Awake to OnDestroy, so they still fire while the object is
 * inactive.
 */
using UnityEngine;

public class HideWhileSpecificUIActive : MonoBehaviour
{
    [SerializeField]
    private ToggledUI _toggledUI;

    #region MonoBehaviour

    private void Awake()
    {
        _toggledUI.Shown += OnShown;
        _toggledUI.Hidden += OnHidden;
    }

    private void OnDestroy()
    {
        _toggledUI.Shown -= OnShown;
        _toggledUI.Hidden -= OnHidden;
    }

    #endregion

    private void OnShown(ToggledUI toggledUI)
    {
        this.gameObject.SetActive(false);
    }

    private void OnHidden(ToggledUI toggledUI)
    {
        this.gameObject.SetActive(true);
    }
}
