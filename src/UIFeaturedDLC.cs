/*
 * Presents the featured DLC bundle from ProfileManager as a clickable card showing its name,
 * real-money price, icon, background and one icon per bundled item. Clicking opens the kit
 * purchase popup, and an owned overlay is shown when the inventory already has the bundle. Steam
 * events mark the card owned after a purchase and close the kit popup when the Steam overlay is
 * dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIFeaturedDLC : MonoBehaviour
{
    [SerializeField] private Button _button;

    [SerializeField] private TextMeshProUGUI _dlcName;

    [SerializeField] private TextMeshProUGUI _cost;

    [SerializeField] private Image _icon;

    [SerializeField] private UIFeaturedDLCItem _dlcItemPrefab;

    [SerializeField] private Transform _dlcItemContainer;

    [SerializeField] private Image _background;

    [SerializeField] private UIPurchaseKitPopup _purchaseKitPopup;

    [SerializeField] private GameObject _overlay;

    [SerializeField] private DLCValidationOverlayPopup _dlcValidationOverlayPopup;

    private BundleProfile _featuredDLC;

    private void Start()
    {
        _button.onClick.AddListener(OnClick);
        Display(ProfileManager.Instance.GetFeaturedDLC());
        SteamAbstractionLayer.DLCPurchased += OnDLCPurchased;
        SteamAbstractionLayer.SteamOverlayStateChanged += OnSteamOverlayStateChanged;
    }

    private void OnDestroy()
    {
        SteamAbstractionLayer.DLCPurchased -= OnDLCPurchased;
        SteamAbstractionLayer.SteamOverlayStateChanged -= OnSteamOverlayStateChanged;
    }

    public void Display(BundleProfile featuredDLC)
    {
        _featuredDLC = featuredDLC;
        _dlcName.text = _featuredDLC.Name;
        _icon.sprite = _featuredDLC.Icon;

        // The cost is read in hundredths under the RM currency key, so 499 is shown as $4.99.
        _cost.text = $"${_featuredDLC.Cost[Enums.CurrencyType.RM] / 100f:#.00}";

        _background.color = _featuredDLC.BackgroundColor;

        foreach (var bundledItem in _featuredDLC.BundledItems)
        {
            var uiFeaturedDLCItem = Instantiate(_dlcItemPrefab, _dlcItemContainer);
            uiFeaturedDLCItem.Display(bundledItem.Icon);
        }

        _overlay.SetActive(UserInventoryManager.HasGameItem(_featuredDLC.GameItemId));
    }

    private void OnSteamOverlayStateChanged(bool active)
    {
        // Closing the popup only when the overlay turns off leaves it open while the Steam store
        // page is shown.
        if (!active)
        {
            _purchaseKitPopup.Close();
        }
    }

    private void OnDLCPurchased(BundleProfile dlcBundle)
    {
        // Any DLC purchase shows the processing message, but only a matching GameItemId marks this
        // card as owned.
        if (_featuredDLC.GameItemId == dlcBundle.GameItemId)
        {
            _overlay.SetActive(true);
        }

        _dlcValidationOverlayPopup.Display("Processing purchase...");
    }

    private void OnClick()
    {
        _purchaseKitPopup.Display(_featuredDLC);
    }
}
