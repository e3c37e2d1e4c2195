/*
 * Credentials that compute a key agreement with a peer's public key.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsAgreementCredentials
		: TlsCredentials
	{
		byte[] GenerateAgreement(AsymmetricKeyParameter peerPublicKey);
	}
}
