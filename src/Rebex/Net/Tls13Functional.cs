/*
 * Supplies small value types for the TLS code. Option and Result hold a value or its absence or
 * error, and their Map extensions run the function only on the present or successful side, passing
 * emptiness or the error through unchanged. ReadOnlyArray exposes an array through an indexer and
 * enumerator without copying it, and Pair, zero-filled arrays and a disposed-object throw round
 * out the set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rebex.Net
{
	/// <summary>
	/// A value that may be absent.
	/// </summary>
	internal sealed class Option<T>
	{
		private readonly bool _hasValue;
		private readonly T _value;

		public Option()
		{
		}

		public Option(T value)
		{
			_value = value;
			_hasValue = true;
		}

		public T ValueOr(T other)
		{
			return _hasValue ? _value : other;
		}

		public void Match(Action<T> some, Action none)
		{
			if (_hasValue)
				some(_value);
			else
				none();
		}
	}

	internal static class OptionExtensions
	{
		public static Option<TResult> Map<T, TResult>(this Option<T> option, Func<T, TResult> map)
		{
			var result = new Option<TResult>();
			// Match either replaces the captured result with the mapped value or leaves the empty
			// option made above, so an absent input never calls map.
			option.Match(value => result = new Option<TResult>(map(value)), () => { });
			return result;
		}
	}

	/// <summary>
	/// A value, or the error that kept it from being made.
	/// </summary>
	internal sealed class Result<T>
	{
		public Result(T value)
		{
			Value = value;
			IsSuccess = true;
		}

		/// <summary>
		/// IsSuccess stays false and Value default, so ResultExtensions.Map forwards only Error.
		/// </summary>
		public Result(Exception error)
		{
			Error = error;
		}

		public bool IsSuccess { get; private set; }

		public T Value { get; private set; }

		public Exception Error { get; private set; }

		public static explicit operator Result<T>(T value)
		{
			return new Result<T>(value);
		}
	}

	internal static class ResultExtensions
	{
		public static Result<TResult> Map<T, TResult>(this Result<T> result, Func<T, TResult> map)
		{
			return result.IsSuccess ? new Result<TResult>(map(result.Value)) : new Result<TResult>(result.Error);
		}
	}

	/// <summary>
	/// An array seen read-only.
	/// </summary>
	internal sealed class ReadOnlyArray<T> : IReadOnlyList<T>
	{
		public static readonly ReadOnlyArray<T> Empty = new ReadOnlyArray<T>(new T[0]);

		private readonly T[] _items;

		private ReadOnlyArray(T[] items)
		{
			_items = items;
		}

		public int Count
		{
			get { return _items.Length; }
		}

		public T this[int index]
		{
			get { return _items[index]; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)_items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Keeps the caller's array itself, so later writes to that array show through this view.
		/// </summary>
		public static explicit operator ReadOnlyArray<T>(T[] items)
		{
			return new ReadOnlyArray<T>(items);
		}
	}

	internal static class ReadOnlyArrayHelper
	{
		public static ReadOnlyArray<T> Concat<T>(ReadOnlyArray<T> first, ReadOnlyArray<T> second)
		{
			// LINQ copies both sequences into a new array, and the inputs are left as they were.
			return (ReadOnlyArray<T>)first.Concat(second).ToArray();
		}
	}

	internal sealed class Pair<A, B>
	{
		public Pair(A first, B second)
		{
			First = first;
			Second = second;
		}

		public A First { get; private set; }

		public B Second { get; private set; }
	}

	internal static class ByteArrays
	{
		public static byte[] CreateZeroed(int length)
		{
			return new byte[length];
		}
	}

	internal static class DisposalGuard
	{
		public static void ThrowDisposed(Type type)
		{
			// The exception carries only the type's short name, not its namespace.
			throw new ObjectDisposedException(type.Name);
		}
	}
}
