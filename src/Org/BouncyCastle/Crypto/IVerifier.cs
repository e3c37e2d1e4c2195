namespace Org.BouncyCastle.Crypto
{
	public interface IVerifier
	{
		/// <summary>
		/// Checks the whole array; the overload below checks only length bytes starting at off.
		/// </summary>
		bool IsVerified(byte[] data);

		/// <summary>Verify some data with given offset and length.</summary>
		bool IsVerified(byte[] source, int off, int length);
	}
}
