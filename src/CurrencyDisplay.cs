/*
 * Shows a currency icon and amount. When can-afford tracking is on, it also colours the amount by
 * whether the player can afford the last amount set. Tracking subscribes to
 * CurrencyManager.CurrencyChanged and re-checks the stored type and amount on every currency
 * change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _currencyAmount = null;

    [SerializeField]
    private Image _currencyIcon = null;

    [SerializeField]
    private Color _canAffordColor = Color.black;

    [SerializeField]
    private Color _canNotAffordColor = Color.red;

    private bool _updateCanAffordDisplay = false;
    public bool UpdateCanAffordDisplay
    {
        // Removing before adding keeps at most one subscription; the early return skips work when
        // the value is unchanged.
        set
        {
            if (_updateCanAffordDisplay == value)
            {
                return;
            }

            _updateCanAffordDisplay = value;

            if (value)
            {
                CurrencyManager.CurrencyChanged -= UpdateCanAfford;
                CurrencyManager.CurrencyChanged += UpdateCanAfford;
            }
            else
            {
                CurrencyManager.CurrencyChanged -= UpdateCanAfford;
            }
        }
    }

    private Enums.CurrencyType _type;
    private int _amount = 0;

    private void OnDestroy()
    {
        // Unsubscribes unconditionally, which is harmless if tracking was never turned on.
        CurrencyManager.CurrencyChanged -= UpdateCanAfford;
    }

    /// <summary>
    /// The event's arguments are ignored; any currency change re-checks the stored type and amount.
    /// </summary>
    private void UpdateCanAfford(Enums.CurrencyType updatedType, int updatedAmount)
    {
        _currencyAmount.color = CurrencyManager.CanAfford(_type, _amount) ? _canAffordColor : _canNotAffordColor;
    }

    private void Set(Enums.CurrencyType type, string amount, bool usePlus = false)
    {
        // The icon is optional, so displays without one show only the text.
        if (_currencyIcon != null)
        {
            _currencyIcon.sprite = CurrencyManager.GetCurrencyImage(type);
            _currencyIcon.gameObject.SetActive(true);
        }

        // usePlus prefixes "+ ", so 500 with usePlus shows "+ 500".
        _currencyAmount.text = string.Format("{0}{1:n0}", usePlus ? "+ " : string.Empty, amount);
        _currencyAmount.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stores the type and amount for later can-afford checks, then shows the amount with group
    /// separators, e.g. 12345 as "12,345" in an English culture.
    /// </summary>
    public void Set(Enums.CurrencyType type, int amount, bool usePlus = false)
    {
        _type = type;
        _amount = amount;

        if (_updateCanAffordDisplay)
        {
            UpdateCanAfford(type, amount);
        }

        // The amount is formatted here before being passed to the string overload.
        Set(type, amount.ToString("n0"), usePlus);
    }

    public void Clear()
    {
        // Hides the display rather than emptying it; the next Set shows it again.
        _currencyAmount.gameObject.SetActive(false);

        if (_currencyIcon != null)
        {
            _currencyIcon.gameObject.SetActive(false);
        }
    }
}
