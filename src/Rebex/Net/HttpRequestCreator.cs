using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;

namespace Rebex.Net
{
	/// <summary>
	/// What the HTTP connections of one creator share: settings, log, TLS sessions and released
	/// connections.
	/// </summary>
	internal class HttpRequestCreator
	{
		private readonly ILogWriter _logWriter;
		private readonly HttpTlsSessionCache _sessions = new HttpTlsSessionCache();

		public HttpRequestCreator(ILogWriter logWriter)
		{
			_logWriter = logWriter;
			Settings = new HttpRequestSettings();
			RequestTracker = new HttpRequestTracker();
		}

		public HttpRequestSettings Settings { get; private set; }

		public HttpRequestTracker RequestTracker { get; private set; }

		public void Log(LogLevel level, string area, string format, params object[] args)
		{
			if (_logWriter != null)
				_logWriter.Write(level, typeof(HttpRequestCreator), 0, area, StringUtil.Format(format, args));
		}

		public TlsSession GetSession(string key)
		{
			return _sessions[key];
		}

		public void SetSession(TlsSession session, string key)
		{
			_sessions[key] = session;
		}
	}

	/// <summary>
	/// Settings of HTTP connections.
	/// </summary>
	internal class HttpRequestSettings
	{
		/// <summary>
		/// The caller's own check of a server certificate; when null, a certificate is accepted
		/// only when the system finds no fault in it.
		/// </summary>
		public RemoteCertificateValidationCallback ServerCertificateValidation { get; set; }

		public TlsParameters CreateTlsParameters(TlsParameters parameters, HttpRequestCreator creator, string serverHost, Func<string, Exception> createException)
		{
			if (parameters == null)
				parameters = new TlsParameters();
			RemoteCertificateValidationCallback check = ServerCertificateValidation;
			parameters.ServerName = serverHost;
			parameters.ServerCertificateValidation = (sender, certificate, chain, errors) =>
			{
				if (check != null ? check(sender, certificate, chain, errors) : errors == SslPolicyErrors.None)
					return true;
				string message = StringUtil.Format("Server certificate of '{0}' was rejected ({1}).", new object[] { serverHost, errors });
				creator.Log(LogLevel.Error, "TLS", message);
				throw createException(message);
			};
			return parameters;
		}
	}

	/// <summary>
	/// Keeps released (idle) connections per host, port and scheme; checking one for data takes
	/// it back into use.
	/// </summary>
	internal class HttpRequestTracker
	{
		private readonly Dictionary<string, List<ISocket>> _released = new Dictionary<string, List<ISocket>>();

		private static string GetKey(string host, int port, bool secure)
		{
			return StringUtil.Format("{0}://{1}:{2}", new object[] { secure ? "https" : "http", host, port });
		}

		public void Release(ISocket socket, Stream stream, string host, int port, bool secure)
		{
			lock (_released)
			{
				string key = GetKey(host, port, secure);
				List<ISocket> sockets;
				if (!_released.TryGetValue(key, out sockets))
					_released[key] = sockets = new List<ISocket>();
				if (!sockets.Contains(socket))
					sockets.Add(socket);
			}
		}

		/// <summary>
		/// True when a released connection has received data or been closed by the server while
		/// idle, so it cannot carry another request; false for one not released.
		/// </summary>
		public bool IsDataAvailable(ISocket socket, Stream stream, string host, int port, bool secure)
		{
			lock (_released)
			{
				List<ISocket> sockets;
				if (!_released.TryGetValue(GetKey(host, port, secure), out sockets) || !sockets.Remove(socket))
					return false;
			}

			return socket.Poll(0);
		}
	}
}
