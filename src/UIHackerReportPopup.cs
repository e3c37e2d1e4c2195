/*
 * A popup for reporting another player. Its dropdown lists chat-channel players plus Photon room
 * players, minus the local user, with a final "Other" entry that reveals a free-text name field.
 * Sending needs a description. It then shows a sending overlay, starts a timeout and, two frames
 * later, sends through HackerReporter and waits for its HackerReportSent event. Whichever of that
 * handler and the 20-second timeout runs first clears the inputs and the overlay. Success shows
 * the confirmation display, while a timeout closes the popup.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIHackerReportPopup : MonoBehaviour
{
    const string OTHER_OPTION = "Other";


    [SerializeField]
    private Button _openPopupButton;
    
    [SerializeField]
    private GameObject _popupDisplay;
    [SerializeField]
    private GameObject _confirmationDisplay;
    [SerializeField]
    private Button _cancelButton;
    [SerializeField]
    private Button _sendButton;
    [SerializeField]
    private Button _closeConfirmationButton;
    [SerializeField]
    private InputField _descInputField;

    [SerializeField]
    private InputField _otherNameInputField;

    [SerializeField]
    private TMP_Dropdown _dropDownList;

    private Text _placeholderText;

    private float _timeout = 20f;
    bool _sendingReport;
    private Coroutine _sendingTimeoutRoutine;

    [SerializeField]
    private GameObject _sendingOverlay;

    private void Awake()
    {
        _placeholderText = _descInputField.placeholder.GetComponent<Text>();
        _openPopupButton.onClick.AddListener(ShowPopup);
        _cancelButton.onClick.AddListener(HidePopup);
        _sendButton.onClick.AddListener(SendReport);
        _closeConfirmationButton.onClick.AddListener(CloseConfirmationPopup);
        _dropDownList.onValueChanged.AddListener(OptionDropDownChanged);
    }

    private void ShowPopup()
    {
        PopulatePlayerList();
        // After PopulatePlayerList sets the value to 0, the name field shows only when no player
        // was listed and "Other" is the sole option.
        _otherNameInputField.gameObject.SetActive(_dropDownList.options[_dropDownList.value].text == OTHER_OPTION);
        _popupDisplay.SetActive(true);
    }

    private void HidePopup()
    {
        _popupDisplay.SetActive(false);
    }

    private void PopulatePlayerList()
    {
        // Chat names come first, then room nicknames not already in the list, so a player found in
        // both appears once.
        List<string> names = ChatManager.PlayersInChannel(string.Empty).ToList();

        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                if (!names.Contains(player.NickName))
                {
                    names.Add(player.NickName);
                }
            }
        }

        if (names.Contains(UserManager.CurrentUser.GamerTag))
        {
            // Keeps the local user from choosing themselves.
            names.Remove(UserManager.CurrentUser.GamerTag);
        }

        _dropDownList.ClearOptions();
        _dropDownList.AddOptions(names);
        // "Other" is always last: with names A and B, the options are A, B, Other, and index 0 (A)
        // is selected.
        _dropDownList.options.Add(new TMPro.TMP_Dropdown.OptionData(OTHER_OPTION));
        _dropDownList.value = 0;
        _dropDownList.RefreshShownValue();
    }

    private void OptionDropDownChanged(int selectedOption)
    {
        _otherNameInputField.gameObject.SetActive(_dropDownList.options[selectedOption].text == OTHER_OPTION);
    }

    private void SendReport()
    {
        if (string.IsNullOrEmpty(_descInputField.text))
        {
            // Without a description the prompt is written into the placeholder, and no overlay,
            // timeout or send starts.
            _placeholderText.text = "Please enter a description of the hack or exploit";
            return;
        }

        _sendingOverlay.SetActive(true);
        // Cleared by whichever of OnReportSent or the timeout runs first; OnReportSent also stops
        // the timeout, so it cannot reset a later send.
        _sendingReport = true;
        _sendingTimeoutRoutine = StartCoroutine(SendingTimeout());
        StartCoroutine(SendReportAfterDelay());
    }

    private IEnumerator SendReportAfterDelay()
    {
        // Frame for the overlay to turn on
        yield return null;

        // Frame break to ensure that the chat keyboard is closed
        yield return null;

        // The name is read after the two frames, so the selection current at that moment is the
        // one sent.
        string reportedUser =  _dropDownList.options[_dropDownList.value].text;
        if (reportedUser == OTHER_OPTION)
        {
            reportedUser = _otherNameInputField.text;
        }

        // Subscribed for each send and removed in OnReportSent; OnDestroy removes it as well.
        HackerReporter.HackerReportSent += OnReportSent;
        HackerReporter.SendReport(reportedUser, _descInputField.text);
    }

    private IEnumerator SendingTimeout()
    {
        yield return new WaitForSeconds(_timeout);

        // If OnReportSent already ran, the flag is false and the timeout does nothing.
        if (_sendingReport)
        {
            Debug.LogError("Error: Sending Hacker Report Timedout");
            _otherNameInputField.text = string.Empty;
            _descInputField.text = string.Empty;
            _sendingOverlay.SetActive(false);
            _sendingReport = false;
            _popupDisplay.SetActive(false);
        }
    }

    private void OnReportSent()
    {
        HackerReporter.HackerReportSent -= OnReportSent;
        StopCoroutine(_sendingTimeoutRoutine);
        _otherNameInputField.text = string.Empty;
        _descInputField.text = string.Empty;
        _sendingOverlay.SetActive(false);
        _sendingReport = false;
        // The popup stays open under the confirmation; CloseConfirmationPopup hides both.
        _confirmationDisplay.SetActive(true);
    }

    private void CloseConfirmationPopup()
    {
        _confirmationDisplay.SetActive(false);
        _popupDisplay.SetActive(false);
    }

    private void OnDestroy()
    {
        HackerReporter.HackerReportSent -= OnReportSent;
    }
}
