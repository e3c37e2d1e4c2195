/*
 * Plain data record for a catalog item: its ids, text, raw custom data, costs and currency bundle
 * by currency type, attributes and bundled item ids.
 */
using System.Collections.Generic;

public class GameItem {
	public string GameItemId;
	public string CatalogName;
	public string ItemType;
	public string Title;
	public string Description;
	public string CustomData;
	public Dictionary<Enums.CurrencyType, uint> Cost;
	public List<GameItemAttribute> Attributes;
	public Dictionary<Enums.CurrencyType, uint> CurrencyBundle;
	public List<string> BundledItemIds;

	/// <summary>
	/// Builds a placeholder item whose id is "No" followed by the item type's name. Its collections
	/// are empty rather than null, while CatalogName, Title and Description stay null.
	/// </summary>
	public static GameItem NoGameItem(Constants.ItemType itemType) {
		return new GameItem {
			GameItemId = string.Format("No{0}", itemType),
			ItemType = itemType.ToString(),
			CustomData = "{\"ReleaseVersion\": \"1\",\"Rarity\":\"Common\"}",
			Attributes = new List<GameItemAttribute>(),
			Cost = new Dictionary<Enums.CurrencyType, uint>(),
			CurrencyBundle = new Dictionary<Enums.CurrencyType, uint>(),
			BundledItemIds = new List<string>(),
		};
	}
}
