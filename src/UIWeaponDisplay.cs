using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's ammunition counter: shots left of the magazine, as text and as a fill.
/// </summary>
public class UIWeaponDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _shotsRemainingText;
    [SerializeField] private TextMeshProUGUI _magazineSizeText;
    [SerializeField] private Image _magazineFill;

    private int _magazineSize = 1;

    public int MagazineSize
    {
        set
        {
            _magazineSize = value;
            _magazineSizeText.text = value.ToString();
        }
    }

    public int ShotsRemaining
    {
        set
        {
            _shotsRemainingText.text = value.ToString();
            _magazineFill.fillAmount = _magazineSize > 0 ? (float)value / _magazineSize : 0f;
        }
    }
}
