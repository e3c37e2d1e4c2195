/*
 * Runs an account-registration form. Email and password come from two paired-field validators, and
 * registering is allowed only while both are valid and the terms toggle is on. A register click
 * asks LoginManager to link the email and password, stores the opt-in choice as user custom data,
 * and subscribes the address when the user has opted in. The link result arrives through
 * LoginManager's static success and failure events, which are subscribed in Awake and removed in
 * OnDestroy. Success shows a confirmation popup and failure shows the error text. Each enable
 * clears the form.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIAccountRegistration : MonoBehaviour
{
    [SerializeField]
    private UITwinFieldsValidator _emailValidator;

    [SerializeField]
    private UITwinFieldsValidator _passwordValidator;

    [SerializeField]
    private Toggle _termsToggle;

    [SerializeField]
    private Button _registerButton;

    [SerializeField]
    private TextMeshProUGUI _errorText;

    [SerializeField]
    private Toggle _emailOptInToggle;

    [SerializeField]
    private GameObject _confirmPopup;

    [SerializeField]
    private Button _confirmButton;

    [SerializeField]
    private MailChimpSubscriber _mailChimpSubscriber;

    [SerializeField]
    private Button _closeButton;

    private void Awake()
    {
        _registerButton.onClick.AddListener(OnRegisterClicked);
        // The confirm and close buttons only deactivate this object; the next activation clears
        // the fields through OnEnable.
        _confirmButton.onClick.AddListener(() => { gameObject.SetActive(false); });
        _closeButton.onClick.AddListener(() => { gameObject.SetActive(false); });

        LoginManager.AddUsernamePasswordSucceeded += OnaddUsernamePasswordSucceeded;
        LoginManager.AddUsernamePasswordFailed += OnAddUsernamePasswordFailed;
    }

    private void OnDestroy()
    {
        LoginManager.AddUsernamePasswordSucceeded -= OnaddUsernamePasswordSucceeded;
        LoginManager.AddUsernamePasswordFailed -= OnAddUsernamePasswordFailed;
    }

    private void OnEnable()
    {
        Clear();
    }

    private void OnRegisterClicked()
    {
        if (AllInputIsValid())
        {
            LoginManager.LinkEmailAccount(_emailValidator.Value, _passwordValidator.Value);

            // The flag is stored as "True" or "False" from bool.ToString, in the same click and
            // before LoginManager reports whether the link worked.
            UserManager.UpdateUserCustomData(new System.Collections.Generic.Dictionary<string, string> { { "emailOptIn", _emailOptInToggle.isOn.ToString() }}, false, true);

            if (_emailOptInToggle.isOn)
            {
                // Subscribing also happens before the link result is known.
                _mailChimpSubscriber.Subscribe(_emailValidator.Value);
            }
        }
    }

    private void Update()
    {
        // Polled every frame, so the button follows validator and toggle changes without separate
        // listeners; OnRegisterClicked still repeats the same check.
        _registerButton.interactable = AllInputIsValid();
    }

    private bool AllInputIsValid()
    {
        return _emailValidator.IsValid && _passwordValidator.IsValid && _termsToggle.isOn;
    }

    private void OnaddUsernamePasswordSucceeded()
    {
        // Clears a message left over from an earlier failed attempt.
        _errorText.text = string.Empty;
        _confirmPopup.SetActive(true);
    }

    private void OnAddUsernamePasswordFailed(string error)
    {
        Debug.Log("Failed to add Username and Password - " + error);
        _errorText.text = error;
    }

    private void Clear()
    {
        _emailValidator.Clear();
        _passwordValidator.Clear();
        _termsToggle.isOn = false;
        _emailOptInToggle.isOn = false;
    }
}
