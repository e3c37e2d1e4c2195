/*
 * Fills a details panel from an item profile. The attribute block is shown only for a weapon
 * profile that is not display-only; any other profile hides it.
 */
using Constants;
using TMPro;
using UnityEngine;

public class UIEquipmentDetails : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _title;
    [SerializeField]
    private TextMeshProUGUI _description;
    [SerializeField]
    private GameObject _attributes;
    [SerializeField]
    private TextMeshProUGUI _damage;
    [SerializeField]
    private TextMeshProUGUI _reloadSpeed;
    [SerializeField]
    private TextMeshProUGUI _fireRate;
    [SerializeField]
    private TextMeshProUGUI _ammo;

    public void DisplayProfile(BaseProfile profile)
    {
        gameObject.SetActive(true);

        _title.text = profile.Name;
        _description.text = profile.Description;
        var weaponProfile = profile as WeaponProfile;

        if (weaponProfile != null && !weaponProfile.IsDisplayOnly)
        {
            _attributes.SetActive(true);
            // Damage and ammo have no decimals, so 12.6 shows as "13". Reload time and fire rate
            // have one decimal, so 1.26 shows as "1.3".
            _damage.text = weaponProfile.Damage.ToString("F0");
            _reloadSpeed.text = weaponProfile.ReloadTime.ToString("F1");
            _fireRate.text = weaponProfile.FireRate.ToString("F1");
            _ammo.text = weaponProfile.AmmoCapacity.ToString("F0");
        }
        else
        {
            _attributes.SetActive(false);
        }
    }
}
