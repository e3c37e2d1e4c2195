using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

public class InventoryItem {
	public string GameItemId;
	public string ItemInstanceId;
	public string ItemType;
	public int? RemainingUses;
	public DateTime? Expiration;
	public DateTime? PurchaseDate;
	public Dictionary<string, string> Data;

	/// <summary>
	/// Data starts empty here.
	/// </summary>
	public InventoryItem() {
		Data = new Dictionary<string, string>();
	}

	public InventoryItem(ItemInstance item) {
		GameItemId = item.ItemId;
		ItemType = item.ItemClass;
		RemainingUses = item.RemainingUses;
		Expiration = item.Expiration;
		PurchaseDate = item.PurchaseDate;
		ItemInstanceId = item.ItemInstanceId;
		Data = new Dictionary<string, string>();
		//item.CustomData can sometimes be null
		if (item.CustomData != null) {
			// Keeps the SDK item's own dictionary rather than a copy. When CustomData is null,
			// Data stays empty.
			Data = item.CustomData;
		}
	}

	/// <summary>
	/// Data is copied entry by entry, so the two items don't share it.
	/// </summary>
	public InventoryItem(InventoryItem item) {
		GameItemId = item.GameItemId;
		ItemInstanceId = item.ItemInstanceId;
		ItemType = item.ItemType;
		RemainingUses = item.RemainingUses;
		Expiration = item.Expiration;
		PurchaseDate = item.PurchaseDate;
		Data = new Dictionary<string, string>();
		foreach (var kvp in item.Data) {
			Data.Add(kvp.Key, kvp.Value);
		}
	}
}
