using System;

/// <summary>
/// One player's entry of a PlayerInfoDataPacket: JsonUtility cannot write a dictionary.
/// </summary>
[Serializable]
public class PlayerInfoData
{
    public string playerName;
    public PlayerInfo playerInfo;
}
