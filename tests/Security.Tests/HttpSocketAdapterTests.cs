/*
 * Runs HttpSocketAdapter against an in-process TLS server over loopback, using throwaway
 * self-signed certificates. Probe exposes the adapter's socket as a TlsSocket, so the tests can
 * see the TLS session, its parameters and the connection state. Get and Read speak just enough
 * HTTP to drive one request. Each test runs inside Bounded, so a hang fails after 30 seconds
 * instead of blocking the run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using GalneNex.Internal;
using Rebex.Net;
using Rebex.Security.Certificates;
using Xunit;

namespace Security.Tests
{
    public class HttpSocketAdapterTests
    {
        // A TLS server on 127.0.0.1 answering each request with "ok"; "/close" closes the connection after.
        private sealed class TlsServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which is read back through Port.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly X509Certificate2 certificate;
            private readonly bool askClient;
            /// <summary>
            /// Set by the validation callback to whatever certificate the client sent.
            /// </summary>
            public X509Certificate ClientCertificate;

            public TlsServer(X509Certificate2 certificate, bool askClient)
            {
                this.certificate = certificate;
                this.askClient = askClient;
                listener.Start();
                // The accept loop runs without end, and each client is served on its own task, so
                // a held connection does not block new ones.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        TcpClient client = await listener.AcceptTcpClientAsync();
                        _ = Task.Run(() => Serve(client));
                    }
                });
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            private void Serve(TcpClient client)
            {
                // Five-second timeouts make a stuck read or write throw instead of hanging the
                // server task.
                client.ReceiveTimeout = client.SendTimeout = 5000;
                using (client)
                using (SslStream ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => { ClientCertificate = c; return true; }))
                {
                    // askClient decides whether a client certificate is requested; the callback
                    // above accepts any certificate and records it.
                    ssl.AuthenticateAsServer(certificate, askClient, false);
                    string request;
                    do
                    {
                        request = Read(ssl, "\r\n\r\n");
                        // Every request gets the same 2-byte ok body. The loop ends after a
                        // request for /close, and leaving the using blocks then closes the
                        // connection.
                        ssl.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nok"));
                    } while (!request.StartsWith("GET /close"));
                }
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }

        private class Probe : HttpSocketAdapter
        {
            public Probe(int port, HttpRequestCreator creator)
                : base(new Uri("https://127.0.0.1:" + port + "/dir/page"), new TcpSocketFactory(), creator)
            {
                timeout = 5000;
            }

            /// <summary>
            /// For this https URL the adapter's socket is a TlsSocket, and the cast exposes its
            /// session and parameters.
            /// </summary>
            public TlsSocket Tls { get { return (TlsSocket)socket; } }
        }

        private static string Read(Stream stream, string end)
        {
            string text = "";
            byte[] buffer = new byte[1024];
            // Reads until the text ends with the marker; end of stream throws, so a closed
            // connection cannot make the loop spin.
            while (!text.EndsWith(end))
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0)
                    throw new EndOfStreamException();
                text += Encoding.ASCII.GetString(buffer, 0, n);
            }
            return text;
        }

        private static string Get(Stream stream, string path)
        {
            stream.Write(Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n"));
            // The answer ends with the blank line followed by the ok body, so reading stops there.
            return Read(stream, "\r\n\r\nok");
        }

        private static X509Certificate2 MakeCertificate(string name)
        {
            using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                CertificateRequest request = new CertificateRequest(name, key, HashAlgorithmName.SHA256);
                // The certificate is valid from a day before now to a day after. The PFX round
                // trip gives a certificate that carries its private key and outlives the disposed
                // key and temporary certificate.
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
            }
        }

        private static HttpRequestCreator Trusting(X509Certificate2 server)
        {
            HttpRequestCreator creator = new HttpRequestCreator(null);
            // Only a certificate with the same thumbprint as this server's is accepted.
            creator.Settings.ServerCertificateValidation = (s, c, ch, e) => c.GetCertHashString() == server.GetCertHashString();
            return creator;
        }

        private static void Bounded(Action test)
        {
            Task run = Task.Run(test);
            Assert.True(run.Wait(30000), "timed out");
        }

        [Fact]
        public void HttpsRequest_CachesSessionUnderBothKeysForNextConnection()
        {
            X509Certificate2 certificate = MakeCertificate("CN=server");
            using (TlsServer server = new TlsServer(certificate, false))
            Bounded(() =>
            {
                HttpRequestCreator creator = Trusting(certificate);
                string url = "https://127.0.0.1:" + server.Port;
                using (Probe first = new Probe(server.Port, creator))
                using (Probe second = new Probe(server.Port, creator))
                {
                    Assert.StartsWith("HTTP/1.1 200 OK\r\n", Get(first.Connect(), "/dir/page"));
                    TlsSession session = first.Tls.Session;
                    Assert.NotNull(session);
                    // The session is stored under the plain URL and also under the URL with an
                    // [address:port] suffix.
                    Assert.Same(session, creator.GetSession(url));
                    Assert.Same(session, creator.GetSession(url + "[127.0.0.1:" + server.Port + "]"));

                    second.Connect();
                    // The second adapter is offered the cached session when it connects.
                    Assert.Same(session, second.Tls.Parameters.Session);
                }
            });
        }

        [Fact]
        public void ReleasedConnection_IsReusedUntilServerClosesIt()
        {
            X509Certificate2 certificate = MakeCertificate("CN=server");
            using (TlsServer server = new TlsServer(certificate, false))
            Bounded(() =>
            {
                using (Probe adapter = new Probe(server.Port, Trusting(certificate)))
                {
                    Stream stream = adapter.Connect();
                    Get(stream, "/a");
                    adapter.Release();
                    // Release keeps the open connection, so the next Connect returns the same
                    // stream.
                    Assert.Same(stream, adapter.Connect());

                    Get(stream, "/close");
                    adapter.Release();
                    // After /close the server shuts its end, and Poll returns true once that is
                    // seen; Connect then opens a new stream.
                    Assert.True(adapter.Tls.Poll(5000000));
                    Assert.NotSame(stream, adapter.Connect());
                }
            });
        }

        [Fact]
        public void RejectedServerCertificate_ThrowsExceptionFromFactory()
        {
            X509Certificate2 certificate = MakeCertificate("CN=server");
            using (TlsServer server = new TlsServer(certificate, false))
            Bounded(() =>
            {
                // This creator has no validation callback, so the self-signed server certificate
                // is refused and Connect fails with RequestCanceled.
                using (Probe adapter = new Probe(server.Port, new HttpRequestCreator(null)))
                {
                    WebException error = Assert.Throws<WebException>(() => adapter.Connect());
                    Assert.Equal(WebExceptionStatus.RequestCanceled, error.Status);
                }
            });
        }

        [Fact]
        public void ServerAskingForClientCertificate_GetsOneFromCertificates()
        {
            X509Certificate2 certificate = MakeCertificate("CN=server");
            X509Certificate2 client = MakeCertificate("CN=client");
            using (TlsServer server = new TlsServer(certificate, true))
            Bounded(() =>
            {
                using (Probe adapter = new Probe(server.Port, Trusting(certificate)))
                {
                    adapter.Certificates = new CertificateCollection { client };
                    Get(adapter.Connect(), "/a");
                    // The server recorded the same certificate that the client set in
                    // Certificates.
                    Assert.Equal(client.GetCertHashString(), server.ClientCertificate.GetCertHashString());
                }
            });
        }
    }
}
