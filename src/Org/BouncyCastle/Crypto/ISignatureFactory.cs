/*
 * Gives algorithm details and a stream calculator that produces a signature.
 */
using System;

namespace Org.BouncyCastle.Crypto
{
	public interface ISignatureFactory
	{
		Object AlgorithmDetails
		{
			get;
		}

		IStreamCalculator CreateCalculator();
	}
}
