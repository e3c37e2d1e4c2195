/// <summary>
/// Pairs an attribute type with its value, which is kept as a string.
/// </summary>
public class GameItemAttribute {
	public Enums.GameItemAttributeTypes GameItemAttributeType;
	public string Value;
}
