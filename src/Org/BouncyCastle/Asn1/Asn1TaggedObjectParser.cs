/*
 * Exposes a tagged object's tag number and a parser for its implicit or explicit content.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1TaggedObjectParser : IAsn1Convertible
	{
		int TagNo { get; }

		IAsn1Convertible GetObjectParser(
			int	tag,
			bool isExplicit);
	}
}
