/*
 * Reads IsConsumable from IAPProfileData and takes CoinAmount from the GP entry of the GameItem's
 * CurrencyBundle.
 */
using UnityEngine;

public class IAPProfile : BaseProfile
{
	public IAPProfile(GameItem gameItem) : base(gameItem)
	{
		
	}

	public IAPProfile(IAPProfile profile) : base(profile) {		
	}

	public bool IsConsumable { get; protected set; }
	public int CoinAmount { get; protected set; }

	public override BaseProfile Clone()
	{
		return new IAPProfile(this);
	}

	protected override void GetAttributes()
	{
		_attributes = IAPProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes() 
	{
		base.SetAttributes();
			
		IAPProfileData data = _attributes as IAPProfileData;	

		IsConsumable = data.IsConsumable;

		// Without a GP entry CoinAmount keeps its default 0, and the stored uint is cast to int.
		if (gameItem.CurrencyBundle.ContainsKey(Enums.CurrencyType.GP))
		{
			CoinAmount = (int)(gameItem.CurrencyBundle[Enums.CurrencyType.GP]);
		}
	}
		
}
