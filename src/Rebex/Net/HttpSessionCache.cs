/*
 * Remembers, for 15 minutes, the folder paths at which a user was already accepted on a host and
 * port, so later requests under those folders can be treated as pre-authenticated.
 * PreauthenticateUri stores an entry in three steps: a host:port:user key, then a SHA-1 hash of
 * that key plus the password, then the request's folder with the current tick count.
 * IsPreauthenticatedForUri walks the same three levels and matches by path prefix. Both methods,
 * and the purge in DiscardExpired, hold one lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using Rebex.Net;
using Rebex.Security.Cryptography;


namespace Rebex.Net
{
	/// <summary>
	/// Authenticates server/user and caches client context.
	/// </summary>
	internal class HttpSessionCache
	{
		// 15 minutes
		private const int SessionTimeout = 15 * 60 * 1000;

		private readonly object _sync;
		private readonly HttpRequestCreator _log;
		/// <summary>
		/// Three levels: the host:port:user key, then the password hash, then each folder path
		/// mapped to the Environment.TickCount at which it was recorded.
		/// </summary>
		private readonly NestedExpiringDictionary<string, NestedExpiringDictionary<string, Dictionary<string, int>>> _cache;

		// constructor
		public HttpSessionCache(HttpRequestCreator owner)
		{
			_log = owner;
			_sync = new object();
			_cache = new NestedExpiringDictionary<string, NestedExpiringDictionary<string, Dictionary<string, int>>>(SessionTimeout);
		}

		public bool IsPreauthenticatedForUri(string userName, string password, string host, int port, string absPath)
		{
			lock (_sync)
			{
				string serverKey = GetServerKey(userName, host, port);
				NestedExpiringDictionary<string, Dictionary<string, int>> credDict = _cache[serverKey];
				if (credDict == null)
					return false;

				// Keying by a hash of the server key plus the password means a changed password
				// finds no entry. This derivation must stay identical to the one in
				// PreauthenticateUri.
				string limit = Convert.ToBase64String(HashingAlgorithm.ComputeHash(HashingAlgorithmId.SHA1, EncodingTools.UTF8.GetBytes(serverKey + password)));

				Dictionary<string, int> pathsDict = credDict[limit];
				if (pathsDict == null)
					return false;

				int now = Environment.TickCount;

				foreach (KeyValuePair<string, int> pathAndTimeout in pathsDict)
				{
					// An entry counts while no more than 900000 ms have passed since it was stored
					// and the path starts with it. For example, a stored "/docs/" accepts
					// "/docs/a/b.txt" but not "/doc".
					if (pathAndTimeout.Value + SessionTimeout >= now &&
						absPath.StartsWith(pathAndTimeout.Key))
					{
						return true; // user/pass (from server/hash) is permitted on path (from timeout collection)
					}
				}

				return false;
			}
		}

		public void PreauthenticateUri(string userName, string password, string host, int port, string absPath)
		{
			lock (_sync)
			{
				string serverKey = GetServerKey(userName, host, port);
				NestedExpiringDictionary<string, Dictionary<string, int>> credDict = _cache[serverKey];
				if (credDict == null)
				{
					credDict = new NestedExpiringDictionary<string, Dictionary<string, int>>(SessionTimeout);
					_cache[serverKey] = credDict;
				}

				string limit = Convert.ToBase64String(HashingAlgorithm.ComputeHash(HashingAlgorithmId.SHA1, EncodingTools.UTF8.GetBytes(serverKey + password)));

				Dictionary<string, int> pathsDict = credDict[limit];
				if (pathsDict == null)
				{
					pathsDict = new Dictionary<string, int>();
					credDict[limit] = pathsDict;
				}

				// Only the folder is stored: "/docs/report.pdf" becomes "/docs/", which also
				// covers sibling and deeper resources.
				string serverPath = GetServerPath(absPath);
				// Pre-authenticating the same folder again overwrites its timestamp, restarting
				// its 15 minutes.
				pathsDict[serverPath] = Environment.TickCount;

				_log.Log(LogLevel.Debug, "HTTP", "User '{0}' pre-authenticated for '{1}:{2}{3}'.", userName, host, port, serverPath);
			}
		}

		private static string GetServerKey(string userName, string host, int port)
		{
			return string.Format("{0}:{1}:{2}", host, port, userName);
		}

		private static string GetServerPath(string absPath)
		{
			if (absPath.Length == 0 || absPath == "/")     // empty path and root are kept as they are
				return absPath;

			int end = absPath.LastIndexOf('/');           // eliminate last segment - preauth only for folder and upward
			if (end < 0)
				return string.Empty;

			return absPath.Substring(0, end + 1);         // keep the trailing slash
		}

		/// <summary>
		/// Errors from the purge are logged rather than thrown, so a caller doing periodic cleanup
		/// is not interrupted.
		/// </summary>
		public void DiscardExpired()
		{
			try
			{
				lock (_sync)
					_cache.PurgeExpired();
			}
			catch (Exception x)
			{
				_log.Log(LogLevel.Error, "HTTP", "Exception occurred while discarding HTTP session cache. {0}", x);
			}
		}
	}


	/// <summary>
	/// Caches TLS session state.
	/// </summary>
	internal class HttpTlsSessionCache : NestedExpiringDictionary<string, TlsSession>
	{
		/// <summary>
		/// Ten minutes (600000 ms), shorter than the 15 minutes used for credentials.
		/// </summary>
		private const int SessionTimeout = 10 * 60 * 1000;

		// constructor
		public HttpTlsSessionCache()
			: base(SessionTimeout)
		{
		}
	}
}
