/*
 * Reads an ASN.1 sequence's elements one at a time via ReadObject.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1SequenceParser : IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
