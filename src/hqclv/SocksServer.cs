/*
 * Runs a SOCKS5 server: a listening socket accepts clients and starts one session per connection.
 * The settings decide how CONNECT and BIND reach their targets and where logging goes. vzkln
 * starts accepting in its constructor and continues until the listener is disposed or raises a
 * SocketException. Each accepted socket goes to a lrwfw session, whose failure is logged and which
 * is disposed when it ends. The default connector opens a TCP socket to the target and yields null
 * on a SocketException. The default binder listens on a system-chosen port of the server's address
 * for one incoming connection.
 */
using Rebex;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace hqclv {
    /// <summary>
    /// SOCKS5 authentication method.
    /// </summary>
    internal enum kumkc : byte {
        vhwfj = 0,
        tnptz = 2,
        iupvf = 0xFF
    }

    /// <summary>
    /// SOCKS5 request command.
    /// </summary>
    internal enum njovu : byte {
        abldu = 1,
        memmj = 2
    }

    /// <summary>
    /// SOCKS5 reply code.
    /// </summary>
    internal enum exagd : byte {
        fyrnz = 0,
        rretj = 1,
        mhspy = 7,
        lxbjn = 8
    }

    /// <summary>
    /// An open connection to a peer: its channel, the peer's endpoint and the local one.
    /// </summary>
    internal class gqvcv {
        public gqvcv(rqixl channel, EndPoint remoteEndPoint, EndPoint boundEndPoint) {
            fyxfo = channel;
            lzgom = remoteEndPoint;
            gjkhk = boundEndPoint;
        }

        public rqixl fyxfo { get; private set; }

        public EndPoint lzgom { get; private set; }

        public EndPoint gjkhk { get; private set; }
    }

    /// <summary>
    /// A pending BIND: the endpoint it listens on and the first connection to it.
    /// </summary>
    internal class xwcgr {
        /// <summary>
        /// Two tasks because the listening endpoint is known before any peer connects: the first
        /// can complete at once while the second waits for the connection.
        /// </summary>
        public xwcgr(Task<EndPoint> listenEndPoint, Task<gqvcv> connection) {
            voksz = listenEndPoint;
            gqizz = connection;
        }

        public Task<EndPoint> voksz { get; private set; }

        public Task<gqvcv> gqizz { get; private set; }
    }

    /// <summary>
    /// Called with the endpoint a BIND request named and a token that can cancel waiting for the
    /// connection.
    /// </summary>
    internal delegate xwcgr fhshc(EndPoint requestedEndPoint, CancellationToken cancellationToken);

    /// <summary>
    /// Log writer of one object over the caller's <see cref="ILogWriter"/>.
    /// </summary>
    internal class wzxhd {
        public wzxhd(ILogWriter writer, Type objectType, int objectId) {
            Writer = writer;
            ObjectType = objectType;
            ObjectId = objectId;
        }

        public ILogWriter Writer { get; private set; }

        public Type ObjectType { get; private set; }

        public int ObjectId { get; private set; }
    }

    /// <summary>
    /// Logging helpers; without a log writer they do nothing.
    /// </summary>
    internal static class qvjrf {
        /// <summary>
        /// As an extension method it can be called on a null writer; it then returns null, which
        /// spkzg treats as no log.
        /// </summary>
        public static wzxhd ehico(this ILogWriter writer, Type objectType, int objectId) {
            return writer == null ? null : new wzxhd(writer, objectType, objectId);
        }

        /// <summary>
        /// Formats the text only when a log exists, using the invariant culture through
        /// vcsjx.zqzqm.
        /// </summary>
        public static void spkzg(wzxhd log, LogLevel level, string area, string format, params object[] args) {
            if (log != null)
                log.Writer.Write(level, log.ObjectType, log.ObjectId, area, vcsjx.zqzqm(format, args));
        }
    }

    /// <summary>
    /// SOCKS5 server settings. By default CONNECT opens a TCP connection and BIND listens on the server's address.
    /// </summary>
    internal class ntfhj {
        public ntfhj(IPEndPoint endPoint) {
            ServerEndPoint = endPoint;
            // These are defaults; the public setters of fpsqg and llauq accept other delegates.
            fpsqg = ConnectAsync;
            llauq = Bind;
        }

        public IPEndPoint ServerEndPoint { get; private set; }

        public ILogWriter yfyqe { get; set; }

        public CredentialValidator gjzpx { get; set; }

        public bool mrdwf { get; set; }

        public fhshc llauq { get; set; }

        public SocketConnector fpsqg { get; set; }

        /// <summary>
        /// Only SocketException is caught: the socket is then disposed and null returned. Other
        /// exceptions propagate to the caller.
        /// </summary>
        private static async Task<gqvcv> ConnectAsync(EndPoint target) {
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try {
                await lxdrm.apxnt(socket.ConnectAsync(target), false);
            }
            catch (SocketException) {
                socket.Dispose();
                return null;
            }
            return new gqvcv(new rhelz(socket), socket.RemoteEndPoint, socket.LocalEndPoint);
        }

        private xwcgr Bind(EndPoint requestedEndPoint, CancellationToken cancellationToken) {
            var listener = new Socket(ServerEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // Port 0 lets the system choose a free port. The address comes from ServerEndPoint,
            // not from requestedEndPoint.
            listener.Bind(new IPEndPoint(ServerEndPoint.Address, 0));
            // A backlog of 1, since a single incoming connection is expected.
            listener.Listen(1);
            // LocalEndPoint is read after Bind, so it carries the port the system chose.
            return new xwcgr(Task.FromResult(listener.LocalEndPoint), AcceptAsync(listener, cancellationToken));
        }

        private static async Task<gqvcv> AcceptAsync(Socket listener, CancellationToken cancellationToken) {
            // The listener is disposed once the first connection is accepted, or once accepting
            // fails or is cancelled, so it serves one peer only.
            using (listener) {
                Socket socket = await lxdrm.hgkey(listener.AcceptAsync(cancellationToken).AsTask(), false);
                return new gqvcv(new rhelz(socket), socket.RemoteEndPoint, socket.LocalEndPoint);
            }
        }
    }

    /// <summary>
    /// SOCKS5 server: listens on the endpoint of its settings and runs one session for each client.
    /// </summary>
    internal class vzkln : IDisposable {
        private static int serverCounter;
        private readonly Socket listener;
        private readonly wzxhd logWriter;

        public vzkln(ntfhj settings) {
            rdykx = settings;
            // Interlocked.Increment gives each server a distinct id, starting at 1, even when
            // servers are constructed on several threads at once. The id serves as the log object
            // id.
            naluz = Interlocked.Increment(ref serverCounter);
            // settings.yfyqe may be null; logWriter is then null and all logging from this server
            // is skipped.
            logWriter = settings.yfyqe.ehico(typeof(vzkln), naluz);
            listener = new Socket(settings.ServerEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(settings.ServerEndPoint);
            listener.Listen(100);
            // The accept loop is not awaited, so the constructor returns while it keeps running.
            _ = AcceptAsync();
        }

        public ntfhj rdykx { get; private set; }

        public int naluz { get; private set; }

        public EndPoint LocalEndPoint {
            get { return listener.LocalEndPoint; }
        }

        private async Task AcceptAsync() {
            while (true) {
                Socket socket;
                try {
                    socket = await lxdrm.hgkey(listener.AcceptAsync(), false);
                }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException) {
                    return;
                }
                // Sessions are not awaited, so they run concurrently and a slow client does not
                // hold up accepting.
                _ = RunSessionAsync(socket);
            }
        }

        private async Task RunSessionAsync(Socket socket) {
            using (var session = new lrwfw(socket, this)) {
                try {
                    await lxdrm.apxnt(session.RunAsync(), false);
                }
                catch (Exception e) {
                    qvjrf.spkzg(logWriter, LogLevel.Error, "SocksServer", "SOCKS5 session #{0} failed: {1}", session.SessionId, e);
                }
            }
        }

        /// <summary>
        /// Stops accepting new clients; sessions already running are not disposed here.
        /// </summary>
        public void Dispose() {
            listener.Dispose();
        }
    }
}
