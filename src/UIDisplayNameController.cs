using PlayFab.ClientModels;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the current user's display name, waiting for the account info to be fetched if it isn't known yet.
/// </summary>
public class UIDisplayNameController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _displayName;

    private void Awake()
    {
        // Subscribes only when no gamer tag is known yet. The handler unsubscribes itself after
        // the first successful fetch, or at destroy.
        if (UserManager.CurrentUser == null || string.IsNullOrEmpty(UserManager.CurrentUser.GamerTag))
        {
            UserManager.UserInfoFetchSucceeded += OnUserInfoFetchSucceeded;
        }
        else
        {
            _displayName.text = UserManager.CurrentUser.GamerTag;
        }
    }

    private void OnUserInfoFetchSucceeded(UserAccountInfo user)
    {
        UserManager.UserInfoFetchSucceeded -= OnUserInfoFetchSucceeded;
        // An empty display name leaves the existing text in place.
        if (!string.IsNullOrEmpty(user.TitleInfo.DisplayName))
        {
            _displayName.text = user.TitleInfo.DisplayName;
        }
    }

    private void OnDestroy()
    {
        UserManager.UserInfoFetchSucceeded -= OnUserInfoFetchSucceeded;
    }
}
