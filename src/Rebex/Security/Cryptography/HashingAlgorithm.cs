/*
 * Computes SHA-1, SHA-256 or SHA-384 digests in one call through the framework's static HashData
 * methods, and holds a UTF-8 encoding that writes no byte order mark.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Rebex.Security.Cryptography
{
	public enum HashingAlgorithmId
	{
		SHA1 = 1,
		SHA256 = 2,
		SHA384 = 3
	}

	internal class HashingAlgorithm
	{
		public static byte[] ComputeHash(HashingAlgorithmId algorithm, byte[] data)
		{
			switch (algorithm)
			{
				case HashingAlgorithmId.SHA1: return SHA1.HashData(data);
				case HashingAlgorithmId.SHA256: return SHA256.HashData(data);
				case HashingAlgorithmId.SHA384: return SHA384.HashData(data);
				// Any other value, including 0 from default(HashingAlgorithmId), throws.
				default: throw new ArgumentOutOfRangeException("algorithm");
			}
		}
	}

	internal static class EncodingTools
	{
		public static readonly Encoding UTF8 = new UTF8Encoding(false);
	}
}
