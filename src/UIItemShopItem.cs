/*
 * One shop slot: Display shows a profile's name, icon and first cost, and turns on a sold-out
 * overlay when the inventory already holds the item. UpdateDisplay repeats this with the stored
 * profile, and a button click raises Clicked with that profile.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIItemShopItem : MonoBehaviour
{
    [SerializeField] private Image _icon;
    
    [SerializeField] private CurrencyDisplay _currencyDisplay;
    
    [SerializeField] private Image _overlay;
    
    [SerializeField] private Button _button;
    
    [SerializeField] private TextMeshProUGUI _titleText;
    
    public event Action<BaseProfile> Clicked;

    private BaseProfile _profile;

    private void Awake()
    {
        _button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Clicked(_profile);
    }

    public void Display(BaseProfile profile)
    {
        _profile = profile;
        _titleText.text = _profile.Name;
        _icon.sprite = profile.Icon;
        
        _currencyDisplay.UpdateCanAffordDisplay = true;
        _currencyDisplay.Set(profile.FirstCostType, profile.FirstCostAmount, false);
        
        if (UserInventoryManager.HasGameItem(profile))
        {
            DisplaySoldOut();
        }
        else
        {
            DisplayAvailable();
        }
    }

    public void UpdateDisplay()
    {
        // Needs Display to have been called first; showing the stored profile again refreshes its
        // ownership and affordability.
        Display(_profile);
    }

    private void DisplayAvailable()
    {
        _overlay.gameObject.SetActive(false);
    }

    private void DisplaySoldOut()
    {
        _overlay.gameObject.SetActive(true);
    }
}
