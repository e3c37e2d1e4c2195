/*
 * DSA-style signer: Init for signing or verifying, then sign a message into BigIntegers or check r
 * and s.
 */
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto
{
	public interface IDsa
	{
		string AlgorithmName
		{
			get;
		}

		void Init(
			bool				forSigning,
			ICipherParameters	parameters);

		BigInteger[] GenerateSignature(
			byte[] message);

		bool VerifySignature(
			byte[]		message,
			BigInteger	r,
			BigInteger	s);
	}
}
