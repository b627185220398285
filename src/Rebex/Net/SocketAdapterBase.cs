using System;
using System.IO;

namespace Rebex.Net
{
	/// <summary>
	/// Opens a connection to a server (TLS-secured when asked), reuses it while it stays idle
	/// and hands it on when released.
	/// </summary>
	internal abstract class SocketAdapterBase : IDisposable
	{
		private readonly ISocketFactory socketFactory;

		protected int timeout = 60000;
		protected ILogWriter logWriter;
		protected ISocket socket;
		protected Stream stream;
		protected readonly string remoteHost;
		protected readonly int remotePort;
		protected readonly bool secure;

		protected SocketAdapterBase(string host, int port, bool secure, ISocketFactory socketFactory)
		{
			remoteHost = host;
			remotePort = port;
			this.secure = secure;
			this.socketFactory = socketFactory;
		}

		protected abstract TlsSocket CreateTlsConnection(ISocket socket);

		protected abstract void ReleaseConnection();

		protected abstract bool IsDataAvailable();

		/// <summary>
		/// Returns the stream of the open connection, or of a new one when there is none or the
		/// server has sent data or closed while the connection was idle.
		/// </summary>
		public Stream Connect()
		{
			if (socket != null)
			{
				if (!IsDataAvailable())
					return stream;
				Dispose();
			}

			ISocket s = socketFactory.CreateSocket();
			try
			{
				s.Timeout = timeout;
				s.Connect(remoteHost, remotePort);
				if (secure)
					s = CreateTlsConnection(s);
			}
			catch
			{
				s.Dispose();
				throw;
			}

			socket = s;
			stream = s.GetStream();
			return stream;
		}

		public void Release()
		{
			ReleaseConnection();
		}

		public void Dispose()
		{
			if (socket != null)
			{
				socket.Dispose();
				socket = null;
				stream = null;
			}
		}
	}
}
