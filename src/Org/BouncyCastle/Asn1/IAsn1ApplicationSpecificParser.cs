/*
 * Parser for application-specific ASN.1 content, read one element at a time.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface IAsn1ApplicationSpecificParser
		: IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
