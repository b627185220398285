using System;
using System.IO;
using Rebex.IO.FileSystem;

namespace hqclv
{
	/// <summary>
	/// Thread-safe holder of one value.
	/// </summary>
	internal sealed class usgxm<T>
	{
		readonly object sync = new object();

		T value;

		public usgxm()
		{
		}

		public usgxm(T value)
		{
			this.value = value;
		}

		public T ysvoh
		{
			get { lock (sync) return value; }
		}

		public void aszdo(T value)
		{
			lock (sync)
				this.value = value;
		}

		public bool twroj(T value, Func<T, T, bool> predicate)
		{
			lock (sync)
			{
				if (!predicate(this.value, value))
					return false;
				this.value = value;
				return true;
			}
		}

		public static explicit operator T(usgxm<T> holder)
		{
			return holder.ysvoh;
		}
	}

	/// <summary>
	/// Settings a settings source hands out.
	/// </summary>
	internal class fsmqy
	{
	}

	/// <summary>
	/// State of a node content.
	/// </summary>
	internal sealed class ookgy : fsmqy
	{
	}

	/// <summary>
	/// The node a delayed-write content belongs to.
	/// </summary>
	internal class rnfrv
	{
	}

	/// <summary>
	/// Stream that passes every call to an inner stream and disposes it when it owns it.
	/// </summary>
	internal class bruxk : Stream
	{
		readonly Stream inner;

		readonly bool ownsInner;

		public bruxk(Stream inner, bool ownsInner)
		{
			this.inner = inner;
			this.ownsInner = ownsInner;
		}

		public override bool CanRead => inner.CanRead;

		public override bool CanSeek => inner.CanSeek;

		public override bool CanWrite => inner.CanWrite;

		public override long Length => inner.Length;

		public override long Position
		{
			get => inner.Position;
			set => inner.Position = value;
		}

		public override void Flush() => inner.Flush();

		public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);

		public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);

		public override void SetLength(long value) => inner.SetLength(value);

		public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);

		protected override void Dispose(bool disposing)
		{
			if (disposing && ownsInner)
				inner.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Stream that refuses writing while reading and seeking go to the inner stream.
	/// </summary>
	internal sealed class ivcxw : bruxk
	{
		public ivcxw(Stream inner, bool ownsInner) : base(inner, ownsInner)
		{
		}

		public override bool CanWrite => false;

		public override void SetLength(long value) => throw new NotSupportedException("The stream is read-only.");

		public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException("The stream is read-only.");
	}

	/// <summary>
	/// Makes the stream of a delayed-write content bound to a node.
	/// </summary>
	internal static class wpnyn
	{
		public static Stream hpxcs(Stream stream, rnfrv node, NodeContent content)
		{
			return new bruxk(stream, true);
		}
	}
}
