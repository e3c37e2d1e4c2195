/*
 * An asset that maps each Rarity to a display color, searched in list order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/RarityToColorList")]
public class RarityToColorList : ScriptableObject
{
    [SerializeField] private List<RarityToColor> _rarityToColor;

    public Color GetColorForRarity(Rarity rarity)
    {
        // White is the fallback when no entry matches, and when entries repeat, the first one
        // wins.
        var result = Color.white;
        var data = _rarityToColor.FirstOrDefault(d => d.Rarity == rarity);
        if (data != null)
            result = data.Color;
        return result;
    }
}

[System.Serializable]
public class RarityToColor
{
    public Rarity Rarity;
    public Color Color;
}
