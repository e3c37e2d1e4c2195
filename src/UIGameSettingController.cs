/*
 * Base for a settings widget bound to one PlayerPrefs key named by the _settingKeyName enum. Init
 * loads the saved value when the key exists; otherwise it applies and saves the default. IsDirty
 * tracks unsaved edits.
 */
using UnityEngine;

public abstract class UIGameSettingController : MonoBehaviour
{
    [SerializeField]
    protected Constants.PlayerPrefConstants.GameSettings _settingKeyName;

    public bool IsDirty { get; protected set; }

    public virtual void Init()
    {
        if (PlayerPrefs.HasKey(_settingKeyName.ToString()))
        {
            SetValueFromSave();
        }
        else
        {
            SetDefaultValue();
        }

        // Cleared last, because loading a value can fire the widget's change handlers, which mark
        // it dirty.
        IsDirty = false;
    }

    public abstract void SetDefaultValue();
    public abstract void SetValueFromSave();
    public abstract void SaveValue();

    protected virtual void SaveValue(float newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }

    protected virtual void SaveValue(int newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }

    protected virtual void SaveValue(string newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }

    protected virtual void SaveValue(bool newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }
}
