/*
 * Common contract letting ASN.1 objects and parsers yield an Asn1Object.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface IAsn1Convertible
	{
		Asn1Object ToAsn1Object();
	}
}
