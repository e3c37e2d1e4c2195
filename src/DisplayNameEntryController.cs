/*
 * Runs the display-name entry screen. It is shown through a ToggledUI, pre-filled with the current
 * gamer tag, and submitted through one button. Submitting locks the input, checks the name
 * locally, then asks UserManager to update it. UserManager's success, failure and unavailable
 * events either hide the screen or unlock it with feedback. Show and Hide are static entry points
 * that require the singleton instance to exist.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class DisplayNameEntryController : MonoBehaviourSingleton<DisplayNameEntryController>
{
    [SerializeField]
    private Button _button = null;

    [SerializeField]
    private TextMeshProUGUI _buttonText = null;

    [SerializeField]
    private InputField _displayName = null;

    [SerializeField]
    private TextMeshProUGUI _feedback = null;

    [SerializeField]
    private ToggledUI _toggledUI = null;

    public static void Show(string reason, string currentName)
    {
        // Throws instead of returning quietly, so callers learn the controller is not in the
        // scene.
        if (!IsInstantiated)
        {
            throw new Exception("Trying to show display name entry controller, but it doesn't exist");
        }

        Instance._Show(reason, currentName);
    }

    public static void Hide()
    {
        if (!IsInstantiated)
        {
            throw new Exception("Trying to hide display name entry controller, but it doesn't exist");
        }

        Instance._Hide();
    }

    private void Start()
    {
        UserManager.DisplayNameUpdateSucceeded += HandleUpdateSucceeded;
        UserManager.DisplayNameUpdateFailed += HandleUpdateFailure;
        UserManager.DisplayNameUnavailable += HandleNameUnavailable;
        _toggledUI.Shown += RequestDisplayName;
        _button.onClick.AddListener(TrySetDisplayName);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UserManager.DisplayNameUpdateSucceeded -= HandleUpdateSucceeded;
        UserManager.DisplayNameUpdateFailed -= HandleUpdateFailure;
        UserManager.DisplayNameUnavailable -= HandleNameUnavailable;
    }

    /// <summary>
    /// Shows the screen with a reason message and a suggested name built from the given name with
    /// invalid characters stripped.
    /// </summary>
    private void _Show(string reason, string currentName)
    {
        _toggledUI.Show(false);
        // Set after Show, so if showing raises Shown and runs RequestDisplayName, that reset does
        // not wipe out this reason and name.
        _feedback.text = reason;
        _feedback.gameObject.SetActive(true);
        _displayName.text = UserManager.StripInvalidCharacters(currentName);
    }

    private void _Hide()
    {
        _toggledUI.Hide();
    }

    /// <summary>
    /// Public overload matching the ToggledUI.Shown signature; the ui argument is not used.
    /// </summary>
    public void RequestDisplayName(ToggledUI ui)
    {
        RequestDisplayName();
    }

    /// <summary>
    /// Resets the form to a fresh state: current gamer tag, editable field, "Submit" label and
    /// hidden feedback.
    /// </summary>
    private void RequestDisplayName()
    {
        _displayName.text = UserManager.StripInvalidCharacters(UserManager.CurrentUser.GamerTag);
        _displayName.interactable = true;
        _button.interactable = true;
        _buttonText.text = "Submit";
        _feedback.text = string.Empty;
        _feedback.gameObject.SetActive(false);
    }

    /// <summary>
    /// Locks the field and button while the request is pending; each outcome handler unlocks them
    /// again, except success, which hides the screen.
    /// </summary>
    private void TrySetDisplayName()
    {
        _buttonText.text = "Checking...";
        _button.interactable = false;
        _displayName.interactable = false;

        if (UserManager.IsValidDisplayName(_displayName.text))
        {
            UserManager.UpdateDisplayName(_displayName.text);
        }
        else
        {
            // Reuses the failure path so an invalid name shows feedback and unlocks the form
            // without contacting UserManager.
            HandleUpdateFailure("That display name contains invalid characters");
        }
    }

    /// <summary>
    /// Same recovery as a failed update, with a fixed message, and focus returns to the field so
    /// the player can retype.
    /// </summary>
    private void HandleNameUnavailable()
    {
        _feedback.text = "That display name is unavailable";
        _feedback.gameObject.SetActive(true);
        _displayName.interactable = true;
        _displayName.ActivateInputField();
        _displayName.Select();
        _buttonText.text = "Submit";
        _button.interactable = true;
    }

    private void HandleUpdateSucceeded(string obj)
    {
        // Records that the player has edited their display name before closing the screen.
        PlayerPrefsManager.SaveValue("HasEditedDisplayName", true);
        _toggledUI.Hide();
    }

    private void HandleUpdateFailure(string error)
    {
        _feedback.text = error;
        _feedback.gameObject.SetActive(true);
        _displayName.interactable = true;
        _displayName.ActivateInputField();
        _displayName.Select();
        _buttonText.text = "Submit";
        _button.interactable = true;
    }
}
