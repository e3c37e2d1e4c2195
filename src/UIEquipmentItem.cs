/*
 * One selectable inventory row built on a Toggle. Init binds a profile and a toggle group and
 * loads the row's icons. Toggle changes become Selected or Unselected events only when the state
 * really flips, and OnEnable re-syncs the row with the toggle's current state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SkyVu.Common;


[RequireComponent(typeof(Toggle))]
public class UIEquipmentItem : MonoBehaviour
{
    [SerializeField]
    private Image _icon = null;
    [SerializeField]
    private Image _typeIcon = null;
    [SerializeField]
    private Image _activeBackground = null;
    [SerializeField]
    private Toggle _toggle = null;

    /// <summary>
    /// Null until Init runs. While it is null, Select and UnSelect still switch the background but
    /// raise no event.
    /// </summary>
    public BaseProfile profile { get; private set; }
    public bool IsOwned { get { return this.profile.IsOwned; } }

    public Toggle Toggle { get { return _toggle; } }

    private event Action<UIEquipmentItem> _selected = null;
    public event Action<UIEquipmentItem> Selected
    {
        add { _selected += value; }
        remove { _selected -= value; }
    }

    private event Action<UIEquipmentItem> _unselected = null;
    public event Action<UIEquipmentItem> Unselected
    {
        add { _unselected += value; }
        remove { _unselected -= value; }
    }

    // Use this for initialization
    private void Awake()
    {
        // The flag starts from the toggle's real initial state, so OnValueChanged compares later
        // changes against the right starting value.
        _wasOn = _toggle.isOn;
        _toggle.onValueChanged.AddListener(OnValueChanged);
    }

    /// <summary>
    /// The row may have been toggled while inactive. Re-applying the state here fixes the
    /// background and raises the matching event again.
    /// </summary>
    private void OnEnable()
    {
        if (_toggle.isOn)
        {
            Select();
        }
        else
        {
            UnSelect();
        }
    }

    public void Init(BaseProfile profile, ToggleGroup group)
    {
        _toggle.interactable = true;

        _toggle.group = group;
        this.profile = profile;

        // When the sprite is missing, the icon keeps its prior state and only a warning is logged.
        if (!string.IsNullOrEmpty(profile.IconName))
        {
            Sprite sprite = SkyVuResources.Instance.Load<Sprite>(profile.IconName);
            if (sprite != null)
            {
                _icon.sprite = sprite;
                _icon.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogWarningFormat("Could not find icon [{0}] for [{1}]", profile.IconName, profile.Name);
            }
        }

        // The sprite path is built from the enum name, so each ProfileType needs a sprite under
        // ItemTypeIcons with that exact name.
        _typeIcon.sprite = SkyVuResources.Instance.Load<Sprite>($"ItemTypeIcons/{profile.ProfileType}");
    }

    private bool _wasOn = false;
    /// <summary>
    /// Acts only on off-to-on and on-to-off changes. A repeated value, such as on followed by on,
    /// raises nothing.
    /// </summary>
    private void OnValueChanged(bool isOn)
    {
        if (!_wasOn && isOn)
        {
            Select();
        }
        else if (_wasOn && !isOn)
        {
            UnSelect();
        }

        _wasOn = isOn;
    }

    public void Select()
    {
        _activeBackground.gameObject.SetActive(true);

        if (this.profile == null)
        {
            return;
        }

        if (_selected != null)
        {
            _selected(this);
        }
    }

    public void UnSelect()
    {
        _activeBackground.gameObject.SetActive(false);

        if (this.profile == null)
        {
            return;
        }

        if (_unselected != null)
        {
            _unselected(this);
        }
    }
}
