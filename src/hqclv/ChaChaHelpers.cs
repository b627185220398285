/*
 * Checks byte-buffer ranges and unpacks 32-bit words into little-endian bytes.
 */
using System;

namespace hqclv
{
	/// <summary>
	/// A stream cipher transform.
	/// </summary>
	internal interface ovxfy
	{
	}

	/// <summary>
	/// Argument checks for buffer ranges.
	/// </summary>
	internal static class kjlrz
	{
		public static void rrbay(byte[] buffer, string bufferName, int offset, string offsetName, int count, string countName)
		{
			if (buffer == null)
				throw new ArgumentNullException(bufferName);
			// Offset may equal Length. For a 16-byte buffer, offset 16 passes only with count 0,
			// and offset 10 allows a count up to 6.
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException(offsetName);
			if (count < 0 || count > buffer.Length - offset)
				throw new ArgumentOutOfRangeException(countName);
		}

		public static void hlmyi(byte[] buffer, int offset, int count)
		{
			rrbay(buffer, "outputBuffer", offset, "outputOffset", count, "inputCount");
		}
	}

	/// <summary>
	/// Words to little-endian bytes.
	/// </summary>
	internal static class ifnwo
	{
		public static void czgpe(uint[] words, int offset, byte[] output)
		{
			// Output length sets the byte count. Word 0x04030201 gives bytes 01 02 03 04.
			for (int i = 0; i < output.Length; i++)
				output[i] = (byte)(words[offset + i / 4] >> (8 * (i % 4)));
		}
	}
}
