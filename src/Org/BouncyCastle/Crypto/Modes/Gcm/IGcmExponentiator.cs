namespace Org.BouncyCastle.Crypto.Modes.Gcm
{
	/// <summary>
	/// Init must come before ExponentiateX; in GCM, x and output are 16-byte field elements.
	/// Example: pow 3 gives x·x·x.
	/// </summary>
	public interface IGcmExponentiator
	{
		/// <summary>Initialises with the value x that is to be raised to a power.</summary>
		/// <param name="x">The base of the exponentiation.</param>
		void Init(byte[] x);

		/// <summary>Exponentiates the initialised value x to the power given by the long integer pow.</summary>
		/// <param name="pow">The exponent.</param>
		/// <param name="output">The value x^pow and the base of subsequent exponentiations.</param>
		void ExponentiateX(long pow, byte[] output);
	}
}
