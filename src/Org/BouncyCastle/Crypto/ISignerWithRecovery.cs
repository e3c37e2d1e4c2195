/*
 * Signer that can also recover the signed message from a signature.
 */
namespace Org.BouncyCastle.Crypto
{
	public interface ISignerWithRecovery
		: ISigner
	{
		bool HasFullMessage();
		byte[] GetRecoveredMessage();
		void UpdateWithRecoveredMessage(byte[] signature);
	}
}
