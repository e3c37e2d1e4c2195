/*
 * Runs a collapsible landscape chat panel. Toggling it resizes the container between a minimum
 * height and the canvas height minus an offset, shows or hides the input controls and tells the
 * chat controller whether chat is open. While open, movement input is turned off, and the earlier
 * setting is restored on close. Messages come from the input field through the submit button or
 * from the touch keyboard handler. The panel closes itself when another ToggledUI is shown.
 */
using System.Collections;
using Snails;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UILandscapeChat : MonoBehaviour
{
    [SerializeField]
    private GameObject _scrollBar = null;

    [SerializeField]
    private CanvasGroup _scrollbarCanvasGroup = null;

    [SerializeField]
    private Button _openChatButton = null;

    [SerializeField]
    private Button _closeChatButton = null;

    [SerializeField]
    private Button _greyoutCloseButton = null;

    [SerializeField]
    private TMP_InputField _textInput = null;

    [SerializeField]
    private Button _inputButton = null;

    [SerializeField]
    private Button _submitButton = null;

    [SerializeField]
    private GameObject _inputContainer = null;

    [SerializeField]
    private UIChatController _chatController = null;

    [SerializeField]
    private RectTransform _rectContainer = null;

    [SerializeField]
    private RectTransform _chatContent = null;

    [SerializeField]
    private TouchScreenKeyboardHandler _keyboardHandler = null;

    [SerializeField]
    private float _minHeight = 49f;

    [SerializeField]
    private float _bottomOffset = 25f;

    [SerializeField]
    private float _slideTime = 0.5f;

    /// <summary>
    /// Movement-input setting to restore when the panel closes; stored on open.
    /// </summary>
    private bool _movementInputAccepted = true;
    private RectTransform _parentCanvasRect = null;
    private bool _isActive = false;

    /// <summary>
    /// For example, a canvas 1080 units tall with a 25 offset opens to 1055.
    /// </summary>
    private float _maxHeight { get { return _parentCanvasRect.sizeDelta.y - _bottomOffset; } }

    private void Awake()
    {
        // Needs a parent Canvas; its RectTransform gives the full open height.
        _parentCanvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
    }

    private void Start()
    {
        // Starts closed. The closed branch also writes _movementInputAccepted (true here) into
        // GameManager.AcceptMovementInput.
        SetInputState(false);
        _inputButton.onClick.AddListener(OpenKeyboard);
        _openChatButton.onClick.AddListener(ToggleOpenState);
        _closeChatButton.onClick.AddListener(ToggleOpenState);
        _greyoutCloseButton.onClick.AddListener(ToggleOpenState);
        _submitButton.onClick.AddListener(OnTextSubmitted);
        ToggledUIManager.ToggledUIShown += OnToggledUIShown;
    }

    private void OnDestroy()
    {
        ToggledUIManager.ToggledUIShown -= OnToggledUIShown;
    }

    private void Update()
    {
    }

    private void OpenKeyboard()
    {
        // The keyboard starts with the field's current text; submit and cancel callbacks handle
        // what the player typed.
        _keyboardHandler.OpenKeyboard(_textInput.text, "Enter text...", OnTextSubmitted, OnCanceled);
    }

    private void OnCanceled(string text)
    {
        // On cancel the typed text is kept in the field instead of being lost.
        _textInput.text = text;
    }

    /// <summary>
    /// Button path: sends whatever is in the input field.
    /// </summary>
    private void OnTextSubmitted()
    {
        SendChatMessage(_textInput.text);
    }

    /// <summary>
    /// Keyboard path: the handler passes the text directly.
    /// </summary>
    private void OnTextSubmitted(string text)
    {
        Debug.LogFormat("[UILandscapeChat] InputField onEndEdit wasCanceled: {0}, text: {1}", _textInput.wasCanceled, text);
        SendChatMessage(text);
    }

    private void SendChatMessage(string text)
    {
        // Empty or null text is not sent, and the field is cleared only after a send.
        if (!string.IsNullOrEmpty(text))
        {
            _chatController.TrySendMessage(text);
            _textInput.text = string.Empty;
        }
    }

    private void ToggleOpenState()
    {
        _isActive = !_isActive;
        SetInputState(_isActive);
        _chatController.ChatOpened = _isActive;
        // Slides to full height when opening and to the minimum when closing.
        StartCoroutine(Slide(_isActive ? _maxHeight : _minHeight));
    }

    private IEnumerator Slide(float newHeight)
    {
        // Starts from the current height, so toggling mid-slide continues from where the panel is.
        float start = _rectContainer.sizeDelta.y;
        float end = newHeight;
        // t grows by deltaTime / _slideTime; with a 0.5-second slide at 60 fps that is about 0.033
        // per frame, roughly 30 frames.
        float step = 1 / _slideTime;
        for (float t = 0; t <= 1; t += Time.deltaTime * step)
        {
            // SmoothStep eases the height in at the start and out at the end.
            _rectContainer.sizeDelta = new Vector2(_rectContainer.sizeDelta.x, Mathf.SmoothStep(start, end, t));
            yield return null;
        }
    }

    private void SetInputState(bool active)
    {
        _inputContainer.SetActive(active);
        _openChatButton.gameObject.SetActive(!active);
        _closeChatButton.gameObject.SetActive(active);
        _greyoutCloseButton.gameObject.SetActive(active);

        if (active)
        {
            // Saves the current setting before turning movement off, so closing puts back what was
            // there.
            _movementInputAccepted = GameManager.AcceptMovementInput;
            GameManager.AcceptMovementInput = false;
        }
        else
        {
            GameManager.AcceptMovementInput = _movementInputAccepted;
            // Resets the chat content's Y when closed.
            _chatContent.UpdateY(0);
        }
    }

    private void OnToggledUIShown(ToggledUI toggledUI)
    {
        if (_isActive)
        {
            // Replaces the saved value before closing, so movement stays off after closing if the
            // newly shown UI unlocks the cursor.
            _movementInputAccepted = !toggledUI.UnlocksCursor;
            ToggleOpenState();
        }
    }
}
