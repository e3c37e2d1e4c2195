using UnityEngine;

/// <summary>
/// Store bundle definition; BackgroundHexColor is kept as text and DLCAppId ties it to a DLC.
/// </summary>
public class BundleProfileData : BaseProfileData
{
    // NOTE: you cannot use properties with this json method

    public static new BundleProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<BundleProfileData>(json);
    }

    public string BackgroundHexColor;

    public uint DLCAppId;
}
