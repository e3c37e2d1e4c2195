/*
 * Init with own key parameters, then compute a shared BigInteger from a peer's public key.
 */
using Org.BouncyCastle.Math;

namespace Org.BouncyCastle.Crypto
{
	public interface IBasicAgreement
	{
		void Init(ICipherParameters parameters);

		int GetFieldSize();

		BigInteger CalculateAgreement(
			ICipherParameters pubKey);
	}
}
