using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Rebex.Security.Certificates;

namespace Rebex.Net
{
	/// <summary>
	/// A TLS connection over an <see cref="ISocket"/>, negotiated by the framework's SslStream.
	/// </summary>
	internal class TlsSocket : ISocket
	{
		private readonly ISocket _inner;
		private SslStream _ssl;

		private TlsSocket(ISocket inner)
		{
			_inner = inner;
		}

		public static TlsSocket Wrap(ISocket socket)
		{
			return new TlsSocket(socket);
		}

		public int Timeout
		{
			get { return _inner.Timeout; }
			set { _inner.Timeout = value; }
		}

		public ILogWriter LogWriter { get; set; }

		public TlsParameters Parameters { get; set; }

		public TlsSession Session { get; private set; }

		public EndPoint RemoteEndPoint
		{
			get { return _inner.RemoteEndPoint; }
		}

		public void Connect(string host, int port)
		{
			_inner.Connect(host, port);
		}

		public Stream GetStream()
		{
			return _ssl;
		}

		public bool Poll(int microSeconds)
		{
			return _inner.Poll(microSeconds);
		}

		public void Negotiate()
		{
			TlsParameters parameters = Parameters;
			ICertificateRequestHandler handler = parameters.CertificateRequestHandler;
			SslClientAuthenticationOptions options = new SslClientAuthenticationOptions();
			options.TargetHost = parameters.ServerName;
			options.RemoteCertificateValidationCallback = parameters.ServerCertificateValidation;
			if (handler != null)
				options.LocalCertificateSelectionCallback = (sender, host, local, remote, issuers) => handler.Request(issuers);

			_ssl = new SslStream(_inner.GetStream(), false);
			_ssl.AuthenticateAsClient(options);
			Session = new TlsSession();

			if (LogWriter != null)
				LogWriter.Write(LogLevel.Info, typeof(TlsSocket), 0, "TLS", StringUtil.Format("Negotiated {0} with cipher suite {1}.", new object[] { _ssl.SslProtocol, _ssl.NegotiatedCipherSuite }));
		}

		public void Dispose()
		{
			if (_ssl != null)
				_ssl.Dispose();
			_inner.Dispose();
		}
	}

	/// <summary>
	/// How a TLS connection is negotiated.
	/// </summary>
	internal class TlsParameters
	{
		public string ServerName { get; set; }

		/// <summary>
		/// Accepts the server's certificate (returns true) or rejects it (returns false or throws).
		/// </summary>
		public RemoteCertificateValidationCallback ServerCertificateValidation { get; set; }

		public ICertificateRequestHandler CertificateRequestHandler { get; set; }

		/// <summary>
		/// A session negotiated earlier with the same server. SslStream resumes sessions from its own
		/// cache and takes none from its caller.
		/// </summary>
		public TlsSession Session { get; set; }
	}

	/// <summary>
	/// A TLS session negotiated with a server.
	/// </summary>
	internal class TlsSession
	{
	}

	/// <summary>
	/// Chooses the certificate a client presents when the server asks for one (null for none).
	/// </summary>
	internal interface ICertificateRequestHandler
	{
		X509Certificate Request(string[] acceptableIssuers);
	}

	/// <summary>
	/// Answers a request for a client certificate from a collection, else asks the wrapped handler.
	/// </summary>
	internal class CertificateRequestHandlerWrapper : ICertificateRequestHandler
	{
		private readonly CertificateCollection _certificates;
		private readonly ICertificateRequestHandler _inner;

		public CertificateRequestHandlerWrapper(CertificateCollection certificates, ICertificateRequestHandler inner)
		{
			_certificates = certificates;
			_inner = inner;
		}

		public X509Certificate Request(string[] acceptableIssuers)
		{
			if (_certificates != null)
			{
				foreach (X509Certificate2 certificate in _certificates)
				{
					if (certificate.HasPrivateKey)
						return certificate;
				}
			}

			return _inner != null ? _inner.Request(acceptableIssuers) : null;
		}
	}
}
