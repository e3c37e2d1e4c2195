/*
 * Gives algorithm details and a stream calculator for verifying signatures.
 */
using System;

namespace Org.BouncyCastle.Crypto
{
	public interface IVerifierFactory
	{
		Object AlgorithmDetails
		{
			get;
		}

		IStreamCalculator CreateCalculator();
	}
}
