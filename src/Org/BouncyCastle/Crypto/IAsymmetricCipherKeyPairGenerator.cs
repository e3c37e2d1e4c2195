/*
 * Generates asymmetric key pairs after Init with generation parameters.
 */
namespace Org.BouncyCastle.Crypto
{
	public interface IAsymmetricCipherKeyPairGenerator
	{
		void Init(KeyGenerationParameters parameters);
		AsymmetricCipherKeyPair GenerateKeyPair();
	}
}
