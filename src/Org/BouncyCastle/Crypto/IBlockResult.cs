/*
 * Returns a computed result as a new array or written into a buffer.
 */
namespace Org.BouncyCastle.Crypto
{
	public interface IBlockResult
	{
		byte[] Collect();
		int Collect(byte[] destination, int offset);
	}
}
