/*
 * Describes a proxy server and network session failures: the proxy kind, authentication scheme,
 * address and credentials, plus an exception whose status classifies the failure. The two proxy
 * enums must keep their numbers, because enums of the same names elsewhere are cast to and from
 * them.
 */
using System;
using System.Runtime.Serialization;

namespace Rebex.Net
{
	public enum ProxyType
	{
		None = 0,
		Socks4 = 1,
		Socks4a = 2,
		Socks5 = 3,
		HttpConnect = 4
	}

	public enum ProxyAuthentication
	{
		Basic = 0,
		Digest = 1,
		Ntlm = 2
	}

	/// <summary>
	/// Proxy server settings: its type, address and credentials.
	/// </summary>
	public class Proxy
	{
		public ProxyType ProxyType { get; set; }

		public ProxyAuthentication AuthenticationMethod { get; set; }

		/// <summary>
		/// An alias of AuthenticationMethod: both read and write the same value.
		/// </summary>
		public ProxyAuthentication Authentication
		{
			get { return AuthenticationMethod; }
			set { AuthenticationMethod = value; }
		}

		public string Host { get; set; }

		public int Port { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }
	}

	public enum NetworkSessionExceptionStatus
	{
		UnclassifiableError = 0,
		SocketError = 1,
		OperationAborted = 2,
		ProtocolError = 3,
		ConnectionClosed = 4,
		ServerProtocolViolation = 5,
		Timeout = 6
	}

	[Serializable]
	public class NetworkSessionException : Exception
	{
		/// <summary>
		/// The public constructor never sets this, so it stays UnclassifiableError unless a derived
		/// type assigns it.
		/// </summary>
		public NetworkSessionExceptionStatus Status { get; protected set; }

		public NetworkSessionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected NetworkSessionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
