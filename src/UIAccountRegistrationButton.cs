/*
 * Makes every create-account button open the registration popup, and disables them all once the
 * current user has a universal account. That check runs in Awake and again each time LoginManager
 * reports a successful email link.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAccountRegistrationButton : MonoBehaviour
{
    [SerializeField]
    private Button[] _createAccountButtons;

    [SerializeField]
    private GameObject _accountRegistrationPopup;

    private void Awake()
    {
        LoginManager.AddUsernamePasswordSucceeded += SetCreateAccountButtonState;

        foreach (Button button in _createAccountButtons)
        {
            button.onClick.AddListener(CreateAccountClicked);
        }

        SetCreateAccountButtonState();
    }

    private void OnDestroy()
    {
        LoginManager.AddUsernamePasswordSucceeded -= SetCreateAccountButtonState;
    }

    private void CreateAccountClicked()
    {
        _accountRegistrationPopup.SetActive(true);
    }

    private void SetCreateAccountButtonState()
    {
        // This only disables the buttons; when the flag is false their state is left unchanged.
        if (UserManager.CurrentUser.HasUniversalAccount)
        {
            foreach (Button button in _createAccountButtons)
            {
                button.interactable = false;
            }
        }
    }
}
