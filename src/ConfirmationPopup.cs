/*
 * Runs a single yes/no popup. Display shows it with a message and stores one callback. Either
 * button calls that callback with true for confirm or false for cancel, clears it and hides the
 * popup. Only one callback is held, so a second Display before an answer replaces the first.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class ConfirmationPopup : MonoBehaviourSingleton<ConfirmationPopup>
{
    [SerializeField]
    private Button _confirmButton = null;

    [SerializeField]
    private Button _cancelButton = null;

    [SerializeField]
    private TextMeshProUGUI _message = null;

    private Action<bool> _onClick = null;

    private void Start()
    {
        _confirmButton.onClick.AddListener(OnConfirm);
        _cancelButton.onClick.AddListener(OnCancel);
        // Starts hidden; the button listeners are already attached when Display later activates
        // it.
        gameObject.SetActive(false);
    }

    public void Display(string message, Action<bool> onClick)
    {
        gameObject.SetActive(true);
        _message.text = message;
        _onClick = onClick;
    }

    private void OnConfirm()
    {
        _onClick(true);
        // Cleared after the call so a later click cannot run a callback from an earlier Display.
        _onClick = null;
        gameObject.SetActive(false);
    }

    private void OnCancel()
    {
        _onClick(false);
        _onClick = null;
        gameObject.SetActive(false);
    }
}
