/*
 * Applies the crosshair-size setting as a uniform scale, so a value of 1.5 sets all three axes to
 * 1.5. OnDestroy removes the listener so the settings manager stops calling into a destroyed
 * object.
 */
using Constants;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Listens to <see cref="PlayerPrefConstants.GameSettings.CrosshairSize"/>
/// and scales the crosshair accordingly.
/// </summary>
public class UICrosshairSizeController : MonoBehaviour
{
    private void Awake()
    {
        PlayerPrefsManager.AddListener<float>(PlayerPrefConstants.GameSettings.CrosshairSize.ToString(), OnCrosshairSizeChanged);
    }

    private void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener<float>(PlayerPrefConstants.GameSettings.CrosshairSize.ToString(), OnCrosshairSizeChanged);
    }

    private void OnCrosshairSizeChanged(float value)
    {
        transform.localScale = new Vector3(value, value, value);
    }
}
