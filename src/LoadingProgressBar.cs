using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boot's progress bar: a filled image and a label.
/// </summary>
public class LoadingProgressBar : MonoBehaviour
{
    [SerializeField]
    private Image _fill = null;
    [SerializeField]
    private TextMeshProUGUI _label = null;

    /// <summary>
    /// A null label keeps the one shown.
    /// </summary>
    public void UpdateProgressPercent(float percent, string label = null)
    {
        _fill.fillAmount = percent;
        if (label != null)
        {
            _label.text = label;
        }
    }
}
