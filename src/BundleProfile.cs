using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// A bundle of catalog items, sold as a DLC when DLCAppId is set. Its items are looked up through
/// ProfileManager on each read, so they follow a catalogue reload.
/// </summary>
public class BundleProfile : BaseProfile
{
	public BundleProfile(GameItem gameItem) : base(gameItem) { }
	public BundleProfile(BundleProfile profile) : base(profile) { }

	public uint DLCAppId { get; private set; }
	public Color BackgroundColor { get; private set; }

	/// <summary>
	/// Ids that name no loaded profile are left out.
	/// </summary>
	public IEnumerable<BaseProfile> BundledItems
	{
		get
		{
			return gameItem.BundledItemIds
				.Select(id => ProfileManager.Instance.GetUnknownProfile(id))
				.Where(profile => profile != null);
		}
	}

	public override BaseProfile Clone()
	{
		return new BundleProfile(this);
	}

	protected override void GetAttributes()
	{
		_attributes = BundleProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();

		BundleProfileData data = _attributes as BundleProfileData;

		DLCAppId = data.DLCAppId;
		BackgroundColor = ParseHexColor(data.BackgroundHexColor);
	}

	/// <summary>
	/// Reads "#RRGGBB" or "#RRGGBBAA"; anything else is white.
	/// </summary>
	private static Color ParseHexColor(string hex)
	{
		uint value;
		string digits = (hex ?? string.Empty).TrimStart('#');
		if ((digits.Length != 6 && digits.Length != 8)
			|| !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return Color.white;
		}
		if (digits.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}
		return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
	}
}
