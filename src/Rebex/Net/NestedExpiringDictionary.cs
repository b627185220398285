using System;
using System.Collections.Generic;

namespace Rebex.Net
{
	/// <summary>
	/// Purging for expiring dictionaries nested as values of one another.
	/// </summary>
	internal abstract class NestedExpiringDictionary
	{
		public abstract void PurgeExpired();
	}

	/// <summary>
	/// A thread-safe dictionary whose entries expire when not stored or read for the timeout;
	/// purging also purges the nested expiring dictionaries held as values.
	/// </summary>
	internal class NestedExpiringDictionary<TKey, TValue> : NestedExpiringDictionary
		where TValue : class
	{
		private readonly long _timeout;
		private readonly Dictionary<TKey, KeyValuePair<TValue, long>> _entries = new Dictionary<TKey, KeyValuePair<TValue, long>>();

		public NestedExpiringDictionary(int timeoutMs)
		{
			_timeout = timeoutMs;
		}

		public TValue this[TKey key]
		{
			get
			{
				lock (_entries)
				{
					KeyValuePair<TValue, long> entry;
					long now = Environment.TickCount64;
					if (!_entries.TryGetValue(key, out entry) || now - entry.Value > _timeout)
						return null;
					_entries[key] = new KeyValuePair<TValue, long>(entry.Key, now);
					return entry.Key;
				}
			}
			set
			{
				lock (_entries)
					_entries[key] = new KeyValuePair<TValue, long>(value, Environment.TickCount64);
			}
		}

		public override void PurgeExpired()
		{
			List<TValue> live = new List<TValue>();
			lock (_entries)
			{
				long now = Environment.TickCount64;
				foreach (KeyValuePair<TKey, KeyValuePair<TValue, long>> entry in new List<KeyValuePair<TKey, KeyValuePair<TValue, long>>>(_entries))
				{
					if (now - entry.Value.Value > _timeout)
						_entries.Remove(entry.Key);
					else
						live.Add(entry.Value.Key);
				}
			}

			foreach (TValue value in live)
			{
				NestedExpiringDictionary nested = value as NestedExpiringDictionary;
				if (nested != null)
					nested.PurgeExpired();
			}
		}
	}
}
