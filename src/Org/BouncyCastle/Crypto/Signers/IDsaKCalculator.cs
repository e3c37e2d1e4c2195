/*
 * Supplies a k for each signature, either random from n and a source or deterministic from the key
 * and message.
 */
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto.Signers
{
	public interface IDsaKCalculator
	{
		bool IsDeterministic { get; }
		void Init(BigInteger n, SecureRandom random);
		void Init(BigInteger n, BigInteger d, byte[] message);
		BigInteger NextK();
	}
}
