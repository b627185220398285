/*
 * Runs one SOCKS5 server session over a client channel: RunAsync negotiates an authentication
 * method, optionally checks a user name and password, reads a single request and then either
 * connects out to a target or waits for an inbound connection, relaying bytes both ways until the
 * exchange ends. The calls must come in protocol order (negotiation, then authentication, then
 * request) because they all parse the same buffered reader. The connection fields are shared
 * between the relay and ResetConnections, which nulls each field as it disposes it so that
 * teardown may run more than once. Settings and callbacks come from the server's configuration
 * object.
 */
using Rebex;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace hqclv {
    internal class lrwfw : IDisposable {
        /// <summary>
        /// Size of the leased buffer used by each relay direction, so a session in relay holds two
        /// 64 KiB buffers.
        /// </summary>
        private const int clientBufferSize = 65536;
        private const byte ver5 = 5;
        private const byte cdConnect = 1;
        private const string ExpectedSocksProtocolVersion = "Expected SOCKS protocol version.";
        /// <summary>
        /// Shared by all sessions and incremented atomically, so concurrent constructors still get
        /// distinct ids; the first session is #1.
        /// </summary>
        private static int sessionCounter;
        /// <summary>
        /// Cancelled by ResetConnections; its token is handed to the bind callback so a pending
        /// bind can be abandoned when the session is torn down.
        /// </summary>
        private readonly CancellationTokenSource cts;
        private rqixl clientChannel;
        /// <summary>
        /// Set only by the socket constructor; when it is null, the log lines print "-" for the
        /// client endpoints.
        /// </summary>
        private Socket clientSocket;
        private rqixl hostChannel;
        private readonly ntfhj config;
        private readonly vzkln server;
        private readonly wzxhd logWriter;
        private Int32 sessionId;
        private EndPoint targetEndpoint;
        private EndPoint boundEndpoint;

        internal Int32 SessionId {
            get { return sessionId; }
            private set { sessionId = value; }
        }

        public lrwfw(Socket socket, vzkln server)
            : this(new rhelz(socket), server) {
            // This check runs after the chained constructor has already received the socket,
            // because the `this(...)` call executes first.
            if (socket == null) throw new ArgumentNullException();
            this.clientSocket = socket;
        }

        public lrwfw(rqixl clientChannel, vzkln server) {
            if (clientChannel == null) throw new ArgumentNullException("clientChannel");
            if (server == null) throw new ArgumentNullException("server");
            this.clientChannel = clientChannel;
            this.cts = new CancellationTokenSource();
            this.config = server.rdykx;
            this.server = server;
            // Interlocked increment keeps the id unique even when sessions are created on several
            // threads at once.
            this.SessionId = Interlocked.Increment(ref sessionCounter);
            this.logWriter = server.rdykx.yfyqe.ehico(typeof(lrwfw), SessionId);
            qvjrf.spkzg(this.logWriter, LogLevel.Info, "SocksServer", "Creating SOCKS5 session #{0} (server #{1}).", this.SessionId, this.server.naluz);
        }

        public System.Net.EndPoint TargetEndpoint {
            get { return targetEndpoint; }
            private set { targetEndpoint = value; }
        }

        public System.Net.EndPoint BoundEndpoint {
            get { return boundEndpoint; }
            private set { boundEndpoint = value; }
        }

        /// <summary>
        /// Each field is swapped to null before it is disposed, so this can be called at the end of
        /// Connect/Bind and again from Dispose without double-disposing anything.
        /// </summary>
        public void ResetConnections() {
            cts.Cancel();
            Dispose(ref clientChannel, "client channel");
            Dispose(ref clientSocket, "client socket");
            Dispose(ref hostChannel, "host channel");
        }

        public void Dispose() {
            this.ResetConnections();
            qvjrf.spkzg(this.logWriter, LogLevel.Info, "SocksServer", "SOCKS5 session #{0} ended.", this.SessionId);
        }

        /// <summary>
        /// Any early return leaves cleanup to the caller's Dispose; only the Connect and Bind paths
        /// call ResetConnections themselves.
        /// </summary>
        public async Task RunAsync() {
            var buffer = new fcwxz<byte>(1024);
            var reader = new zjupp(buffer, this.clientChannel);

            // authentication

            kumkc method = await lxdrm.hgkey(this.NegotiateMethodAsync(reader, this.clientChannel), false);
            // tnptz requires the credential check to succeed; vhwfj goes straight to the request;
            // any other value, including the "nothing matched" result of negotiation, ends the
            // session after the negotiation reply.
            switch (method) {
                case kumkc.tnptz:
                    if (!await lxdrm.hgkey(this.AuthenticateAsync(reader, this.clientChannel, config.gjzpx), false))
                        return;
                    break;
                case kumkc.vhwfj:
                    break;
                default:
                    return;
            }

            // request

            var request = await lxdrm.hgkey(this.ReadRequestAsync(reader), false);
            // Null means an unsupported address type, which ReadRequestAsync has already answered,
            // so nothing more is sent.
            if (request == null)
                return;

            switch (request.Command) {
                case njovu.abldu:
                    await lxdrm.apxnt(this.ConnectAsync(request.EndPoint), false);
                    return;
                case njovu.memmj:
                    // Bind is served only when the configuration flag is set; otherwise control
                    // falls through to the generic error reply below.
                    if (config.mrdwf) {
                        await lxdrm.apxnt(this.BindAsync(request.EndPoint), false);
                        return;
                    }
                    break;
            }

            // Reached for any command other than Connect, and for Bind when it is disabled.
            await lxdrm.apxnt(this.SendReplyAsync(exagd.mhspy), false);
        }

        /// <summary>
        /// Relays data between the client channel and the host channel in both directions.
        /// </summary>
        private Task RelayAsync(rqixl host) {
            // Both copy directions start at once; each ends independently when its own source
            // reports zero bytes.
            var tasks = new Task[2];
            tasks[0] = CopyAsync(clientChannel, host, clientBufferSize, true);
            tasks[1] = CopyAsync(host, clientChannel, clientBufferSize, false);
            return wxlnw.qnwpm(tasks);
        }

        /// <summary>
        /// Copies data from one channel to another until the source is exhausted.
        /// </summary>
        private async Task CopyAsync(rqixl source, rqixl target, int bufferSize, bool fromClient) {
            // The buffer is leased from a pool and returned when the using block exits, including
            // when a read or write throws.
            using (var lease = ttsah.easqq<byte>(esfzf<byte>.hgyrl, bufferSize)) {
                ArraySegment<byte> segment = lease.epqmh;
                while (true) {
                    int read = await lxdrm.hgkey(source.tbywh(segment), false);
                    // A zero-byte read is the end-of-stream signal; only then does the loop stop
                    // and fjncp get called on the target.
                    if (read == 0)
                        break;
                    // Only the first `read` bytes of the leased segment are forwarded, so a partly
                    // filled buffer is never sent whole.
                    await lxdrm.apxnt(pepkl.tsqty(target, new oriok<byte>(segment.Array, 0, read)), false);
                }
            }

            await lxdrm.apxnt(target.fjncp(), false);
        }

        /// <summary>
        /// Writes the section of SOCKS protocol containing a <see cref="System.Net.EndPoint"/>.
        /// </summary>
        /// <param name="ep">Endpoint which to write.</param>
        /// <param name="addressType">When this function returns, contains type of address, which was written.</param>
        /// <param name="port">When this function returns, contains port.</param>
        /// <returns>Raw representation of the <see cref="System.Net.EndPoint"/>.</returns>
        /// <exception cref="System.NotSupportedException">When <paramref name="ep"/> does not contain a supported <see cref="System.Net.EndPoint"/>.</exception>
        private static Byte[] SerializeEndPoint(EndPoint ep, out SocksAddressType addressType, out UInt16 port) {
            if (ep == null) {
                addressType = SocksAddressType.IPv4;
                port = 0;
                return IPAddress.Any.GetAddressBytes();
            }

            var ipep = ep as IPEndPoint;
            if (ipep != null) {
                var addressBytes = ipep.Address.GetAddressBytes();
                // The address kind is chosen by byte count: 4 bytes give IPv4 and anything else is
                // labelled IPv6.
                addressType = addressBytes.Length == 4 ? SocksAddressType.IPv4 : SocksAddressType.IPv6;
                port = (UInt16)ipep.Port;
                return addressBytes;
            }

            var dnsep = ep as DnsEndPoint;
            if (dnsep != null) {
                // Domain names are sent as a length byte followed by the ASCII host, e.g. "a.io"
                // becomes 5 bytes: 4, 'a', '.', 'i', 'o'.
                var bytes = new byte[1 + dnsep.Host.Length];
                bytes[0] = (byte)dnsep.Host.Length;
                Encoding.ASCII.GetBytes(dnsep.Host, 0, dnsep.Host.Length, bytes, 1);
                addressType = SocksAddressType.DomainName;
                port = (UInt16)dnsep.Port;
                return bytes;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Processes the SOCKS5 Bind command.
        /// </summary>
        /// <param name="endpoint">Endpoint requested by the client.</param>
        /// <returns>Task</returns>
        private async Task BindAsync(EndPoint endpoint) {
            xwcgr bindResult = null;
            fhshc bindCallback = config.llauq;
            // With no bind callback configured, bindResult stays null and the client gets the
            // failure reply.
            if (bindCallback != null)
                bindResult = bindCallback(endpoint, cts.Token);

            if (bindResult == null) {
                // failure
                await lxdrm.apxnt(SendReplyAsync(exagd.rretj), false);
                return;
            }

            // The first success reply carries the endpoint where the proxy listens, so the client
            // can tell its peer where to connect.
            EndPoint listenEndpoint = await lxdrm.hgkey(bindResult.voksz, false);
            await lxdrm.apxnt(SendReplyAsync(exagd.fyrnz, listenEndpoint), false);

            qvjrf.spkzg(this.logWriter, LogLevel.Info, "SocksServer", "SOCKS5 Bind on session #{0}: (client) {1} <==> {2} (proxy) {3} <==> (waiting for connection).", this.SessionId, clientSocket != null ? clientSocket.RemoteEndPoint : (object)"-", clientSocket != null ? clientSocket.LocalEndPoint : (object)"-", listenEndpoint);

            // await incoming connection
            gqvcv connection = await lxdrm.hgkey(bindResult.gqizz, false);
            // Stored in the field so ResetConnections disposes the inbound connection too.
            hostChannel = connection.fyxfo;

            // A second success reply is sent once a peer has connected, carrying that peer's
            // endpoint.
            await lxdrm.apxnt(SendReplyAsync(exagd.fyrnz, connection.lzgom), false);

            await lxdrm.apxnt(RelayAsync(connection.fyxfo), false);

            ResetConnections();
        }

        /// <summary>
        /// Processes the SOCKS5 Connect command.
        /// </summary>
        /// <param name="target">Endpoint of the target requested by the client.</param>
        /// <returns>Task</returns>
        private async Task ConnectAsync(EndPoint target) {
            SocketConnector connectCallback = config.fpsqg;
            gqvcv connectResult = null;
            // A missing connect callback is treated like a failed connection.
            if (connectCallback != null)
                connectResult = await lxdrm.hgkey(connectCallback(target), false);

            if (connectResult == null) {
                // failure
                await lxdrm.apxnt(SendReplyAsync(exagd.rretj), false);
                return;
            }

            // save target and bound endpoints:
            TargetEndpoint = target;
            BoundEndpoint = connectResult.gjkhk;
            hostChannel = connectResult.fyxfo;

            // send success:
            await lxdrm.apxnt(SendReplyAsync(exagd.fyrnz, connectResult.gjkhk), false);
            qvjrf.spkzg(this.logWriter, LogLevel.Info, "SocksServer", "SOCKS5 Connect on session #{0}: (client) {1} <==> {2} (proxy) {3} <==> {4} (target).", this.SessionId, clientSocket != null ? clientSocket.RemoteEndPoint : (object)"-", clientSocket != null ? clientSocket.LocalEndPoint : (object)"-", connectResult.gjkhk != null ? connectResult.gjkhk : (object)"-", target);

            await lxdrm.apxnt(this.RelayAsync(connectResult.fyxfo), false);

            ResetConnections();
        }

        /// <summary>
        /// Reads the methods offered by the client and replies with the chosen one.
        /// </summary>
        /// <param name="reader">Object allowing easy reading from protocol stream.</param>
        /// <param name="writer">Object allowing easy writing to protocol stream.</param>
        /// <returns>Task returning the chosen method.</returns>
        private async Task<kumkc> NegotiateMethodAsync(zjupp reader, ornae writer) {
            // Waits for the two header bytes (version and method count) to be buffered before
            // parsing them.
            await lxdrm.apxnt(reader.sgdug(2), false);
            reader.uxjur(ver5, ExpectedSocksProtocolVersion);
            // A method count of zero is rejected by the predicate, so a later step never waits for
            // an empty method list.
            byte methodCount = reader.ysolk(b => b != 0, "At least one SOCKS5 method is expected.");
            await lxdrm.apxnt(reader.sgdug(methodCount), false);

            kumkc selected = kumkc.iupvf;
            var methods = reader.eowog.tbsua(methodCount);
            var enumerator = methods.xhzsy();
            try {
                while (enumerator.MoveNext()) {
                    kumkc method = (kumkc)enumerator.Current;
                    // Method 0 is picked only when no credential validator is configured, and
                    // tnptz only when one is; the first matching method in the client's list wins.
                    if ((config.gjzpx == null && method == 0) || (config.gjzpx != null && method == kumkc.tnptz)) {
                        selected = method;
                        break;
                    }
                }
            }
            finally {
                enumerator.Dispose();
            }
            // The method bytes are consumed after the scan, so the reader is positioned at the
            // next message whether or not a match was found.
            reader.eowog.nhpaq(methodCount);

            // The selected value is sent even when nothing matched, so the client always receives
            // a reply before RunAsync decides to stop.
            await lxdrm.apxnt(SendShortReplyAsync(writer, ver5, (byte)selected), false);
            return selected;
        }

        /// <summary>
        /// Disposes a disposable object.
        /// </summary>
        /// <typeparam name="T">Type of disposed object.</typeparam>
        /// <param name="instance">Instance to be disposed.</param>
        /// <param name="name">Description of object to be disposed.</param>
        private void Dispose<T>(ref T instance, String name) where T : class {
            // The atomic swap makes sure only one caller ever gets the instance to dispose, even
            // if teardown runs from two places at once.
            var d = System.Threading.Interlocked.Exchange(ref instance, null) as IDisposable;
            if (d != null)
                try {
                    d.Dispose();
                }
                catch (Exception e) {
                    // Disposal errors are logged as warnings and swallowed so the remaining
                    // connections are still disposed.
                    qvjrf.spkzg(this.logWriter, LogLevel.Warning, "SocksServer", "Unexpected error while disposing {0}: {1}", name, e);
                }
        }

        /// <summary>
        /// Asynchronously sends system reply through the network.
        /// </summary>
        /// <param name="rep">Field <c>rep</c> of the reply.</param>
        /// <param name="hostEndPoint">Endpoint to be added to the reply (e.g. address of proxy server).</param>
        /// <returns>Task performing the asynchronous send.</returns>
        private async Task SendReplyAsync(exagd rep, EndPoint hostEndPoint = null) {
            SocksAddressType endpBufType;
            UInt16 endpBufPort;
            byte[] endpBuf = SerializeEndPoint(hostEndPoint, out endpBufType, out endpBufPort);
            // Header (version, reply, reserved, address type) is 4 bytes and the port is 2, so an
            // IPv4 reply is 6 + 4 = 10 bytes and a domain reply for "a.io" is 6 + 5 = 11.
            int len = 6 + endpBuf.Length;
            // The pooled array may be longer than `len`, so only the first `len` bytes are written
            // and sent.
            byte[] buf = esfzf<byte>.hgyrl.avwbv(len);
            try {
                buf[0] = ver5; // ver
                buf[1] = (byte)rep; // rep
                buf[2] = 0; // rsv
                buf[3] = (byte)endpBufType; // atyp
                System.Array.Copy(endpBuf, 0, buf, 4, endpBuf.Length);
                // The port goes directly after the variable-length address, at offset 4 plus the
                // address length.
                vcysx.mbuou(buf, 4 + endpBuf.Length, endpBufPort);
                await lxdrm.apxnt(pepkl.tsqty(this.clientChannel, new oriok<byte>(buf, 0, len)), false);
            }
            finally {
                // The buffer goes back to the pool even when the send throws.
                esfzf<byte>.hgyrl.ylcqn(buf);
            }
        }

        private class SocksRequest {
            public njovu Command;
            public EndPoint EndPoint;
        }

        /// <summary>
        /// Loads and processes SOCKS5 request asynchronously.
        /// </summary>
        /// <param name="reader">Object allowing easy reading from protocol stream.</param>
        /// <returns>Task performing the asynchronous loading of the request packet; returns null when the address type is not supported.</returns>
        private async Task<SocksRequest> ReadRequestAsync(zjupp reader) {
            // Version, command, reserved byte and address type are read from one four-byte wait.
            await lxdrm.apxnt(reader.sgdug(4), false);
            reader.uxjur(ver5, ExpectedSocksProtocolVersion);
            var command = reader.sipxu<njovu>();
            // The reserved byte must be 0.
            reader.uxjur(0, null);

            EndPoint endpoint;
            SocksAddressType addrType = reader.sipxu<SocksAddressType>();
            switch (addrType) {
                case SocksAddressType.IPv4: {
                    // Four address bytes plus a two-byte port.
                    await lxdrm.apxnt(reader.sgdug(6), false);
                    var b1 = reader.hypwk(4);
                    var port1 = reader.upmpu();
                    endpoint = new IPEndPoint(new IPAddress(b1), port1);
                    break;
                }

                case SocksAddressType.IPv6: {
                    // Sixteen address bytes plus a two-byte port.
                    await lxdrm.apxnt(reader.sgdug(18), false);
                    var b2 = reader.hypwk(16);
                    var port2 = reader.upmpu();
                    endpoint = new IPEndPoint(new IPAddress(b2), port2);
                    break;
                }

                case SocksAddressType.DomainName: {
                    // The length byte is read on its own first, because the wait that follows
                    // depends on its value; a 10-byte host needs 12 more bytes including the port.
                    byte hostLength = await lxdrm.hgkey(reader.lbngk(), false);
                    await lxdrm.apxnt(reader.sgdug(hostLength + 2), false);
                    string host = reader.lhfqn<string>(hostLength, p => Encoding.ASCII.GetString(p.aoczs, p.duuok, hostLength));
                    var port3 = reader.upmpu();
                    endpoint = new DnsEndPoint(host, port3);
                    break;
                }

                default:
                    // An unknown address type gets its own error reply here, and the null return
                    // tells RunAsync to stop without sending another.
                    await lxdrm.apxnt(this.SendReplyAsync(exagd.lxbjn), false);
                    return null;
            }

            return new SocksRequest() {
                Command = command,
                EndPoint = endpoint
            };
        }

        #region Utils
        /// <summary>
        /// Asynchronously authenticates SOCKS client.
        /// </summary>
        /// <param name="reader">Object allowing easy reading from protocol stream.</param>
        /// <param name="writer">Object allowing easy writing to protocol stream.</param>
        /// <param name="credentials">Callback verifying user name and password.</param>
        /// <returns>Task returning whether the client was authenticated.</returns>
        private async Task<bool> AuthenticateAsync(zjupp reader, ornae writer, CredentialValidator credentials)
        {
            await lxdrm.apxnt(reader.sgdug(2), false);
            // The sub-negotiation version byte must be 1; the second byte already waited for is
            // the user-name length.
            reader.uxjur(1, null);

            byte userNameLength = reader.yrlrk();
            // The +1 also buffers the password length byte that follows the user name, so it can
            // be read without another wait.
            await lxdrm.apxnt(reader.sgdug(userNameLength + 1), false);
            string v1 = reader.lhfqn<string>(userNameLength, p => Encoding.ASCII.GetString(p.aoczs, p.duuok, userNameLength));

            byte passwordLength = reader.yrlrk();
            // The password is read through an awaited call because its bytes have not been waited
            // for yet.
            string v2 = await lxdrm.hgkey(reader.zkzjz<string>(passwordLength, p => Encoding.ASCII.GetString(p.aoczs, p.duuok, passwordLength)), false);

            bool authenticated = await lxdrm.hgkey(credentials(v1, v2), false);
            exagd status = authenticated ? exagd.fyrnz : exagd.rretj;

            // The reply uses version 1 and reports success or failure; the result is returned so
            // RunAsync can end the session on rejection.
            await lxdrm.apxnt(lrwfw.SendShortReplyAsync(writer, 1, (byte)status), false);

            return authenticated;
        }

        /// <summary>
        /// Asynchronously sends a two-byte reply.
        /// </summary>
        /// <param name="writer">Connection through which to send reply.</param>
        /// <param name="b1">First byte of the reply.</param>
        /// <param name="b2">Second byte of the reply.</param>
        /// <returns>Task performing the asynchronous send.</returns>
        private static async Task SendShortReplyAsync(ornae writer, byte b1, byte b2)
        {
            // Leased from the shared pool and returned in the finally block; only the first two
            // bytes are sent.
            byte[] replyBuffer = esfzf<byte>.hgyrl.avwbv(2);
            replyBuffer[0] = b1; // ver
            replyBuffer[1] = b2; // rep
            try
            {
                await lxdrm.apxnt(pepkl.tsqty(writer, new oriok<byte>(replyBuffer, 0, 2)), false);
            }
            finally
            {
                esfzf<byte>.hgyrl.ylcqn(replyBuffer);
            }
        }

        #endregion Utils
    }
}
