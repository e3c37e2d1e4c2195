using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An on/off button: a click flips it. Setting On to a new value raises Toggled, as Unity's Toggle
/// does for isOn.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIToggleButton : MonoBehaviour
{
    [SerializeField]
    private GameObject _onGraphic;
    [SerializeField]
    private GameObject _offGraphic;

    private bool _on;

    public event Action<bool> Toggled;

    public bool On
    {
        get { return _on; }
        set
        {
            if (_on == value)
            {
                return;
            }
            _on = value;
            UpdateGraphics();
            Toggled?.Invoke(_on);
        }
    }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => On = !On);
        UpdateGraphics();
    }

    private void UpdateGraphics()
    {
        if (_onGraphic != null)
        {
            _onGraphic.SetActive(_on);
        }
        if (_offGraphic != null)
        {
            _offGraphic.SetActive(!_on);
        }
    }
}
