/*
 * Shows one bundled item's icon in a DLC card or kit popup; the type icon container stays hidden
 * unless the two-sprite overload supplies a type icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFeaturedDLCItem : MonoBehaviour
{
    [SerializeField] private Image _icon;

    [SerializeField] private Image _typeIcon;

    [SerializeField] private GameObject _typeIconContainer;

    public void Display(Sprite icon)
    {
        _icon.sprite = icon;
        _typeIconContainer.SetActive(false);
    }
    
    public void Display(Sprite icon, Sprite typeIcon)
    {
        Display(icon);
        _typeIcon.sprite = typeIcon;
        _typeIconContainer.SetActive(true);
    }
}
