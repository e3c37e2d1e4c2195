/*
 * Switches to a portrait chat mode while its ToggledUI is shown. Showing marks chat open, stores
 * the orientation, forces portrait and opens the touch keyboard; hiding marks chat closed and sets
 * orientation back. While the keyboard is open, the chat text view's bottom anchor is raised to
 * the keyboard's ratio and is restored when it closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPortraitChat : MonoBehaviour
{
    [SerializeField]
    private ToggledUI _toggledUI = null;

    [SerializeField]
    private TouchScreenKeyboardHandler _kbHandler = null;

    [SerializeField]
    private RectTransform _chatTextView = null;

    [SerializeField]
    private Button _chatButton = null;

    [SerializeField]
    private UIChatController _uiChatController = null;

    private ScreenOrientation _previousOrientation;
    private TouchScreenKeyboard _keyboard = null;
    /// <summary>
    /// Overwritten with the text view's real anchorMin.y when listeners are set up.
    /// </summary>
    private float _originalChatOffYAnchor = 75;

    private void Start()
    {
        SetupToggledUIListeners();
        SetupMobileKeyboardListeners();
    }

    private void OnDestroy()
    {
        TeardownToggledUIListeners();
        TeardownMobileKeyboardListeners();
    }

    private void SetupToggledUIListeners()
    {
        // Start subscribes and OnDestroy unsubscribes the same handlers.
        _toggledUI.Shown += OnShown;
        _toggledUI.Hidden += OnHidden;
    }

    private void TeardownToggledUIListeners()
    {
        _toggledUI.Shown -= OnShown;
        _toggledUI.Hidden -= OnHidden;
    }

    private void OnShown(ToggledUI ui)
    {
        Debug.Log("Switching to Portrait chat!");
        _uiChatController.ChatOpened = true;
        _previousOrientation = Screen.orientation;
        Screen.orientation = ScreenOrientation.Portrait;
        OpenKeyboard();
    }

    private void OnHidden(ToggledUI ui)
    {
        Debug.Log("Switching back to normal game!");
        _uiChatController.ChatOpened = false;
        Screen.orientation = _previousOrientation;
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    private void SetupMobileKeyboardListeners()
    {
        // Captured before any keyboard opens, so it holds the layout's original bottom anchor.
        _originalChatOffYAnchor = _chatTextView.anchorMin.y;
        _kbHandler.KeyboardOpened += OnKeyboardOpened;
        _kbHandler.KeyboardClosed += OnKeyboardClosed;
        _chatButton.onClick.AddListener(OpenKeyboard);
    }

    private void TeardownMobileKeyboardListeners()
    {
        _kbHandler.KeyboardOpened -= OnKeyboardOpened;
        _kbHandler.KeyboardClosed -= OnKeyboardClosed;
        _chatButton.onClick.RemoveListener(OpenKeyboard);
    }

    private void OpenKeyboard()
    {
        // Opens with empty text and no cancel callback.
        _kbHandler.OpenKeyboard(string.Empty, "Enter text...", OnTextSubmitted, null);
    }

    private void OnTextSubmitted(string text)
    {
        _uiChatController.TrySendMessage(text);
    }

    private void OnKeyboardOpened(float keyboardRatio)
    {
        // The keyboard ratio becomes the bottom anchor; 0.4 puts the view's bottom edge at 40% of
        // the parent height, with a 5-unit gap from offsetMin.
        _chatTextView.anchorMin = new Vector2(_chatTextView.anchorMin.x, keyboardRatio);
        _chatTextView.offsetMin = new Vector2(_chatTextView.offsetMin.x, 5);
    }

    private void OnKeyboardClosed(TouchScreenKeyboard.Status status, string text)
    {
        // Puts back the stored anchor and removes the gap, whatever the close status or text.
        _chatTextView.anchorMin = new Vector2(_chatTextView.anchorMin.x, _originalChatOffYAnchor);
        _chatTextView.offsetMin = new Vector2(_chatTextView.offsetMin.x, 0);
    }
}
