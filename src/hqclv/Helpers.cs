using System;
using System.Globalization;

namespace hqclv
{
	/// <summary>
	/// A slice of an array: the array, the offset of the first item and the number of items.
	/// </summary>
	internal struct oriok<T>
	{
		public static readonly oriok<T> pkiit = new oriok<T>(new T[0], 0, 0);

		public oriok(T[] array, int offset, int count)
		{
			if (array == null)
				throw new ArgumentNullException("array");
			if (offset < 0 || count < 0 || offset + count > array.Length)
				throw new ArgumentOutOfRangeException("offset");
			aoczs = array;
			duuok = offset;
			Count = count;
		}

		public T[] aoczs { get; private set; }

		public int duuok { get; private set; }

		public int Count { get; private set; }

		public static explicit operator oriok<T>(T[] array)
		{
			return new oriok<T>(array, 0, array.Length);
		}
	}

	/// <summary>
	/// Culture-invariant text formatting.
	/// </summary>
	internal static class vcsjx
	{
		public static string zqzqm(string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}

	/// <summary>
	/// Integers in byte arrays: little-endian words for ciphers, big-endian ports for sockets.
	/// </summary>
	internal static class vcysx
	{
		public static uint nfcns(byte[] buffer, int offset)
		{
			return (uint)(buffer[offset] | buffer[offset + 1] << 8 | buffer[offset + 2] << 16 | buffer[offset + 3] << 24);
		}

		public static void yfjbs(int value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)value;
			buffer[offset + 1] = (byte)(value >> 8);
			buffer[offset + 2] = (byte)(value >> 16);
			buffer[offset + 3] = (byte)(value >> 24);
		}

		public static void twquq(byte[] a, int aOffset, byte[] b, int bOffset, byte[] output, int outputOffset, int count)
		{
			for (int i = 0; i < count; i++)
				output[outputOffset + i] = (byte)(a[aOffset + i] ^ b[bOffset + i]);
		}

		public static void mbuou(byte[] buffer, int offset, ushort value)
		{
			buffer[offset] = (byte)(value >> 8);
			buffer[offset + 1] = (byte)value;
		}
	}
}
