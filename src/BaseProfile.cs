/*
 * Turns a GameItem into a profile with type, name, cost, icon, rarity and level data. The GameItem
 * constructor runs LoadFromGameItem, then GetAttributes, where each subclass parses CustomData
 * into _attributes, then SetAttributes, which copies _attributes into properties; overrides call
 * base.SetAttributes first. The copy constructor behind Clone shares the original's GameItem and
 * parsed data and reruns only LoadFromGameItem and SetAttributes, so later property changes on the
 * original are not carried over, apart from changes to the shared GameItem.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BaseProfile
{
	public BaseProfile(GameItem gameItem)
	{
		this.gameItem = gameItem;
		ProfileType = Enum<Constants.ItemType>.Parse(gameItem.ItemType);

		// These overrides run before any derived constructor body, so they can rely only on
		// gameItem, ProfileType and _attributes.
		LoadFromGameItem();
		GetAttributes();
		SetAttributes();
	}

	public BaseProfile(BaseProfile otherProfile)
	{
		this.gameItem = otherProfile.gameItem;
		// Both references are shared rather than copied, so an OverrideCost on either profile
		// changes the Cost the other reads.
		this._attributes = otherProfile._attributes;
		ProfileType = otherProfile.ProfileType;

		LoadFromGameItem();
		SetAttributes();
	}

	public int ReleaseVersion { get; protected set; }
	public string GameItemId { get { return gameItem.GameItemId; } }
	public string Name { get; set; }
	public string Description { get; set; }
	public int LevelRequirement { get; set; }
	public Dictionary<Enums.CurrencyType, uint> Cost { get { return gameItem.Cost; } }
	public bool IsForSale { get; set; }
	public string IconName { get; set; }
	public Sprite Icon { get { return SkyVuResources.Instance.Load<Sprite>(IconName); } }

	public Sprite TypeIcon { get { return SkyVuResources.Instance.Load<Sprite>(string.Format("ItemTypeIcons/{0}", ProfileType)); } }

	public bool HasCost
	{
		get
		{
			return (Cost != null ? Cost.Any(c => c.Key > 0) : false);
		}
	}

	public int SortOrder { get; set; }
	public bool IsOwned	{ get { return UserInventoryManager.HasGameItem(GameItemId); } }
	public GameItem gameItem { get; private set; }
	public Constants.ItemType ProfileType { get; private set; }
	public Rarity Rarity { get; private set; }
	public Color RarityColor { get; set; }
	/// <summary>
	/// Throws InvalidOperationException when Cost is empty; after OverrideCost(type, amount) it is
	/// that single currency.
	/// </summary>
	public Enums.CurrencyType FirstCostType { get { return Cost.Keys.First<Enums.CurrencyType>(); } }
	public int FirstCostAmount { get { return (int)Cost[FirstCostType]; } }

	public void OverrideCost(Enums.CurrencyType type, int amount)
	{
		gameItem.Cost = new Dictionary<Enums.CurrencyType, uint>
		{ 
			{ type, (uint)amount} 
		};
	}

	public void OverrideCost(Dictionary<string, uint> newCosts)
	{
		// Refills the existing dictionary in place, and Add throws ArgumentException if two keys
		// parse to the same currency.
		gameItem.Cost.Clear();

		foreach (KeyValuePair<string, uint> entry in newCosts)
		{
			gameItem.Cost.Add(Enum<Enums.CurrencyType>.Parse(entry.Key), entry.Value);
		}
	}

	public abstract BaseProfile Clone();

	protected virtual void LoadFromGameItem()
	{
		if (!string.IsNullOrEmpty(gameItem.Title))
		{
			Name = gameItem.Title;
		}

		if (!string.IsNullOrEmpty(gameItem.Description))
		{
			Description = gameItem.Description;
		}
	}

	protected abstract void GetAttributes();

	protected virtual void SetAttributes()
	{
		ReleaseVersion = _attributes.ReleaseVersion;

		if (!string.IsNullOrEmpty(_attributes.IconName))
		{
			IconName = _attributes.IconName;
		}

		LevelRequirement = _attributes.LevelRequirement;
		SortOrder = _attributes.SortOrder;
		this.Rarity = Enum<Rarity>.Parse(_attributes.Rarity ?? Rarity.Common.ToString());
		// A null rarity string falls back to Common, and any level of 0 or more counts as for
		// sale, while -1 does not.
		IsForSale = LevelRequirement >= 0;
	}

	protected BaseProfileData _attributes;
}
