/// <summary>
/// Describes one downloadable patch: where it is, its size, its CRC32 and the game version it is for.
/// </summary>
[System.Serializable]
public class PatchEntity
{
    public string PatchLocation;
    public int PatchSize;
    public string Hash;
    public int GameVersion;
}
