/*
 * Formats one chat line. System messages are shown in yellow as they are. User messages get the
 * sender's name in a set font and colour followed by the message with rich-text tags removed. The
 * plate stays hidden until Populate is first called.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIChatMessage : UIBaseComponentController
{
    [SerializeField]
    private TextMeshProUGUI _messageText = null;

    [SerializeField]
    private Color _highlightColor = Color.white;

    [SerializeField]
    private TMP_FontAsset _senderFont = null;

    /// <summary>
    /// Matches a "&lt;" through its closing "&gt;", allowing quoted attribute values, so whole
    /// rich-text tags are removed.
    /// </summary>
    private const string TAG_REGEX = "<(?:[^>=]|='[^']*'|=\"[^\"]*\"|=[^ '\"][^\\s>]*)*>";
    /// <summary>
    /// Arguments: font asset name, colour hex, sender and message text.
    /// </summary>
    private const string MESSAGE_FORMAT = "<font=\"{0}\"><#{1}>{2}:</color></font> {3}";

    private void Awake()
    {
        HideAndDisableInteractionAndRaycasts();
    }

    public void Populate(ChatMessage message)
    {
        ShowAndEnableInteractionAndRaycasts();

        if (message.SystemMessage)
        {
            PopulateSystemMessage(message);
        }
        else
        {
            PopulateUserMessage(message);
        }
    }

    private void PopulateSystemMessage(ChatMessage message)
    {
        _messageText.color = Color.yellow;
        _messageText.text = message.Message;
    }

    private void PopulateUserMessage(ChatMessage message)
    {
        // The local player's own messages use the highlight colour; admin messages are yellow;
        // everyone else is white.
        Color color = Color.white;

        if (message.Sender == UserManager.CurrentUser.GamerTag)
        {
            color = _highlightColor;
        }
        else if (message.IsAdmin)
        {
            color = Color.yellow;
        }

        //strip rich text tags so users can't post tags like </color> to overwrite all colour rules
        string messageText = Regex.Replace(message.Message, TAG_REGEX, string.Empty);

        // Reset to white because only the sender part is coloured by tags; the message text takes
        // the base colour.
        _messageText.color = Color.white;
        _messageText.text = string.Format(MESSAGE_FORMAT, _senderFont.name, color.ToHexString(), message.Sender, messageText);
    }
}
