/*
 * Variant of HideWhileUIActive that hides through a CanvasGroup instead of deactivating, so the
 * GameObject and its scripts keep running while invisible.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class HideWhileUIActiveViaCanvasGroup : HideWhileUIActive
{
    [SerializeField]
    private CanvasGroup _group;

    #region MonoBehaviour

    private void Reset()
    {
        _group = GetComponent<CanvasGroup>();
    }

    #endregion

    #region HideWhileUIActive

    protected override void OnToggledUIShown(ToggledUI obj)
    {
        _group.alpha = 0f;
        // Turning off raycasts stops the invisible group from catching clicks.
        _group.blocksRaycasts = false;
        RaiseActiveStateChanged(false);
    }

    protected override void OnToggledUIHidden(ToggledUI obj)
    {
        if (!ToggledUIManager.HasActiveUI)
        {
            _group.alpha = 1f;
            _group.blocksRaycasts = true;
            RaiseActiveStateChanged(true);
        }
    }

    #endregion
}
