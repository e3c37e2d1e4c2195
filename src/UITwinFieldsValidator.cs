using TMPro;
using UnityEngine;

/// <summary>
/// An entry typed twice, such as an email and its confirmation: valid when it is filled in and both
/// fields hold the same text.
/// </summary>
public class UITwinFieldsValidator : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField _field;

    [SerializeField]
    private TMP_InputField _confirmField;

    public string Value
    {
        get { return _field.text; }
    }

    public bool IsValid
    {
        get { return !string.IsNullOrEmpty(_field.text) && _field.text == _confirmField.text; }
    }

    public void Clear()
    {
        _field.text = string.Empty;
        _confirmField.text = string.Empty;
    }
}
