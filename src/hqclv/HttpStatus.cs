namespace hqclv
{
	/// <summary>
	/// Status of a failed HTTP request; the numbers are those of System.Net.WebExceptionStatus.
	/// </summary>
	internal enum pgeuy
	{
		oezsy = 1,
		pvmpt = 2,
		moxdg = 6,
		quvvs = 7,
		wfwhx = 8,
		skwjh = 11,
		ungvh = 14,
		dpcba = 16
	}

	/// <summary>
	/// The response of a failed HTTP request.
	/// </summary>
	internal class pdoqp
	{
	}
}
