/*
 * Opens modal popups from resource prefabs and turns each button click into a caller-supplied
 * callback. The static Create methods pass a prefab name to CreatePopup, which loads "GUI/" plus
 * that name, spawns it on the popup canvas and hands the text, labels and callbacks to one of two
 * Initialize overloads on the spawned UIConfirmMenu. Initialize stores the callbacks in the
 * _accept, _deny and _alternateAction fields and attaches the click handlers. Each handler runs
 * its stored callback, if any, and then removes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Constants.Messages;
using ObjectExtensions;
using SkyVu.Common;

public class UIConfirmMenu : UIBaseComponentController
{
    private const string GENERIC_CONFIRM_PREFAB_NAME = "UI_GenericTwoOptionPopup";
    private const string GENERIC_ERROR_PREFAB_NAME = "UI_GenericErrorPopup";
    private const string GENERIC_INFO_PREFAB_NAME = "UI_GenericInfoPopup";
    private const string GENERIC_CONFIRM_THREE_OPTIONS = "UI_GenericThreeOptionPopup";

    /// <summary>
    /// Holds the same string as GENERIC_CONFIRM_PREFAB_NAME, so CreateCustomPopup spawns the same
    /// two-option prefab as CreateTwoOptionsPopup but lets the caller set the deny label.
    /// </summary>
    private const string GENERIC_CONFIRM_DECLINE_TEXT = "UI_GenericTwoOptionPopup";

    [SerializeField]
    private TextMeshProUGUI _messageText = null;
    [SerializeField]
    private TextMeshProUGUI _acceptButtonText = null;
    [SerializeField]
    private TextMeshProUGUI _denyButtonText = null;
    [SerializeField]
    private TextMeshProUGUI _alternateButtonText = null;

    [SerializeField]
    private Button _acceptButton = null;
    [SerializeField]
    private Button _denyButton = null;
    [SerializeField]
    private Button _alternateButton = null;

    private System.Action _accept = null;
    private System.Action _deny = null;
    private System.Action _alternateAction = null;

    /// <summary>
    /// The deny label is not passed, so it keeps CreatePopup's default "X".
    /// </summary>
    public static void CreateTwoOptionsPopup(string text, System.Action accept = null, System.Action deny = null, string acceptButtonText = null)
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = ButtonMessages.OK;
        }

        CreatePopup(text, GENERIC_CONFIRM_PREFAB_NAME, accept, deny, acceptButtonText);
    }

    /// <summary>
    /// No deny callback is passed; if the error prefab has a deny button, clicking it only closes
    /// the popup.
    /// </summary>
    public static void CreateErrorPopup(string text, System.Action accept = null, string acceptButtonText = null)
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = ButtonMessages.OK;
        }

        CreatePopup(text, GENERIC_ERROR_PREFAB_NAME, accept, acceptButtonText: acceptButtonText);
    }

    /// <summary>
    /// If alternateButtonText is null or empty, CreatePopup uses the two-option Initialize and the
    /// alternate callback is dropped.
    /// </summary>
    public static void CreateThreeOptionsPopup(string text, System.Action accept, System.Action deny, string acceptButtonText,
        System.Action alternate, string alternateButtonText)
    {
        CreatePopup(text, GENERIC_CONFIRM_THREE_OPTIONS, accept, deny, acceptButtonText, alternate: alternate, alternateButtonText: alternateButtonText);
    }

    /// <summary>
    /// Returns the spawned popup, or null when the prefab cannot be loaded.
    /// </summary>
    public static GameObject CreateInfoPopup(string text, System.Action accept = null, string acceptButtonText = null)
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = ButtonMessages.OK;
        }

        return CreatePopup(text, GENERIC_INFO_PREFAB_NAME, accept, acceptButtonText: acceptButtonText);
    }


    public static GameObject CreateCustomPopup(string text, System.Action accept, System.Action deny, string acceptButtonText, string denyButtonText)
    {
        return CreatePopup(text, GENERIC_CONFIRM_DECLINE_TEXT, accept, deny, acceptButtonText, denyButtonText);
    }

    /// <summary>
    /// Returns null only when the prefab fails to load. A spawned object with no UIConfirmMenu
    /// component is still returned, with none of its text set.
    /// </summary>
    private static GameObject CreatePopup(string text, string prefabName, System.Action accept = null, System.Action deny = null, string acceptButtonText = null, string denyButtonText = "X", System.Action alternate = null, string alternateButtonText = "")
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = ButtonMessages.OK;
        }
        GameObject obj = SkyVuResources.Instance.Load("GUI/" + prefabName) as GameObject;

        if (obj != null)
        {
            GameObject newObj = UIElementSpawner.CreateElementRenderedOnTop(obj, UICanvasType.Popup);

            if (newObj != null)
            {
                //Setup the text
                UIConfirmMenu confirmMenu = newObj.GetComponent<UIConfirmMenu>();
                if (confirmMenu != null)
                {
                    // A non-empty alternate label selects the three-option overload. For example,
                    // CreateThreeOptionsPopup with label "Later" takes this branch, while an empty
                    // label takes the else branch.
                    if (!string.IsNullOrEmpty(alternateButtonText))
                    {
                        confirmMenu.Initialize(text, accept, deny, acceptButtonText, denyButtonText, alternate, alternateButtonText);
                    }
                    else
                    {
                        confirmMenu.Initialize(text, accept, deny, acceptButtonText, denyButtonText);
                    }
                }
            }

            return newObj;
        }
        return null;
    }

    /// <summary>
    /// Only the message text is required. Each label is written only when its text component is
    /// assigned, and the alternate label and action are left untouched.
    /// </summary>
    public void Initialize(string text, System.Action accept = null, System.Action deny = null, string acceptButtonText = null, string denyButtonText = "X")
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = ButtonMessages.OK;
        }

        _messageText.text = text;
        if (_acceptButtonText != null)
        {
            _acceptButtonText.text = acceptButtonText;
        }

        if (_denyButtonText != null)
        {
            _denyButtonText.text = denyButtonText;
        }

        _accept = accept;
        _deny = deny;

        // SetupButtons adds listeners without removing earlier ones, so a second Initialize on the
        // same instance makes one click run its handler twice.
        SetupButtons();

    }

    /// <summary>
    /// Buttons the prefab lacks are skipped. The alternate button is wired even after the
    /// two-option Initialize; there _alternateAction stays null, so a click only closes the popup.
    /// </summary>
    private void SetupButtons()
    {
        if (_acceptButton != null)
            _acceptButton.onClick.AddListener(Accept);
        if (_denyButton != null)
            _denyButton.onClick.AddListener(Deny);
        if (_alternateButton != null)
            _alternateButton.onClick.AddListener(Alternate);
    }

    /// <summary>
    /// There is no OK fallback here; CreatePopup has already replaced an empty accept label before
    /// calling.
    /// </summary>
    public void Initialize(string text, System.Action accept, System.Action deny, string acceptButtonText, string denyButtonText, System.Action alternate, string alternateButtonText)
    {
        _messageText.text = text;
        if (_acceptButtonText != null)
        {
            _acceptButtonText.text = acceptButtonText;
        }

        if (_denyButtonText != null)
        {
            _denyButtonText.text = denyButtonText;
        }

        if (_alternateButtonText != null)
        {
            _alternateButtonText.text = alternateButtonText;
        }

        _accept = accept;
        _deny = deny;
        _alternateAction = alternate;

        SetupButtons();
    }



    private void Alternate()
    {
        if (_alternateAction != null)
        {
            _alternateAction();
        }

        this.gameObject.TrySetActive(false);
        Destroy(this.gameObject);
        return;
    }


    /// <summary>
    /// The callback runs before the popup is deactivated and destroyed, so it can still read the
    /// popup or open a new one. Unity's Destroy takes effect only after the current frame's update.
    /// </summary>
    private void Accept()
    {
        if (_accept != null)
        {
            _accept();
        }

        this.gameObject.TrySetActive(false);
        Destroy(this.gameObject);
        return;
    }

    private void Deny()
    {
        if (_deny != null)
        {
            _deny();
        }

        this.gameObject.TrySetActive(false);
        Destroy(this.gameObject);
        return;
    }
}
