/*
 * Shows the details of one shop item and runs its purchase. Display fills the popup from a
 * profile, enables Buy only when the player can afford the item and records an opened event.
 * OnBuyClick subscribes to the purchasing manager's result events for that one request and then
 * starts the purchase. Either result unsubscribes both handlers: failure re-enables Buy if the
 * item is still affordable, while success records a purchase event and closes the popup. _profile
 * is the shared state; Display sets it and Close clears it.
 */
using Analytics;
using Analytics.Schemas;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lobby
{
    public class UIPurchaseItemPopup : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI _titleText;

        [SerializeField] private Image _icon;

        [SerializeField] private Image _typeIcon;

        [SerializeField] private CurrencyDisplay _costDisplay;

        [SerializeField] private TextMeshProUGUI _description;

        [SerializeField] private Button _buyButton;

        [SerializeField] private GameObject _overlay;

        [SerializeField] private Button[] _closeButtons;

        /// <summary>
        /// Null while the popup is closed; Close checks it, so a second Close records no further
        /// closed event.
        /// </summary>
        private BaseProfile _profile;

        private void Awake()
        {
            _buyButton.onClick.AddListener(OnBuyClick);

            foreach (var closeButton in _closeButtons)
            {
                closeButton.onClick.AddListener(Close);
            }
        }

        public void Display(BaseProfile profile)
        {
            _overlay.SetActive(false);
            _profile = profile;
            
            // Appends the rarity in parentheses inside a rich-text color tag built from the rarity
            // color's hex value.
            _titleText.text = $"{_profile.Name} <color=#{_profile.RarityColor.ToHexString()}>({_profile.Rarity})</color>";
            _icon.sprite = _profile.Icon;
            _typeIcon.sprite = profile.TypeIcon;
            
            _costDisplay.UpdateCanAffordDisplay = true;
            _costDisplay.Set(_profile.FirstCostType, _profile.FirstCostAmount, false);
            
            _description.text = _profile.Description;
            _buyButton.interactable = CurrencyManager.CanAfford(_profile);

            gameObject.SetActive(true);
            
            AnalyticsManager.RecordEvent(new ShopItemDetailsOpenedEvent("shop", _profile.GameItemId));
        }

        private void OnBuyClick()
        {
            // Affordability is checked again because the player's currency may have changed since
            // Display set the button state.
            if (_profile == null || !CurrencyManager.CanAfford(_profile))
            {
                return;
            }

            _overlay.SetActive(true);
            // Keeping Buy disabled while the request is pending stops a second click from
            // subscribing the handlers twice.
            _buyButton.interactable = false;
            
            PurchasingManager.PurchaseGameItemSucceeded += OnPurchaseGameItemSucceeded;
            PurchasingManager.PurchaseGameItemFailed += OnPurchaseGameItemFailed;
            PurchasingManager.PurchaseGameItem(_profile);
        }

        private void OnPurchaseGameItemFailed(string error)
        {
            PurchasingManager.PurchaseGameItemSucceeded -= OnPurchaseGameItemSucceeded;
            PurchasingManager.PurchaseGameItemFailed -= OnPurchaseGameItemFailed;

            _buyButton.interactable = CurrencyManager.CanAfford(_profile);
            _overlay.SetActive(false);
        }

        private void OnPurchaseGameItemSucceeded(string gameItemId, Enums.CurrencyType currencyType)
        {
            PurchasingManager.PurchaseGameItemSucceeded -= OnPurchaseGameItemSucceeded;
            PurchasingManager.PurchaseGameItemFailed -= OnPurchaseGameItemFailed;

            if (_profile != null)
            {
                AnalyticsManager.RecordEvent(new ShopItemPurchasedEvent("shop", _profile.GameItemId));
            }

            Close();
        }
        
        private void Close()
        {
            if (_profile != null)
            {
                AnalyticsManager.RecordEvent(new ShopItemDetailsClosedEvent("shop", _profile.GameItemId));
            }

            _profile = null;
            gameObject.SetActive(false);
        }
    }
}
