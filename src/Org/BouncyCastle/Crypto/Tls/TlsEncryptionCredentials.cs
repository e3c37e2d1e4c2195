/*
 * Credentials able to decrypt an encrypted pre-master secret.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsEncryptionCredentials
		: TlsCredentials
	{
		byte[] DecryptPreMasterSecret(byte[] encryptedPreMasterSecret);
	}
}
