/*
 * Base TLS credentials, exposing the certificate they present.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsCredentials
	{
		Certificate Certificate {
            get;
		}
	}
}
