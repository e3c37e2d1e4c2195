/*
 * Toggle-driven tab that activates its content objects while on and deactivates them while off.
 * Start applies the default directly and then listens for changes, and OnValueChanged acts only on
 * real transitions tracked in _wasOn.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UITab : MonoBehaviour
{
    [SerializeField] protected Toggle _toggle;
    [SerializeField] protected bool _onByDefault;
    [SerializeField] protected GameObject[] _content;

    private bool _wasOn;

    public Toggle Toggle
    {
        get { return _toggle; }
    }

    /// <summary>
    /// Fills _toggle from the required Toggle when the component is reset in the editor.
    /// </summary>
    private void Reset()
    {
        _toggle = GetComponent<Toggle>();
    }

    private void Start()
    {
        // isOn is set before AddListener, so this default never reaches OnValueChanged;
        // SetContentState is called directly instead.
        _toggle.isOn = _onByDefault;
        _wasOn = _toggle.isOn;
        SetContentState(_toggle.isOn);
        _toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(bool isOn)
    {
        if (isOn && !_wasOn)
        {
            SetContentState(true);
        }
        else if (!isOn && _wasOn)
        {
            SetContentState(false);
        }

        _wasOn = isOn;
    }

    private void SetContentState(bool isActive)
    {
        foreach (var content in _content)
        {
            content.SetActive(isActive);
        }
    }
}
