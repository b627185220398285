using hqclv;

namespace Rebex.Net
{
	/// <summary>
	/// Culture-invariant text formatting.
	/// </summary>
	internal static class StringUtil
	{
		public static string Format(string format, object[] args)
		{
			return vcsjx.zqzqm(format, args);
		}
	}
}
