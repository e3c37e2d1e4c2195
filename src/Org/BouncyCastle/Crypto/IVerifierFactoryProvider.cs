/*
 * Builds a verifier factory for the given algorithm details.
 */
namespace Org.BouncyCastle.Crypto
{
	public interface IVerifierFactoryProvider
	{
		IVerifierFactory CreateVerifierFactory(object algorithmDetails);
	}
}
