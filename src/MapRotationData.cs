/// <summary>
/// Plain record pairing a scene name with a display name and an integer WeightedChance value.
/// </summary>
public class MapRotationData {
	public string SceneName;
	public string DisplayName;
	public int WeightedChance;
}
