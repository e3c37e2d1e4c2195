/*
 * Data written to Stream feeds the calculation, and GetResult returns the outcome.
 */
using System.IO;

namespace Org.BouncyCastle.Crypto
{
	public interface IStreamCalculator
	{
		Stream Stream { get; }

		object GetResult();
	}
}
