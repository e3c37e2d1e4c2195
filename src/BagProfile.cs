/// <summary>
/// Adds nothing to ProfileWithPrefab; the type only marks the item kind.
/// </summary>
public class BagProfile : ProfileWithPrefab
{
	public BagProfile(GameItem gameItem) : base(gameItem)
	{
	}
}
