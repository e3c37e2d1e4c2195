using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with a title and a close button; Display shows it, closing hides it.
/// </summary>
public class BasePopup : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _title = null;
    [SerializeField]
    private Button _closeButton = null;

    protected virtual void Start()
    {
        _closeButton.onClick.AddListener(OnCloseClick);
    }

    public void Display(string title)
    {
        _title.text = title;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        OnCloseClick();
    }

    protected virtual void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
