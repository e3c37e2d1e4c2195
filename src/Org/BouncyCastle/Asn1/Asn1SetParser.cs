/*
 * Reads an ASN.1 set's elements one at a time via ReadObject.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1SetParser : IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
