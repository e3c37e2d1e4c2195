/*
 * Streaming view of an ASN.1 octet string, read through a Stream.
 */
using System.IO;

namespace Org.BouncyCastle.Asn1
{
	public interface Asn1OctetStringParser : IAsn1Convertible
	{
		Stream GetOctetStream();
	}
}
