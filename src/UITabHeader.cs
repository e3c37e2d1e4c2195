using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab's header: a click selects it in the UITabManager above it; selected, it tints and shows
/// its page, otherwise it dims and hides the page.
/// </summary>
[RequireComponent(typeof(Button))]
public class UITabHeader : MonoBehaviour
{
    [SerializeField]
    private string _labelText;
    [SerializeField]
    private GameObject _content;
    [SerializeField]
    private Image _background;
    [SerializeField]
    protected Color _selectedColor = Color.white;
    [SerializeField]
    protected Color _hiddenColor = Color.gray;

    public string LabelText
    {
        get { return _labelText; }
    }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => GetComponentInParent<UITabManager>().TabSelected(this));
    }

    public virtual void Show()
    {
        _content.SetActive(true);
        _background.color = _selectedColor;
    }

    public virtual void Hide()
    {
        _content.SetActive(false);
        _background.color = _hiddenColor;
    }
}
