/*
 * Popup for a real-money DLC kit: it shows the bundle's name through the base popup, along with
 * its price, description and an icon pair per bundled item, and Buy opens the bundle's Steam DLC
 * store page. Closing clears the bundle and destroys the spawned item icons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPurchaseKitPopup : BasePopup
{
    [SerializeField] private TextMeshProUGUI _cost;
    
    [SerializeField] private TextMeshProUGUI _description;
    
    [SerializeField] private UIFeaturedDLCItem _dlcItemPrefab;
    
    [SerializeField] private Transform _dlcItemContainer;
    
    [SerializeField] private Button _buyButton;

    [SerializeField] private GameObject _overlay;

    private BundleProfile _kitBundle;

    protected override void Start()
    {
        base.Start();
        
        _buyButton.onClick.AddListener(OnBuyClick);
    }

    public void Display(BundleProfile kitProfile)
    {
        _kitBundle = kitProfile;
        _overlay.SetActive(false);
        Display(_kitBundle.Name);
        _cost.text = $"${_kitBundle.Cost[Enums.CurrencyType.RM]/100f:#.00}";
        _description.text = _kitBundle.Description;

        foreach (var bundledItem in _kitBundle.BundledItems)
        {
            var uiFeaturedDLCItem = Instantiate(_dlcItemPrefab, _dlcItemContainer);
            uiFeaturedDLCItem.Display(bundledItem.Icon, bundledItem.TypeIcon);
        }
    }
    
    private void OnBuyClick()
    {
        SteamAbstractionLayer.OpenSteamDLCStorePage(_kitBundle.DLCAppId);
    }

    protected override void OnCloseClick()
    {
        base.OnCloseClick();
        _kitBundle = null;
        // Removing the icons here matters because Display adds new ones without clearing the
        // container, so reopening the popup would otherwise repeat them.
        _dlcItemContainer.DestroyChildren();
    }
}
