using System.Security.Cryptography;

namespace Rebex.Security.Cryptography
{
	/// <summary>
	/// Cryptography policy shared by the ciphers.
	/// </summary>
	internal static class CryptoHelper
	{
		/// <summary>
		/// Starts as the framework's FIPS policy.
		/// </summary>
		public static bool UseFipsAlgorithmsOnly { get; set; } = CryptoConfig.AllowOnlyFipsAlgorithms;
	}
}
