/*
 * Displays one IAP profile as a store button and raises Clicked with the profile's GameItemId when
 * pressed. Populate must run before a click, since the id comes from the stored profile.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class UIIAPStoreItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _coinAmountText;
    [SerializeField] private TextMeshProUGUI _priceText;
    [SerializeField] private Image _icon;
    [SerializeField] private Button _button;
    [SerializeField] private LayoutGroup _layoutGroup;

    public event Action<string> Clicked;
    private void RaiseClicked()
    {
        if (Clicked != null)
        {
            Clicked(_profile.GameItemId);
        }
    }

    private IAPProfile _profile;

    private void Awake()
    {
        _button.onClick.AddListener(RaiseClicked);
    }

    public void Populate(IAPProfile profile)
    {
        _profile = profile;

        _titleText.text = _profile.Name;
        // N0 adds group separators and no decimals, for example 12000 shows as 12,000 in an
        // English culture.
        _coinAmountText.text = _profile.CoinAmount.ToString("N0");

        // FirstCostAmount is in hundredths, so 499 becomes 4.99 and prints as a currency string in
        // the current culture.
        float priceAmount = _profile.FirstCostAmount / 100.0f;
        _priceText.text = priceAmount.ToString("C");

        _icon.sprite = _profile.Icon;
    }

    private void OnEnable()
    {
        StartCoroutine(RebuildAfterFrame());
    }

    private IEnumerator RebuildAfterFrame()
    {
        // Waits until the end of the frame so the populated texts and icon are laid out before the
        // rebuild.
        yield return new WaitForEndOfFrame();

        _layoutGroup.SetLayoutHorizontal();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutGroup.transform as RectTransform);
    }
}
