using System;
using System.Net;

using Rebex.Net;
using Rebex.Security.Certificates;

namespace GalneNex.Internal
{
    /// <summary>
    /// Encapsulates communication with a HTTP server using an existing socket connection.
    /// </summary>
    internal class HttpSocketAdapter : SocketAdapterBase
    {
        private readonly string serverUrl;        // The base URI
        private readonly string serverHost;        // The host name
        private readonly HttpRequestCreator requestCreator;
        private readonly HttpRequestTracker requestTracker;   // Request tracker

        private Func<bool> sessionCheck;
        private CertificateCollection certificates;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpSocketAdapter"/> class.
        /// </summary>
        /// <param name="uri">Base URI of an HTTP server.</param>
        /// <param name="socketFactory">A socket factory to create new sockets.</param>
        /// <param name="creator">The creator.</param>
        public HttpSocketAdapter(Uri uri, ISocketFactory socketFactory, HttpRequestCreator creator)
            : base(uri.Host, uri.Port, string.Equals(uri.Scheme, "https", StringComparison.OrdinalIgnoreCase), socketFactory)
        {
            // Keeps only the scheme, host and port, dropping any path or query, so every request
            // to the same server shares one session key.
            serverUrl = uri.GetLeftPart(UriPartial.Authority);
            serverHost = uri.Host;
            requestCreator = creator;
            requestTracker = creator.RequestTracker;
        }

        /// <summary>
        /// Gets the server URL.
        /// </summary>
        /// <value>The server URL.</value>
        public string ServerUrl
        {
            get { return serverUrl; }
        }

        public CertificateCollection Certificates
        {
            get { return certificates; }
            set { certificates = value; }
        }

        /// <summary>
        /// Overridden to allow TLS connections.
        /// </summary>
        protected override TlsSocket CreateTlsConnection(ISocket socket)
        {
            string hostname;
            TlsParameters settings = requestCreator.Settings.CreateTlsParameters(null, requestCreator, serverHost, (message => new WebException(message, WebExceptionStatus.RequestCanceled)));

            // configure client certificates when available
            settings.CertificateRequestHandler = new CertificateRequestHandlerWrapper(Certificates, settings.CertificateRequestHandler);

            // build and lookup session key. try to reuse TLS session (TLS session cache)
            IPEndPoint endpoint = socket.RemoteEndPoint as IPEndPoint;
            // The per-endpoint key is the server URL with the remote endpoint in brackets. It is
            // null when the remote end point is not an IPEndPoint, and then only the server URL
            // key is used.
            hostname = endpoint != null ? StringUtil.Format("{0}[{1}]", new object[] { serverUrl, endpoint }) : null;
            TlsSession session = hostname != null ? requestCreator.GetSession(hostname) : null;
            // Falls back to any session cached for the server when none is cached for this
            // endpoint.
            settings.Session = session ?? requestCreator.GetSession(serverUrl);

            TlsSocket tlsSocket = TlsSocket.Wrap(socket);
            tlsSocket.Timeout = timeout;
            tlsSocket.LogWriter = logWriter;
            tlsSocket.Parameters = settings;
            // Negotiation must finish before the check, because the negotiated session is read
            // from the socket.
            tlsSocket.Negotiate();

            // TLS session setup is checked later on
            Func<bool> check = delegate
            {
                // register session
                session = tlsSocket.Session;
                if (session == null)
                {
                    // Returning false keeps the check pending, so a later Check call tries again.
                    return false;
                }

                if (hostname != null)
                {
                    requestCreator.SetSession(session, hostname);
                }

                // Also caching under the server URL lets connections to other endpoints of the
                // same server resume this session.
                requestCreator.SetSession(session, serverUrl);
                return true;
            };

            // do additional checks later
            sessionCheck = check;

            // TLS negotiation already completed, check the session now
            Check();

            return tlsSocket;
        }

        public void Check()
        {
            if (sessionCheck != null)
            {
                if (sessionCheck())
                {
                    // Cleared only after the session is registered, so later calls do nothing.
                    sessionCheck = null;
                }
            }
        }

        /// <summary>
        /// Releases the socket connection through the request tracker.
        /// </summary>
        protected override void ReleaseConnection()
        {
            requestTracker.Release(socket, stream, remoteHost, remotePort, secure);
        }

        /// <summary>
        /// Checks for new data on the socket connection.
        /// </summary>
        /// <returns><b>true</b> when data received, otherwise <b>false</b>.</returns>
        protected override bool IsDataAvailable()
        {
            return requestTracker.IsDataAvailable(socket, stream, remoteHost, remotePort, secure);
        }
    }
}
