/*
 * Logs out by unlinking the seamless account after a confirm popup, then shows a relaunch popup on
 * success or a failure popup on error. Handlers are added just before the unlink call and both are
 * removed when either result arrives or the component is destroyed.
 */
using Cloud;
using UnityEngine;
using UnityEngine.UI;

public class UILogoutController : MonoBehaviour
{
    [SerializeField] private Button     _logoutButton;

    [SerializeField] private GameObject _confirmLogoutPopup;
    [SerializeField] private Button _confirmLogoutButton;

    [SerializeField] private GameObject _relaunchPopup;
    [SerializeField] private GameObject _logoutFailedPopup;

    private void Awake()
    {
        // The logout button only opens the confirmation popup.
        _logoutButton.onClick.AddListener(() => { _confirmLogoutPopup.SetActive(true); });
        _confirmLogoutButton.onClick.AddListener(StartLogout);
    }

    private void StartLogout()
    {
        LoginManager.UnlinkSeamlessAccountSucceeded += OnUnlinkSeamlessAccountSucceeded;
        LoginManager.UnlinkSeamlessAccountFailed += OnUnlinkSeamlessAccountFailed;

        // Subscriptions come first so a result raised during this call is handled.
        LoginManager.UnlinkSeamlessAccount();
    }

    private void OnUnlinkSeamlessAccountSucceeded()
    {
        LoginManager.UnlinkSeamlessAccountSucceeded -= OnUnlinkSeamlessAccountSucceeded;
        LoginManager.UnlinkSeamlessAccountFailed -= OnUnlinkSeamlessAccountFailed;

        _relaunchPopup.SetActive(true);
    }

    private void OnUnlinkSeamlessAccountFailed(string error)
    {
        LoginManager.UnlinkSeamlessAccountSucceeded -= OnUnlinkSeamlessAccountSucceeded;
        LoginManager.UnlinkSeamlessAccountFailed -= OnUnlinkSeamlessAccountFailed;

        // The error text is not shown.
        _logoutFailedPopup.SetActive(true);
    }

    private void OnDestroy()
    {
        // The LoginManager events are static, so a destroyed component must be removed from them.
        LoginManager.UnlinkSeamlessAccountSucceeded -= OnUnlinkSeamlessAccountSucceeded;
        LoginManager.UnlinkSeamlessAccountFailed -= OnUnlinkSeamlessAccountFailed;
    }
}
